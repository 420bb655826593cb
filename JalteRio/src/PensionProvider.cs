/*
 * Holds a pension fund's name, postal address, web addresses and telephone number as COM-visible,
 * serializable string properties. Each starts as an empty string, so a reader gets null only after
 * a caller assigns one.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteRio
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PensionProvider
    {
        public string FundName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string PostCode { get; set; }
        public string WebsiteAddress { get; set; }
        public string EmployeePortalAddress { get; set; }
        public string TelephoneNumber { get; set; }

        public PensionProvider()
        {
            FundName = string.Empty;
            AddressLine1 = string.Empty;
            AddressLine2 = string.Empty;
            AddressLine3 = string.Empty;
            AddressLine4 = string.Empty;
            PostCode = string.Empty;
            WebsiteAddress = string.Empty;
            EmployeePortalAddress = string.Empty;
            TelephoneNumber = string.Empty;
        }
    }
}

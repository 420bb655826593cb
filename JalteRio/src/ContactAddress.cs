/*
 * Holds a person's name parts and postal, email and telephone details for COM clients and
 * serialization, with every field starting as an empty string. NameAsSingleFieldForenameFirst
 * joins the name parts into one display name.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteRio
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ContactAddress
    {
        public string Title { get; set; }
        public string Forename1 { get; set; }
        public string Forename2 { get; set; }
        public string Surname { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string EmailAddress { get; set; }
        public string TelephoneNumber { get; set; }

        /// <summary>
        /// Forenames then surname, one space apart, with blank parts left out. For example,
        /// "Ann", "", "Lee" gives "Ann Lee".
        /// </summary>
        public string NameAsSingleFieldForenameFirst
        {
            get
            {
                string name = string.Empty;
                foreach (string part in new string[] { Forename1, Forename2, Surname })
                {
                    if (!string.IsNullOrWhiteSpace(part))
                    {
                        // Each kept part is trimmed, and a space is added only once something is
                        // already written, so null or blank parts leave no gap: " Ann ", null,
                        // "Lee" gives "Ann Lee", and all-blank parts give an empty string.
                        name += (name.Length > 0 ? " " : string.Empty) + part.Trim();
                    }
                }
                return name;
            }
        }

        /// <summary>
        /// The setters still accept null; only the starting values are empty.
        /// </summary>
        public ContactAddress()
        {
            Title = string.Empty;
            Forename1 = string.Empty;
            Forename2 = string.Empty;
            Surname = string.Empty;
            AddressLine1 = string.Empty;
            AddressLine2 = string.Empty;
            AddressLine3 = string.Empty;
            AddressLine4 = string.Empty;
            PostCode = string.Empty;
            Country = string.Empty;
            EmailAddress = string.Empty;
            TelephoneNumber = string.Empty;
        }
    }
}

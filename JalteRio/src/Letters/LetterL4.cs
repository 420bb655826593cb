/*
 * Builds the data record for an L4 letter about one employee and turns it into XML whose root
 * element is named Data. PopulateInternalElements lets the base Letter fill its fields first, then
 * copies in the pay frequency, the company pension contact's details and the pension arrangement
 * text. SerializeLetter runs XmlSerializer over the object and returns the markup as a string.
 * There is no contribution data and no computed element, and neither the completeness test nor
 * Validate adds any rule to the base class.
 */
namespace JalteRio.Letters
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using JalteRio.Utilities;
    using JalteRio.Validation;

    /// <summary>
    /// The root element is named Data, the same root name used by LetterL1T and LetterL2L3.
    /// </summary>
    [Serializable]
    [XmlRoot("Data")]
    public class LetterL4 : Letter
    {
        #region Fields

        /// <summary>
        /// Copied and written like the other fields, but nothing in this class requires it to be
        /// set.
        /// </summary>
        private string _payFrequency;
        /// <summary>
        /// The contact fields are filled from company.CompanyPensionContact and written out as they
        /// are.
        /// </summary>
        private string _companyPensionContactName;
        private string _companyPensionContactAddressLine1;
        private string _companyPensionContactAddressLine2;
        private string _companyPensionContactAddressLine3;
        private string _companyPensionContactAddressLine4;
        private string _companyPensionContactPostCode;
        private string _companyPensionContactCountry;
        private string _companyPensionContactTelephone;
        private string _companyPensionContactEmailAddress;
        /// <summary>
        /// Holds the text from Employee.GetPensionArrangementTypeAsString.
        /// </summary>
        private string _pensionArrangement;

        #endregion

        #region Properties

        /// <summary>
        /// Written as the PayFrequency element; a null value is left out by XmlSerializer and an
        /// empty one is written as an empty element.
        /// </summary>
        [XmlElement(ElementName = "PayFrequency")]
        public string PayFrequency
        {
            get { return this._payFrequency; }
            set { this._payFrequency = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactName")]
        public string CompanyPensionContactName
        {
            get { return this._companyPensionContactName; }
            set { this._companyPensionContactName = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactAddressLine1")]
        public string CompanyPensionContactAddressLine1
        {
            get { return this._companyPensionContactAddressLine1; }
            set { this._companyPensionContactAddressLine1 = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactAddressLine2")]
        public string CompanyPensionContactAddressLine2
        {
            get { return this._companyPensionContactAddressLine2; }
            set { this._companyPensionContactAddressLine2 = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactAddressLine3")]
        public string CompanyPensionContactAddressLine3
        {
            get { return this._companyPensionContactAddressLine3; }
            set { this._companyPensionContactAddressLine3 = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactAddressLine4")]
        public string CompanyPensionContactAddressLine4
        {
            get { return this._companyPensionContactAddressLine4; }
            set { this._companyPensionContactAddressLine4 = value; }
        }

        /// <summary>
        /// The element is spelled Postcode while the property is PostCode.
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactPostcode")]
        public string CompanyPensionContactPostCode
        {
            get { return this._companyPensionContactPostCode; }
            set { this._companyPensionContactPostCode = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactCountry")]
        public string CompanyPensionContactCountry
        {
            get { return this._companyPensionContactCountry; }
            set { this._companyPensionContactCountry = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactTelephone")]
        public string CompanyPensionContactTelephone
        {
            get { return this._companyPensionContactTelephone; }
            set { this._companyPensionContactTelephone = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactEmailAddress")]
        public string CompanyPensionContactEmailAddress
        {
            get { return this._companyPensionContactEmailAddress; }
            set { this._companyPensionContactEmailAddress = value; }
        }

        [XmlElement(ElementName = "PensionArrangement")]
        public string PensionArrangement
        {
            get { return _pensionArrangement; }
            set { this._pensionArrangement = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Leaves every string null and sets no letter type; XmlSerializer needs a public
        /// parameterless constructor to handle this type.
        /// </summary>
        public LetterL4()
        {
        }

        /// <summary>
        /// Starts every string field empty rather than null, so an unpopulated letter still writes
        /// every element.
        /// </summary>
        public LetterL4(int ID)
            : base(ID)
        {
            // Sets the enum and the text form of the letter type together; they are separate base
            // fields and must agree.
            this._eLetterType = Enums.LetterTypes.L4;
            this._letterType = "L4";
            this._payFrequency = string.Empty;
            this._companyPensionContactName = string.Empty;
            this._companyPensionContactAddressLine1 = string.Empty;
            this._companyPensionContactAddressLine2 = string.Empty;
            this._companyPensionContactAddressLine3 = string.Empty;
            this._companyPensionContactAddressLine4 = string.Empty;
            this._companyPensionContactPostCode = string.Empty;
            this._companyPensionContactCountry = string.Empty;
            this._companyPensionContactTelephone = string.Empty;
            this._companyPensionContactEmailAddress = string.Empty;
            this._pensionArrangement = string.Empty;
        }

        /// <summary>
        /// Must run before SerializeLetter for the XML to carry company and employee data. The base
        /// fields are filled first.
        /// </summary>
        internal override void PopulateInternalElements(Company company, Employee employee)
        {
            //Base class member population
            base.PopulateInternalElements(company, employee);

            PayFrequency = employee.PayFrequency;
            // Each contact line reads company.CompanyPensionContact, so it must be non-null. A
            // null contact throws after the pay frequency has already been copied.
            CompanyPensionContactName = company.CompanyPensionContact.NameAsSingleFieldForenameFirst;
            CompanyPensionContactAddressLine1 = company.CompanyPensionContact.AddressLine1;
            CompanyPensionContactAddressLine2 = company.CompanyPensionContact.AddressLine2;
            CompanyPensionContactAddressLine3 = company.CompanyPensionContact.AddressLine3;
            CompanyPensionContactAddressLine4 = company.CompanyPensionContact.AddressLine4;
            CompanyPensionContactPostCode = company.CompanyPensionContact.PostCode;
            CompanyPensionContactCountry = company.CompanyPensionContact.Country;
            CompanyPensionContactTelephone = company.CompanyPensionContact.TelephoneNumber;
            CompanyPensionContactEmailAddress = company.CompanyPensionContact.EmailAddress;
            PensionArrangement = Employee.GetPensionArrangementTypeAsString(employee.PensionArrangement);
        }

        /// <summary>
        /// The XML reflects only this object's current property values.
        /// </summary>
        internal override string SerializeLetter(Company company, Employee employee)
        {
            string returnString = string.Empty;

            try
            {
                // Build and Instantiate the Xml Document object
                XmlDocument xmlEmployeeComms = new XmlDocument();

                // Serialize the Xml Document to the object
                XmlSerializer xmlSerializeEmployeeComms = new XmlSerializer(typeof(LetterL4));

                // Serializing into a MemoryStream lets the result be reloaded as an XmlDocument.
                using(MemoryStream memoryStreamEmployeeComms = new MemoryStream())
                {
                    xmlSerializeEmployeeComms.Serialize(memoryStreamEmployeeComms, this);
                    // Rewinds the stream; without this Load would start at the end and find
                    // nothing to read.
                    memoryStreamEmployeeComms.Position = 0;
                    xmlEmployeeComms.Load(memoryStreamEmployeeComms);

                    // InnerXml returns the whole document, the Data root and its children, as one
                    // string.
                    returnString = xmlEmployeeComms.InnerXml;
                    memoryStreamEmployeeComms.Close();
                }
            }
            catch (Exception ex)
            {
                // On any exception the message is printed and saved in Message, and the empty
                // string set at the start is returned.
                Console.WriteLine(ex.Message);
                Message = ex.Message;
            }
            return returnString;
        }

        /// <summary>
        /// Validate the data set for the express purpose of its representative letter-specific data objects as deemed necessary.
        /// </summary>
        /// <returns>
        /// Returns a list of validation errors to be added to the controller's overall ValidationErrors list.
        /// </returns>
        internal override List<ValidationError> Validate()
        {
            // Adds no checks of its own, so a blank pay frequency or blank contact fields pass
            // this class without an error.
            return base.Validate();
        }

        #endregion Methods
    }
}

/*
 * Gathers the data for an L1 letter from a Company and an Employee, checks it, and writes it out
 * as XML under a root element named Data. PopulateInternalElements copies pay, pension fund,
 * contribution, pension contact and trigger values onto this object after the base Letter has
 * filled its own fields. SerializeLetter then passes the whole object through XmlSerializer, so
 * the XmlElement and XmlIgnore attributes decide what the XML holds: contribution numbers are
 * swapped for formatted strings, and the enrolment date is read from a base class field.
 * IsLetterDatasetComplete and Validate both judge the filled data and both combine their result
 * with the base class's: the first gives a yes-or-no answer, the second a list of errors.
 */
using JalteRio.Utilities;

namespace JalteRio.Letters
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Validation;

    [Serializable]
    [XmlRoot("Data")]
    public class LetterL1AEDateSet : Letter
    {
        #region Attributes

        private string _payFrequency;

        private string _fundName;
        private string _fundAddressLine1;
        private string _fundAddressLine2;
        private string _fundAddressLine3;
        private string _fundAddressLine4;
        private string _fundPostCode;
        private string _fundWebsite;
        private string _fundEmployeePortal;
        private string _fundTelephone;

        /// <summary>
        /// Contribution amount whose meaning depends on _employeeContributionIndicator: a
        /// percentage when it is true, an amount in pounds when false.
        /// </summary>
        private double _employeeContribution;
        private bool _employeeContributionIndicator;

        private double _employerContribution;
        private bool _employerContributionIndicator;

        private string _companyPensionContactName;
        private string _companyPensionContactAddressLine1;
        private string _companyPensionContactAddressLine2;
        private string _companyPensionContactAddressLine3;
        private string _companyPensionContactAddressLine4;
        private string _companyPensionContactPostCode;
        private string _companyPensionContactCountry;
        private string _companyPensionContactTelephone;
        private string _companyPensionContactEmailAddress;

        private string _pensionArrangement;

        /// <summary>
        /// Trigger values for each pay period, held as the text that PopulateInternalElements gets
        /// by calling ToString on the company's values.
        /// </summary>
        private string _automaticEnrolmentTriggerWeekly;
        private string _automaticEnrolmentTriggerFortnightly;
        private string _automaticEnrolmentTrigger4Weekly;
        private string _automaticEnrolmentTriggerMonthly;
        #endregion
        /// <summary>
        /// True only when pay frequency, enrolment date, fund name, the fund's first address line
        /// and both contributions are present. Each contribution is converted to a 16-bit whole
        /// number before the comparison with zero.
        /// </summary>
        internal override bool IsLetterDatasetComplete
        {
            get
            {
                bool result = false;
                    // A null string counts as missing; the parameterless constructor leaves them
                    // null. A contribution that is not above zero is missing too.
                    if (string.IsNullOrWhiteSpace(PayFrequency) ||
                        string.IsNullOrWhiteSpace(AutomaticEnrolmentDate) ||
                        string.IsNullOrWhiteSpace(FundName) ||
                        string.IsNullOrWhiteSpace(FundAddressLine1) ||
                        (Convert.ToInt16(EmployeeContribution) * 100) <= 0 ||
                        (Convert.ToInt16(EmployerContribution) * 100) <= 0)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }

                    // Both the checks above and the base class must report the dataset complete.
                    return result && base.IsLetterDatasetComplete;
            }
        }

         #region Properties
        [XmlElement(ElementName = "AutomaticEnrolmentDate")]
        public string AutomaticEnrolmentDate
        {
            get
            {
                // DateTime.MinValue and the other sentinel date compared here both mean no date
                // has been set. They come out as an empty string, which both the completeness
                // check and Validate then report as missing.
                if (_AutoEnrolmentDate == DateTime.MinValue || _AutoEnrolmentDate == new DateTime(1899, 12, 30))
                {
                    return string.Empty;
                }
                // ToShortDateString formats with the current culture, so the text depends on the
                // settings of the machine that runs the serialization.
                return _AutoEnrolmentDate.ToShortDateString();
            }
            // XmlSerializer only writes public properties that have both a getter and a setter, so
            // this empty setter lets the computed date appear in the XML. A value read back from
            // XML is dropped, because the date always comes from _AutoEnrolmentDate.
            set
            {

            }
        }

        [XmlElement(ElementName = "PayFrequency")]
        public string PayFrequency
        {
            get { return _payFrequency; }
            set { _payFrequency = value; }
        }

        [XmlElement(ElementName = "FundName")]
        public string FundName
        {
            get { return _fundName; }
            set { _fundName = value; }
        }

        [XmlElement(ElementName = "FundAddressLine1")]
        public string FundAddressLine1
        {
            get { return _fundAddressLine1; }
            set { _fundAddressLine1 = value; }
        }

        [XmlElement(ElementName = "FundAddressLine2")]
        public string FundAddressLine2
        {
            get { return _fundAddressLine2; }
            set { _fundAddressLine2 = value; }
        }

        [XmlElement(ElementName = "FundAddressLine3")]
        public string FundAddressLine3
        {
            get { return _fundAddressLine3; }
            set { _fundAddressLine3 = value; }
        }

        [XmlElement(ElementName = "FundAddressLine4")]
        public string FundAddressLine4
        {
            get { return _fundAddressLine4; }
            set { _fundAddressLine4 = value; }
        }

        [XmlElement(ElementName = "FundPostcode")]
        public string FundPostCode
        {
            get { return _fundPostCode; }
            set { _fundPostCode = value; }
        }

        [XmlElement(ElementName = "FundWebsite")]
        public string FundWebsite
        {
            get { return _fundWebsite; }
            set { _fundWebsite = value; }
        }

        [XmlElement(ElementName = "FundEmployeePortal")]
        public string FundEmployeePortal
        {
            get { return _fundEmployeePortal; }
            set { _fundEmployeePortal = value; }
        }

        [XmlElement(ElementName = "FundTelephone")]
        public string FundTelephone
        {
            get { return _fundTelephone; }
            set { _fundTelephone = value; }
        }

        /// <summary>
        /// Kept out of the XML; the formatted EmployeeContributionString is written under the
        /// EmployeeContribution element instead.
        /// </summary>
        [XmlIgnore]
        public double EmployeeContribution
        {
            get { return _employeeContribution; }
            set { _employeeContribution = value; }
        }
        
        [XmlIgnore]
        public bool EmployeeContributionIndicator
        {
            get { return _employeeContributionIndicator; }
            set { _employeeContributionIndicator = value; }
        }

        [XmlElement(ElementName = "EmployeeContribution")]
        public string EmployeeContributionString
        {
            get
            {
                // The indicator chooses the format, and both forms keep two decimal places: 7.5
                // becomes "7.50%" when it is true and "£7.50" when it is false.
                if (EmployeeContributionIndicator)
                {
                    return EmployeeContribution.ToString("0.00") + "%";
                }
                else
                {
                    return "£" + EmployeeContribution.ToString("0.00");
                }
            }
            // Empty for the same reason as the AutomaticEnrolmentDate setter: the property needs a
            // setter to be serialized, and incoming text is ignored.
            set
            {
            }
        }
        /// <summary>
        /// Also read by IsLetterDatasetComplete and Validate, both of which need it to be above
        /// zero.
        /// </summary>
        [XmlIgnore]
        public double EmployerContribution
        {
            get { return _employerContribution; }
            set { _employerContribution = value; }
        }
        [XmlIgnore]
        public bool EmployerContributionIndicator
        {
            get { return _employerContributionIndicator; }
            set { _employerContributionIndicator = value; }
        }

        /// <summary>
        /// Built the same way as EmployeeContributionString, but driven by
        /// EmployerContributionIndicator and EmployerContribution.
        /// </summary>
        [XmlElement(ElementName = "EmployerContribution")]
        public string EmployerContributionString
        {
            get
            {
                if (EmployerContributionIndicator)
                {
                    return EmployerContribution.ToString("0.00")+ "%";
                }
                else
                {
                    return "£" + EmployerContribution.ToString("0.00");
                }
            }
            set
            {
            }
        }

        [XmlElement(ElementName = "CompanyPensionContactName")]
        public string CompanyPensionContactName
        {
            get { return _companyPensionContactName; }
            set { _companyPensionContactName = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactAddressLine1")]
        public string CompanyPensionContactAddressLine1
        {
            get { return _companyPensionContactAddressLine1; }
            set { _companyPensionContactAddressLine1 = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactAddressLine2")]
        public string CompanyPensionContactAddressLine2
        {
            get { return _companyPensionContactAddressLine2; }
            set { _companyPensionContactAddressLine2 = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactAddressLine3")]
        public string CompanyPensionContactAddressLine3
        {
            get { return _companyPensionContactAddressLine3; }
            set { _companyPensionContactAddressLine3 = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactAddressLine4")]
        public string CompanyPensionContactAddressLine4
        {
            get { return _companyPensionContactAddressLine4; }
            set { _companyPensionContactAddressLine4 = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactPostcode")]
        public string CompanyPensionContactPostCode
        {
            get { return _companyPensionContactPostCode; }
            set { _companyPensionContactPostCode = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactCountry")]
        public string CompanyPensionContactCountry
        {
            get { return _companyPensionContactCountry; }
            set { _companyPensionContactCountry = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactTelephone")]
        public string CompanyPensionContactTelephone
        {
            get { return _companyPensionContactTelephone; }
            set { _companyPensionContactTelephone = value; }
        }

        [XmlElement(ElementName = "CompanyPensionContactEmailAddress")]
        public string CompanyPensionContactEmailAddress
        {
            get { return _companyPensionContactEmailAddress; }
            set { _companyPensionContactEmailAddress = value; }
        }

        [XmlElement(ElementName = "PensionArrangement")]
        public string PensionArrangement
        {
            get { return _pensionArrangement; }
            set { _pensionArrangement = value; }
        }

        [XmlElement(ElementName = "AutomaticEnrolmentTriggerWeekly")]
        public string AutomaticEnrolmentTriggerWeekly
        {
            get { return _automaticEnrolmentTriggerWeekly; }
            set { _automaticEnrolmentTriggerWeekly = value; }
        }

        [XmlElement(ElementName = "AutomaticEnrolmentTriggerFortnightly")]
        public string AutomaticEnrolmentTriggerFortnightly
        {
            get { return _automaticEnrolmentTriggerFortnightly; }
            set { _automaticEnrolmentTriggerFortnightly = value; }
        }

        [XmlElement(ElementName = "AutomaticEnrolmentTrigger4Weekly")]
        public string AutomaticEnrolmentTrigger4Weekly
        {
            get { return _automaticEnrolmentTrigger4Weekly; }
            set { _automaticEnrolmentTrigger4Weekly = value; }
        }

        [XmlElement(ElementName = "AutomaticEnrolmentTriggerMonthly")]
        public string AutomaticEnrolmentTriggerMonthly
        {
            get { return _automaticEnrolmentTriggerMonthly; }
            set { _automaticEnrolmentTriggerMonthly = value; }
        }
        #endregion

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to build this type. This one sets no
        /// letter type and leaves every string field null.
        /// </summary>
        public LetterL1AEDateSet() { }

        /// <summary>
        /// Sets the letter type and starts every string as empty.
        /// </summary>
        public LetterL1AEDateSet(int ID)
            : base(ID)
        {

            // Fixes both the enum letter type and the short code "L1" that the base Letter holds
            // for this class.
            _eLetterType = Enums.LetterTypes.L1AEDateSet;
            _letterType = "L1";

            // Starting every string as empty means the properties read as empty rather than null
            // until PopulateInternalElements assigns them.
            _payFrequency = string.Empty;

            _fundName = string.Empty;
            _fundAddressLine1 = string.Empty;
            _fundAddressLine2 = string.Empty;
            _fundAddressLine3 = string.Empty;
            _fundAddressLine4 = string.Empty;
            _fundPostCode = string.Empty;
            _fundWebsite = string.Empty;
            _fundEmployeePortal = string.Empty;
            _fundTelephone = string.Empty;

            _employeeContribution = 0;
            _employerContribution = 0;
            _employerContributionIndicator = false;
            _employeeContributionIndicator = false;

            _companyPensionContactName = string.Empty;
            _companyPensionContactAddressLine1 = string.Empty;
            _companyPensionContactAddressLine2 = string.Empty;
            _companyPensionContactAddressLine3 = string.Empty;
            _companyPensionContactAddressLine4 = string.Empty;
            _companyPensionContactPostCode = string.Empty;
            _companyPensionContactCountry = string.Empty;
            _companyPensionContactTelephone = string.Empty;
            _companyPensionContactEmailAddress = string.Empty;

            _pensionArrangement = string.Empty;

            _automaticEnrolmentTriggerWeekly = string.Empty;
            _automaticEnrolmentTriggerFortnightly = string.Empty;
            _automaticEnrolmentTrigger4Weekly = string.Empty;
            _automaticEnrolmentTriggerMonthly = string.Empty;
        }

        #region Serialization
        /// <summary>
        /// Fills this letter's properties from the company and the employee. AutomaticEnrolmentDate
        /// is not set here, because its getter reads the base field _AutoEnrolmentDate.
        /// company.CompanyPensionContact and employee.EmployeePensionProvider are used without a
        /// null check, so a null value for either one throws.
        /// </summary>
        internal override void PopulateInternalElements(Company company, Employee employee)
        {
            // Runs first, so the base Letter's shared fields are filled before this letter's own.
            base.PopulateInternalElements(company, employee);

            PayFrequency = employee.PayFrequency;

            EmployeeContribution = employee.EmployeeContribution;
            EmployeeContributionIndicator = employee.EmployeeContributionIndicator;
            EmployerContribution = employee.EmployerContribution;
            EmployerContributionIndicator = employee.EmployerContributionIndicator;

            CompanyPensionContactName = company.CompanyPensionContact.NameAsSingleFieldForenameFirst;
            CompanyPensionContactAddressLine1 = company.CompanyPensionContact.AddressLine1;
            CompanyPensionContactAddressLine2 = company.CompanyPensionContact.AddressLine2;
            CompanyPensionContactAddressLine3 = company.CompanyPensionContact.AddressLine3;
            CompanyPensionContactAddressLine4 = company.CompanyPensionContact.AddressLine4;
            CompanyPensionContactPostCode = company.CompanyPensionContact.PostCode;
            CompanyPensionContactCountry = company.CompanyPensionContact.Country;
            CompanyPensionContactTelephone = company.CompanyPensionContact.TelephoneNumber;
            CompanyPensionContactEmailAddress = company.CompanyPensionContact.EmailAddress;

            // The arrangement is stored as text, converted by Employee's static helper rather than
            // taken straight from the employee.
            PensionArrangement = Employee.GetPensionArrangementTypeAsString(employee.PensionArrangement);

            AutomaticEnrolmentTriggerWeekly = company.AutomaticEnrolmentTriggerWeekly.ToString();
            // The Fortnightly property is filled from the company's
            // AutomaticEnrolmentTrigger2Weekly value.
            AutomaticEnrolmentTriggerFortnightly = company.AutomaticEnrolmentTrigger2Weekly.ToString();
            AutomaticEnrolmentTrigger4Weekly = company.AutomaticEnrolmentTrigger4Weekly.ToString();
            AutomaticEnrolmentTriggerMonthly = company.AutomaticEnrolmentTriggerMonthly.ToString();

            FundName = employee.EmployeePensionProvider.FundName;
            FundAddressLine1 = employee.EmployeePensionProvider.AddressLine1;
            FundAddressLine2 = employee.EmployeePensionProvider.AddressLine2;
            FundAddressLine3 = employee.EmployeePensionProvider.AddressLine3;
            FundAddressLine4 = employee.EmployeePensionProvider.AddressLine4;
            FundPostCode = employee.EmployeePensionProvider.PostCode;
            FundWebsite = employee.EmployeePensionProvider.WebsiteAddress;
            FundEmployeePortal = employee.EmployeePensionProvider.EmployeePortalAddress;
            FundTelephone = employee.EmployeePensionProvider.TelephoneNumber;
        }

        /// <summary>
        /// Writes the current property values to an XML string. Anything PopulateInternalElements
        /// sets appears only if that method ran before this call. Any failure is caught, so the
        /// caller gets an empty string, with the reason kept in Message.
        /// </summary>
        internal override string SerializeLetter(Company company, Employee employee)
        {
            string result = string.Empty;

            try
            {
                XmlDocument xmldoc = new XmlDocument();

                // The serializer is built for this concrete type, so the Data root and this
                // class's XmlElement and XmlIgnore attributes control the output.
                System.Xml.Serialization.XmlSerializer xmlserializer = new System.Xml.Serialization.XmlSerializer(typeof(LetterL1AEDateSet));

                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    xmlserializer.Serialize(stream, this);
                    // Serialize leaves the position at the end of the stream; rewinding it lets
                    // XmlDocument.Load read the XML from the start.
                    stream.Position = 0;
                    xmldoc.Load(stream);
                    // InnerXml gives the markup of the whole loaded document as one string.
                    result = xmldoc.InnerXml;
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                // The message goes to the console and to Message; the empty result set above is
                // what the caller receives.
                Console.WriteLine(ex.Message);
                Message = ex.Message;
            }

            return result;

        }
        #endregion
        #region Validation
        /// <summary>
        /// Returns the base class's errors first, followed by one error for each letter-level check
        /// that fails, or just the base errors when every check here passes. Every error carries
        /// the employee code, id, letter type and the surname and first forename joined by a space.
        /// These checks differ from IsLetterDatasetComplete: the pension contact name is checked
        /// here while fund name and employee contribution are not.
        /// </summary>
        internal override List<ValidationError> Validate()
        {
            List<ValidationError> result = new List<ValidationError>();

            result.AddRange(base.Validate());

            if (string.IsNullOrWhiteSpace(this.PayFrequency))
            {
                result.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Pay Frequency missing", Enums.ValidationLevel.Letter));
            }
            // Tests both the formatted text and the two sentinel values of _AutoEnrolmentDate, so
            // a date the getter turns into an empty string is reported here as missing.
            if (string.IsNullOrWhiteSpace(this.AutomaticEnrolmentDate) || this._AutoEnrolmentDate == DateTime.MinValue || this._AutoEnrolmentDate == new DateTime(1899, 12, 30))
            {
                result.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Auto Enrolment Date missing", Enums.ValidationLevel.Letter));
            }
            if (string.IsNullOrWhiteSpace(this.CompanyPensionContactName))
            {
                result.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Pension Provider Contact Name missing", Enums.ValidationLevel.Letter));
            }
            // The fund's first address line is tested here, under a message that names the pension
            // provider.
            if (string.IsNullOrWhiteSpace(this.FundAddressLine1))
            {
                result.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Pension Provider Address Line 1 missing", Enums.ValidationLevel.Letter));
            }
            // Written as a negated comparison, so a NaN contribution is also reported as not
            // greater than zero, just like zero or a negative amount.
            if (!(this.EmployerContribution > 0))
            {
                result.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Employer Contribution not greater than zero", Enums.ValidationLevel.Letter));
            }
            
            // Errors are collected rather than thrown, so one call reports every missing field at
            // once.
            return result;
        }
        #endregion
    }
}

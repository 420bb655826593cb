/*
 * Builds the XML data set for one letter kind, tagged L1P, which carries a deferral date together
 * with pension fund, company pension contact, contribution and automatic enrolment trigger
 * details. PopulateInternalElements lets the base class fill its shared fields and then copies
 * this letter's values from a Company and an Employee. SerializeLetter writes the public
 * read/write properties to an XML string with a Data root element. The deferral date and the two
 * contribution strings are computed when read and have setters that ignore their input.
 * IsLetterDatasetComplete and Validate both require pay frequency and deferral date on top of the
 * base checks, one as a yes/no answer and the other as a list of errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using JalteRio.Utilities;
using JalteRio.Validation;

namespace JalteRio.Letters
{
    /// <summary>
    /// A normal letter
    /// </summary>
    [XmlRoot("Data")]
    [Serializable]
    public class LetterL1P : Letter
    {
        // outputs
        private string _payFrequency;
        /// <summary>
        /// The fields from _fundName through _fundTelephone are filled from
        /// employee.EmployeePensionProvider, and the ID constructor sets each of them to an empty
        /// string.
        /// </summary>
        private string _fundName;
        private string _fundAddressLine1;
        private string _fundAddressLine2;
        private string _fundAddressLine3;
        private string _fundAddressLine4;
        private string _fundPostCode;
        private string _fundWebsite;
        private string _fundEmployeePortal;
        private string _fundTelephone;
        private string _employeeContribution;
        private string _employerContribution;
        /// <summary>
        /// The contact fields come from company.CompanyPensionContact, with the name taken from its
        /// single-field, forename-first form.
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
        /// Holds the arrangement text produced by the static
        /// Employee.GetPensionArrangementTypeAsString.
        /// </summary>
        private string _pensionArrangement;
        /// <summary>
        /// These four fields hold the company's automatic enrolment triggers as text; the
        /// fortnightly one is read from AutomaticEnrolmentTrigger2Weekly.
        /// </summary>
        private string _automaticEnrolmentTriggerWeekly;
        private string _automaticEnrolmentTriggerFortnightly;
        private string _automaticEnrolmentTrigger4Weekly;
        private string _automaticEnrolmentTriggerMonthly;

        /// <summary>
        /// Raw contribution amounts and their percent flags. They are not serialized directly;
        /// EmployeeContributionString and EmployerContributionString format them on each read.
        /// </summary>
        private Double m_EmployeeContribution;
        /// <summary>
        /// True makes the paired amount print as a percentage and false makes it print as a pound
        /// amount.
        /// </summary>
        private bool m_EmployeeContributionIndicator;
        private Double m_EmployerContribution;
        private bool m_EmployerContributionIndicator;

        /// <summary>
        /// Is the data in this dataset complete
        /// </summary>
        internal override bool IsLetterDatasetComplete
        {
            get
            {
                // DeferralDate yields an empty string for DateTime.MinValue or the other sentinel
                // date, so an unset deferral date fails the first test below.
                bool result = false;

                // pay frequency or deferral date being empty makes this letter's own data incomplete
                if (string.IsNullOrWhiteSpace(PayFrequency) || string.IsNullOrWhiteSpace(DeferralDate))
                {
                    result = false;
                }
                else
                {
                    result = true;
                }

                // The result is AND-ed with the base check, so the letter's own fields and the
                // base fields must both be complete.
                result = result && base.IsLetterDatasetComplete;

                // Because && short-circuits, the base property is only read when pay frequency and
                // deferral date are both present.
                return result;
            }
        }

        /// <summary>
        /// Deferral date formatted as a string
        /// </summary>
        [XmlElement(ElementName = "DeferralDate")]
        public string DeferralDate
        {
            get
            {
                // DateTime.MinValue is what an unassigned DateTime holds. The second comparison
                // also treats one fixed date as unset, and both produce an empty DeferralDate
                // element.
                if (_DeferralDate == DateTime.MinValue || _DeferralDate == new DateTime(1899, 12, 30))
                {
                    return string.Empty;
                }
                else
                {
                    // The short date pattern comes from the current thread culture, so the field
                    // order in the printed date depends on where the code runs.
                    return _DeferralDate.ToShortDateString();
                }
            }
            // XmlSerializer skips public properties that lack a setter, so this empty setter is
            // what lets the computed date be serialized. Values assigned to it are thrown away.
            set
            {
            }
        }

        /// <summary>
        /// pay frequency formatted as a string
        /// </summary>
        [XmlElement(ElementName = "PayFrequency")]
        public string PayFrequency
        {
            get
            {
                // Set from employee.PayFrequency. A null or whitespace value blocks
                // IsLetterDatasetComplete and adds a "Pay Frequency missing" error in Validate.
                return _payFrequency;
            }
            set
            {
                _payFrequency = value;
            }
        }

        /// <summary>
        /// fund name
        /// </summary>
        [XmlElement(ElementName = "FundName")]
        public string FundName
        {
            get
            {
                return _fundName;
            }
            set
            {
                _fundName = value;
            }
        }

        /// <summary>
        /// fund address line 1
        /// </summary>
        [XmlElement(ElementName = "FundAddressLine1")]
        public string FundAddressLine1
        {
            get
            {
                return _fundAddressLine1;
            }
            set
            {
                _fundAddressLine1 = value;
            }
        }

        /// <summary>
        /// fund address line 2
        /// </summary>
        [XmlElement(ElementName = "FundAddressLine2")]
        public string FundAddressLine2
        {
            get
            {
                return _fundAddressLine2;
            }
            set
            {
                _fundAddressLine2 = value;
            }
        }

        /// <summary>
        /// fund address line 3
        /// </summary>
        [XmlElement(ElementName = "FundAddressLine3")]
        public string FundAddressLine3
        {
            get
            {
                return _fundAddressLine3;
            }
            set
            {
                _fundAddressLine3 = value;
            }
        }

        /// <summary>
        /// fund address line 4
        /// </summary>
        [XmlElement(ElementName = "FundAddressLine4")]
        public string FundAddressLine4
        {
            get
            {
                return _fundAddressLine4;
            }
            set
            {
                _fundAddressLine4 = value;
            }
        }

        /// <summary>
        /// fund postcode
        /// </summary>
        [XmlElement(ElementName = "FundPostcode")]
        public string FundPostCode
        {
            get
            {
                // The XML element is named FundPostcode, with a lower-case c, not FundPostCode.
                return _fundPostCode;
            }
            set
            {
                _fundPostCode = value;
            }
        }

        /// <summary>
        /// fund website
        /// </summary>
        [XmlElement(ElementName = "FundWebsite")]
        public string FundWebsite
        {
            get
            {
                return _fundWebsite;
            }
            set
            {
                _fundWebsite = value;
            }
        }

        /// <summary>
        /// fund employee portal
        /// </summary>
        [XmlElement(ElementName = "FundEmployeePortal")]
        public string FundEmployeePortal
        {
            get
            {
                return _fundEmployeePortal;
            }
            set
            {
                _fundEmployeePortal = value;
            }
        }

        /// <summary>
        /// fund telephone
        /// </summary>
        [XmlElement(ElementName = "FundTelephone")]
        public string FundTelephone
        {
            get
            {
                return _fundTelephone;
            }
            set
            {
                _fundTelephone = value;
            }
        }

        /// <summary>
        /// employee contribution
        /// </summary>
        [XmlIgnore]
        public Double EmployeeContribution
        {
            // Kept out of the XML by XmlIgnore; the output uses only the formatted
            // EmployeeContributionString.
            get { return m_EmployeeContribution; }
            set { m_EmployeeContribution = value; }
        }

        /// <summary>
        /// Indicates whether employee contribution is a percent or not
        /// </summary>
        [XmlIgnore]
        public bool EmployeeContributionIndicator
        {
            get { return m_EmployeeContributionIndicator; }
            set { m_EmployeeContributionIndicator = value; }
        }

        /// <summary>
        /// With the indicator true, 4 prints as "4.00%"; with it false, 4 prints as "£4.00". The
        /// "0.00" format always shows two decimals, and the separator follows the current culture.
        /// </summary>
        [XmlElement(ElementName = "EmployeeContribution")]
        public string EmployeeContributionString
        {
            get
            {
                if (EmployeeContributionIndicator)
                {
                    return EmployeeContribution.ToString("0.00") + "%";
                }
                else
                {
                    return "£" + EmployeeContribution.ToString("0.00");
                }
            }
            // Ignores assigned values; the setter exists only so the serializer writes this
            // computed property.
            set
            {
            }
        }

        [XmlIgnore]
        public Double EmployerContribution
        {
            // Employer amount, taken from the employee record and paired with
            // EmployerContributionIndicator.
            get { return m_EmployerContribution; }
            set { m_EmployerContribution = value; }
        }

        [XmlIgnore]
        public bool EmployerContributionIndicator
        {
            get { return m_EmployerContributionIndicator; }
            set { m_EmployerContributionIndicator = value; }
        }

        [XmlElement(ElementName = "EmployerContribution")]
        public string EmployerContributionString
        {
            get
            {
                // An unset employer contribution of zero with the flag false still prints "£0.00"
                // rather than an empty element.
                if (EmployerContributionIndicator)
                {
                    return EmployerContribution.ToString("0.00") + "%";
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

        /// <summary>
        /// company pension contact formatted as a string
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactName")]
        public string CompanyPensionContactName
        {
            get
            {
                return _companyPensionContactName;
            }
            set
            {
                _companyPensionContactName = value;
            }
        }

        /// <summary>
        /// company pension contact address line 1
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactAddressLine1")]
        public string CompanyPensionContactAddressLine1
        {
            get
            {
                return _companyPensionContactAddressLine1;
            }
            set
            {
                _companyPensionContactAddressLine1 = value;
            }
        }

        /// <summary>
        /// company pension contact address line 2
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactAddressLine2")]
        public string CompanyPensionContactAddressLine2
        {
            get
            {
                return _companyPensionContactAddressLine2;
            }
            set
            {
                _companyPensionContactAddressLine2 = value;
            }
        }

        /// <summary>
        /// company pension contact address line 3
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactAddressLine3")]
        public string CompanyPensionContactAddressLine3
        {
            get
            {
                return _companyPensionContactAddressLine3;
            }
            set
            {
                _companyPensionContactAddressLine3 = value;
            }
        }

        /// <summary>
        /// company pension contact address line 4
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactAddressLine4")]
        public string CompanyPensionContactAddressLine4
        {
            get
            {
                return _companyPensionContactAddressLine4;
            }
            set
            {
                _companyPensionContactAddressLine4 = value;
            }
        }

        /// <summary>
        /// company pension contact postcode
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactPostcode")]
        public string CompanyPensionContactPostCode
        {
            get
            {
                return _companyPensionContactPostCode;
            }
            set
            {
                _companyPensionContactPostCode = value;
            }
        }

        /// <summary>
        /// company pension contact country
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactCountry")]
        public string CompanyPensionContactCountry
        {
            get
            {
                return _companyPensionContactCountry;
            }
            set
            {
                _companyPensionContactCountry = value;
            }
        }

        /// <summary>
        /// company pension contact telephone
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactTelephone")]
        public string CompanyPensionContactTelephone
        {
            get
            {
                return _companyPensionContactTelephone;
            }
            set
            {
                _companyPensionContactTelephone = value;
            }
        }

        /// <summary>
        /// company pension contact email address
        /// </summary>
        [XmlElement(ElementName = "CompanyPensionContactEmailAddress")]
        public string CompanyPensionContactEmailAddress
        {
            get
            {
                return _companyPensionContactEmailAddress;
            }
            set
            {
                _companyPensionContactEmailAddress = value;
            }
        }

        /// <summary>
        /// pension arrangement
        /// </summary>
        [XmlElement(ElementName = "PensionArrangement")]
        public string PensionArrangement
        {
            get
            {
                return _pensionArrangement;
            }
            set
            {
                _pensionArrangement = value;
            }
        }

        /// <summary>
        /// automatic enrolment trigger weekly
        /// </summary>
        [XmlElement(ElementName = "AutomaticEnrolmentTriggerWeekly")]
        public string AutomaticEnrolmentTriggerWeekly
        {
            get
            {
                return _automaticEnrolmentTriggerWeekly;
            }
            set
            {
                _automaticEnrolmentTriggerWeekly = value;
            }
        }

        /// <summary>
        /// automatic enrolment trigger fortnightly
        /// </summary>
        [XmlElement(ElementName = "AutomaticEnrolmentTriggerFortnightly")]
        public string AutomaticEnrolmentTriggerFortnightly
        {
            get
            {
                return _automaticEnrolmentTriggerFortnightly;
            }
            set
            {
                _automaticEnrolmentTriggerFortnightly = value;
            }
        }

        /// <summary>
        /// automatic enrolment trigger 4 weekly
        /// </summary>
        [XmlElement(ElementName = "AutomaticEnrolmentTrigger4Weekly")]
        public string AutomaticEnrolmentTrigger4Weekly
        {
            get
            {
                return _automaticEnrolmentTrigger4Weekly;
            }
            set
            {
                _automaticEnrolmentTrigger4Weekly = value;
            }
        }

        /// <summary>
        /// automatic enrolment trigger monthly
        /// </summary>
        [XmlElement(ElementName = "AutomaticEnrolmentTriggerMonthly")]
        public string AutomaticEnrolmentTriggerMonthly
        {
            get
            {
                return _automaticEnrolmentTriggerMonthly;
            }
            set
            {
                _automaticEnrolmentTriggerMonthly = value;
            }
        }

        /// <summary>
        /// No Args Constructor
        /// </summary>
        public LetterL1P()
        {
        }

        /// <summary>
        /// Construct a letter with a specific Letter id
        /// </summary>
        public LetterL1P(int ID) : base(ID)
        {
            // Sets the letter kind as both an enum value and the text code L1P. The parameterless
            // constructor, needed by XmlSerializer, sets neither.
            _eLetterType = Enums.LetterTypes.L1P;
            _letterType = "L1P";

            // All string fields start empty rather than null, so XmlSerializer still emits every
            // element even if PopulateInternalElements is never called; it would leave out null
            // strings.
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
            _employeeContribution = string.Empty;
            _employerContribution = string.Empty;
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
        
        /// <summary>
        /// Runs the base fill first and then the letter-specific fill. Both
        /// company.CompanyPensionContact and employee.EmployeePensionProvider must be non-null, or
        /// member access throws with only part of the fields set. SerializeLetter depends on this
        /// method having run first.
        /// </summary>
        internal override void PopulateInternalElements(Company company, Employee employee)
        {
            base.PopulateInternalElements(company, employee);

            PayFrequency = employee.PayFrequency;

            // Amounts and flags are stored raw, and the contribution strings format them each time
            // they are read.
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

            // Converts the employee's arrangement value to the text written under
            // PensionArrangement.
            PensionArrangement = Employee.GetPensionArrangementTypeAsString(employee.PensionArrangement);

            // ToString turns each trigger into text; the fortnightly output comes from the
            // company's 2-weekly trigger.
            AutomaticEnrolmentTriggerWeekly = company.AutomaticEnrolmentTriggerWeekly.ToString();
            AutomaticEnrolmentTriggerFortnightly = company.AutomaticEnrolmentTrigger2Weekly.ToString();
            AutomaticEnrolmentTrigger4Weekly = company.AutomaticEnrolmentTrigger4Weekly.ToString();
            AutomaticEnrolmentTriggerMonthly = company.AutomaticEnrolmentTriggerMonthly.ToString();

            // Fund details are taken from the employee's pension provider, so they can differ
            // between employees of the same company.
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
        /// Returns the serialized letter as a string. The company and employee parameters are not
        /// used; the result reflects the current field values.
        /// </summary>
        internal override string SerializeLetter(Company company, Employee employee)
        {
            string result = string.Empty;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                // Builds a serializer for this type on each call. The root element is Data because
                // of XmlRoot, and inherited public read/write properties are included along with
                // this class's own.
                XmlSerializer serializer = new XmlSerializer(typeof(LetterL1P));

                using (MemoryStream xmlStream = new MemoryStream())
                {
                    serializer.Serialize(xmlStream, this);
                    // Rewinds the stream after writing, because Load reads from the current
                    // position and would otherwise see no XML.
                    xmlStream.Position = 0;
                    xmlDoc.Load(xmlStream);
                    // Going through XmlDocument returns the markup as one string, without the
                    // indentation, since the document drops insignificant whitespace by default.
                    result = xmlDoc.InnerXml;
                    xmlStream.Close();
                }
            }
            catch (Exception ex)
            {
                // On any exception, the message goes to the console and into Message, and an empty
                // string is returned instead of rethrowing.
                Console.WriteLine(ex.Message);
                Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Validate the employee letter data
        /// </summary>
        internal override List<ValidationError> Validate()
        {
            // create return List
            List<ValidationError> result = new List<ValidationError>();

            // get generic parent element level errors
            result.AddRange(base.Validate());

            // pay frequency check
            if(string.IsNullOrWhiteSpace(PayFrequency))
            {
                // The error identifies the employee by code, id and a "Surname Forename1" name,
                // and is tagged with the letter kind at Letter level.
                result.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Pay Frequency missing", Enums.ValidationLevel.Letter));
            }

            // Deferral date check - must be a correctly formatted date
            if (string.IsNullOrWhiteSpace(DeferralDate) || _DeferralDate == DateTime.MinValue || _DeferralDate == new DateTime(1899, 12, 30))
            {
                // An unset deferral date in either sentinel form already reads as empty, so it
                // lands here. This check is independent of the pay frequency check, so both errors
                // can appear together.
                result.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Deferral Date missing", Enums.ValidationLevel.Letter));
            }

            // The base errors come first, followed by up to two errors from this letter.
            return result;
        }
    }
}

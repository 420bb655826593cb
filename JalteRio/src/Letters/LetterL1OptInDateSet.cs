/*
 * Builds the XML data set for one letter kind, tagged L1OPT, which carries an opt-in date together
 * with pension fund, company pension contact, contribution and automatic enrolment trigger
 * details. PopulateInternalElements first lets the base class fill its shared fields and then
 * copies values from a Company and an Employee into this class's fields. SerializeLetter then
 * turns the object's public read/write properties into a single XML string rooted at a Data
 * element. Several properties are computed each time they are read and have empty setters: the
 * date, the two contribution strings, JoinType and OurContribution. IsLetterDatasetComplete and
 * Validate both test pay frequency and opt-in date on top of the base checks; the first gives a
 * yes/no answer and the second a list of errors.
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
    public class LetterL1OptInDateSet : Letter
    {
        // outputs
        private string _payFrequency;
        /// <summary>
        /// The fund fields, from _fundName through _fundTelephone, are copied from
        /// employee.EmployeePensionProvider in PopulateInternalElements, and the ID constructor
        /// sets each of them to an empty string.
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
        /// The company pension contact fields are filled from company.CompanyPensionContact; the
        /// name comes from its single-field, forename-first form rather than from separate name
        /// parts.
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
        /// Holds the text form of the employee's pension arrangement, produced by the static
        /// Employee.GetPensionArrangementTypeAsString.
        /// </summary>
        private string _pensionArrangement;
        /// <summary>
        /// The four trigger fields hold the company's automatic enrolment trigger values as text.
        /// The fortnightly one is read from the company's AutomaticEnrolmentTrigger2Weekly.
        /// </summary>
        private string _automaticEnrolmentTriggerWeekly;
        private string _automaticEnrolmentTriggerFortnightly;
        private string _automaticEnrolmentTrigger4Weekly;
        private string _automaticEnrolmentTriggerMonthly;

        /// <summary>
        /// The raw contribution amounts and their percent flags are not serialized directly. They
        /// feed EmployeeContributionString, EmployerContributionString and OurContribution, which
        /// are recomputed on every read.
        /// </summary>
        private Double m_EmployeeContribution;
        /// <summary>
        /// True means the paired amount is a percentage and false means a pound amount, as the two
        /// string properties show when they format it.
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
                // OptInDate returns an empty string when _OptInDate holds DateTime.MinValue or the
                // other sentinel date, so an unset date fails this test just as a blank string
                // would.
                bool result = false;

                // pay frequency or opt-in date being empty makes this letter's own data incomplete
                if (string.IsNullOrWhiteSpace(PayFrequency) || string.IsNullOrWhiteSpace(OptInDate))
                {
                    result = false;
                }
                else
                {
                    result = true;
                }

                // The result is AND-ed with the base check, so the dataset counts as complete only
                // when both this letter's fields and the base fields are complete.
                result = result && base.IsLetterDatasetComplete;

                // Because && short-circuits, the base property is only evaluated when pay
                // frequency and opt-in date are both present; otherwise false is returned without
                // consulting the base.
                return result;
            }
        }

        /// <summary>
        /// OptInDate formatted as a string
        /// </summary>
        [XmlElement(ElementName = "OptInDate")]
        public string OptInDate
        {
            get
            {
                // DateTime.MinValue is the default for a DateTime that was never assigned. The
                // second comparison treats one more fixed date as unset too, so both values print
                // as an empty element instead of a date.
                if (_OptInDate == DateTime.MinValue || _OptInDate == new DateTime(1899, 12, 30))
                {
                    return string.Empty;
                }
                else
                {
                    // ToShortDateString uses the current thread culture, so the same date can come
                    // out in day-first or month-first order depending on where the serializer
                    // runs.
                    return _OptInDate.ToShortDateString();
                }
            }
            // XmlSerializer only writes public properties that have both a getter and a setter, so
            // this empty setter lets the computed date reach the output. Any value assigned,
            // including one read back from XML, is discarded.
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
                // Copied from employee.PayFrequency. A null or whitespace value makes
                // IsLetterDatasetComplete false and makes Validate add a "Pay Frequency missing"
                // error.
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
                // Serialized under the element name FundPostcode, with a lower-case c, so
                // templates must use that spelling rather than the property name.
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
            // XmlIgnore keeps this number out of the XML; only its formatted text in
            // EmployeeContributionString reaches the output.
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
        /// Renders the employee contribution as text. With the indicator true, 3.5 becomes "3.50%";
        /// with it false, it becomes "£3.50". The "0.00" format always gives two decimals, so 5
        /// becomes "5.00", and the decimal separator follows the current culture.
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
            // Empty setter for the same reason as OptInDate: it is needed so the computed text is
            // serialized, and it ignores any assigned value.
            set
            {
            }
        }

        /// <summary>
        /// Employer amount, copied from the employee record rather than from the company. It is
        /// paired with EmployerContributionIndicator exactly as the employee amount is paired with
        /// its flag.
        /// </summary>
        [XmlIgnore]
        public Double EmployerContribution
        {
            get { return m_EmployerContribution; }
            set { m_EmployerContribution = value; }
        }

        [XmlIgnore]
        public bool EmployerContributionIndicator
        {
            get { return m_EmployerContributionIndicator; }
            set { m_EmployerContributionIndicator = value; }
        }

        /// <summary>
        /// Formats the employer contribution the same way as the employee one. A zero amount with
        /// the indicator false gives "£0.00", never an empty string, so an unset contribution still
        /// prints a value.
        /// </summary>
        [XmlElement(ElementName = "EmployerContribution")]
        public string EmployerContributionString
        {
            get
            {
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
        /// Chosen from EmployeeWorkerStatus: an Entitled worker gets "Join", and every other status
        /// gets "Opt".
        /// </summary>
        [XmlElement(ElementName = "JoinType")]
        public string JoinType
        {
            get
            {
                if(EmployeeWorkerStatus == Enums.WorkerStatus.Entitled)
                {
                    return "Join";
                }
                else
                {
                    return "Opt";
                }
            }
            set
            {
            }
        }

        /// <summary>
        /// Tells the letter whether the employer matches the employee contribution. It returns
        /// "Equal" only when both the amount and the percent flag agree, for example 5% from each
        /// side, and "NA" in every other case.
        /// </summary>
        [XmlElement(ElementName = "OurContribution")]
        public string OurContribution
        {
            get
            {
                // The Doubles are compared exactly and the indicators must match, so 5 percent
                // and £5 give "NA", as do 5.0 and 5.00001.
                if (EmployerContribution == EmployeeContribution && EmployerContributionIndicator == EmployeeContributionIndicator)
                {
                    return "Equal";
                }
                else
                {
                    return "NA";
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
        public LetterL1OptInDateSet()
        {
        }

        /// <summary>
        /// Construct a letter with a specific Letter id
        /// </summary>
        public LetterL1OptInDateSet(int ID) : base(ID)
        {
            // The ID constructor fixes the letter kind by setting both the enum value and its text
            // code, L1OPT. The parameterless constructor sets neither of these.
            _eLetterType = Enums.LetterTypes.L1OptInDateSet;
            _letterType = "L1OPT";

            // Every string field starts empty rather than null. XmlSerializer leaves out elements
            // for null strings, so this keeps each element present in the output even before
            // PopulateInternalElements runs. The parameterless constructor, which XmlSerializer
            // requires, leaves these fields null.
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
        /// The base class fills its shared fields first, then this method fills the letter-specific
        /// ones. company.CompanyPensionContact and employee.EmployeePensionProvider must be
        /// non-null, or member access throws partway through and leaves the earlier fields already
        /// set. This method must run before SerializeLetter, which writes whatever these fields
        /// hold at that moment.
        /// </summary>
        internal override void PopulateInternalElements(Company company, Employee employee)
        {
            base.PopulateInternalElements(company, employee);

            PayFrequency = employee.PayFrequency;

            // Contributions are stored as raw numbers plus flags; their display text is built each
            // time the string properties are read, so a later change to an amount or flag changes
            // the output.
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

            // The static helper turns the employee's arrangement value into the text that
            // PensionArrangement serializes.
            PensionArrangement = Employee.GetPensionArrangementTypeAsString(employee.PensionArrangement);

            // Each trigger value is converted with ToString so it serializes as text; the
            // fortnightly output takes the company's 2-weekly value.
            AutomaticEnrolmentTriggerWeekly = company.AutomaticEnrolmentTriggerWeekly.ToString();
            AutomaticEnrolmentTriggerFortnightly = company.AutomaticEnrolmentTrigger2Weekly.ToString();
            AutomaticEnrolmentTrigger4Weekly = company.AutomaticEnrolmentTrigger4Weekly.ToString();
            AutomaticEnrolmentTriggerMonthly = company.AutomaticEnrolmentTriggerMonthly.ToString();

            // The fund details come from the employee's own pension provider, not from the
            // company, so two employees of one company can show different funds.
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
        /// Produces the letter's XML as one string. The company and employee arguments are not read
        /// here, so the output reflects the last PopulateInternalElements call.
        /// </summary>
        internal override string SerializeLetter(Company company, Employee employee)
        {
            string result = string.Empty;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                // A serializer is created on each call for this exact type. The XmlRoot attribute
                // names the root element Data, and only public read/write properties without
                // XmlIgnore become elements, including those inherited from the base class.
                XmlSerializer serializer = new XmlSerializer(typeof(LetterL1OptInDateSet));

                using (MemoryStream xmlStream = new MemoryStream())
                {
                    serializer.Serialize(xmlStream, this);
                    // Serialize leaves the stream position at the end of the written bytes.
                    // Without rewinding, Load would find no content and throw.
                    xmlStream.Position = 0;
                    xmlDoc.Load(xmlStream);
                    // XmlDocument drops insignificant whitespace by default, so InnerXml returns
                    // the markup without the serializer's indentation.
                    result = xmlDoc.InnerXml;
                    xmlStream.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an exception raised by a property getter during
                // serialization, is written to the console and stored in Message. The method then
                // returns an empty string instead of throwing, so an empty result means
                // serialization failed.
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
                // Each error records the employee code, the id, a "Surname Forename1" display
                // name, the letter kind and the Letter validation level, so it can be traced back
                // to one employee's letter.
                result.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Pay Frequency missing", Enums.ValidationLevel.Letter));
            }

            // Opt-in date check - must be a correctly formatted date
            if (string.IsNullOrWhiteSpace(OptInDate) || _OptInDate == DateTime.MinValue || _OptInDate == new DateTime(1899, 12, 30))
            {
                // Both sentinel dates already read back as an empty OptInDate, so any unset date
                // reaches this error. The pay frequency and date checks are independent, so one
                // letter can receive both errors.
                result.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Opt-in Date missing", Enums.ValidationLevel.Letter));
            }

            // Base errors come first in the list, followed by at most two letter-level errors; an
            // empty list means no problems were found.
            return result;
        }
    }
}

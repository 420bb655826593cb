/*
 * Builds the data record for an L1T letter about one employee and turns it into XML whose root
 * element is named Data. PopulateInternalElements first lets the base Letter fill its own fields,
 * then copies in the pay frequency, both contribution amounts with their percent-or-money flags,
 * the company pension contact's details, the pension arrangement text and four enrolment trigger
 * values. SerializeLetter writes the public properties through XmlSerializer. The raw contribution
 * numbers and flags stay hidden and are replaced by formatted text, and JoinType and
 * OurContribution are worked out at that moment. IsLetterDatasetComplete and Validate each add one
 * rule to the base class checks: the pay frequency must not be blank.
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
    /// The root element is named Data rather than after the class, and LetterL2L3 and LetterL4 use
    /// the same root name.
    /// </summary>
    [Serializable]
    [XmlRoot("Data")]
    public class LetterL1T : Letter
    {
        #region Fields

        /// <summary>
        /// The only L1T-specific value that the completeness test and Validate look at; it is
        /// copied unchanged from the employee.
        /// </summary>
        private string _payFrequency;
        /// <summary>
        /// Read together with _employeeContributionIndicator: true means this number is a
        /// percentage, false means it is a sum of money.
        /// </summary>
        private double _employeeContribution;
        private bool _employeeContributionIndicator;
        /// <summary>
        /// Read together with _employerContributionIndicator in the same way as the employee pair.
        /// </summary>
        private double _employerContribution;
        private bool _employerContributionIndicator;
        /// <summary>
        /// The contact fields are filled from company.CompanyPensionContact and written out as they
        /// are, blank lines included.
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
        /// Holds the text returned by Employee.GetPensionArrangementTypeAsString, not the raw
        /// arrangement value.
        /// </summary>
        private string _pensionArrangement;
        /// <summary>
        /// The four trigger fields hold the ToString() text of the company's trigger values, one
        /// for each pay period, and neither validation method checks them.
        /// </summary>
        private string _automaticEnrolmentTriggerWeekly;
        private string _automaticEnrolmentTriggerFortnightly;
        private string _automaticEnrolmentTrigger4Weekly;
        private string _automaticEnrolmentTriggerMonthly;

        #endregion

        #region Properties

        /// <summary>
        /// Overrides the base test so that an L1T letter also counts as incomplete when it has no
        /// pay frequency.
        /// </summary>
        internal override bool IsLetterDatasetComplete
        {
            get
            {
                bool completeLetterData;

                // A null PayFrequency counts as blank: the parameterless constructor and
                // PopulateInternalElements can leave it null.
                if(string.IsNullOrWhiteSpace(this.PayFrequency))
                {
                    completeLetterData = false;
                }
                else
                {
                    completeLetterData = true;
                }

                // A non-blank pay frequency and a complete base dataset are both needed.
                return(completeLetterData && base.IsLetterDatasetComplete);
            }
        }

        /// <summary>
        /// Written as the PayFrequency element. A letter made by the ID constructor writes it empty
        /// until it is populated, while a null value left by the parameterless constructor is
        /// omitted by XmlSerializer.
        /// </summary>
        [XmlElement(ElementName = "PayFrequency")]
        public string PayFrequency
        {
            get { return this._payFrequency; }
            set { this._payFrequency = value; }
        }

        /// <summary>
        /// XmlIgnore keeps the raw number out of the XML, and EmployeeContributionString writes it
        /// in display form instead.
        /// </summary>
        [XmlIgnore]
        public double EmployeeContribution
        {
            get { return this._employeeContribution; }
            set { this._employeeContribution = value; }
        }

        [XmlIgnore]
        public bool EmployeeContributionIndicator
        {
            get { return this._employeeContributionIndicator; }
            set { this._employeeContributionIndicator = value; }
        }

        /// <summary>
        /// The getter formats the amount and the setter throws away its input, so deserializing a
        /// letter does not restore EmployeeContribution or its flag. The empty setter is there
        /// because XmlSerializer writes only properties that have both accessors.
        /// </summary>
        [XmlElement(ElementName = "EmployeeContribution")]
        public string EmployeeContributionString
        {
            get // Combine the contribution and the indicator into a displayable string for use placing into the Xml
            {
                // For example, 5 with the flag true gives "5.00%", and 150 with the flag false
                // gives "£150.00". The number is rounded to two places and uses the current
                // culture's decimal separator.
                if(EmployeeContributionIndicator)
                {
                    return EmployeeContribution.ToString("0.00") + "%";
                }
                else
                {
                    return "£" + EmployeeContribution.ToString("0.00");
                }
            }
            set { }
        }

        [XmlIgnore]
        public double EmployerContribution
        {
            get { return this._employerContribution; }
            set { this._employerContribution = value; }
        }

        [XmlIgnore]
        public bool EmployerContributionIndicator
        {
            get { return this._employerContributionIndicator; }
            set { this._employerContributionIndicator = value; }
        }

        /// <summary>
        /// Formats the employer amount and flag the same way as EmployeeContributionString, and its
        /// empty setter likewise exists only so that XmlSerializer writes the element.
        /// </summary>
        [XmlElement(ElementName = "EmployerContribution")]
        public string EmployerContributionString
        {
            get // Combine the contribution and the indicator into a displayable string for use placing into the Xml
            {
                if(EmployerContributionIndicator)
                {
                    return EmployerContribution.ToString("0.00") + "%";
                }
                else
                {
                    return "£" + EmployerContribution.ToString("0.00");
                }
            }
            set { }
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

        /// <summary>
        /// Worked out from the base worker status each time it is read: Entitled gives "Join" and
        /// every other status gives "Opt". No field of this class affects it.
        /// </summary>
        [XmlElement(ElementName = "JoinType")]
        public string JoinType
        {
            get
            {
                if(this.EmployeeWorkerStatus == Enums.WorkerStatus.Entitled)
                {
                    return "Join";
                }
                else
                {
                    return "Opt";
                }
            }

            // Throws away its input; it is present only so that JoinType appears in the serialized
            // output.
            set { }
        }

        /// <summary>
        /// Reports whether the employer and the employee contribute the same amount in the same
        /// form, using the unformatted values rather than the display strings.
        /// </summary>
        [XmlElement(ElementName = "OurContribution")]
        public string OurContribution
        {
            get
            {
                // This compares the raw numbers and the indicators. A 5% employer share
                // against a £5 employee share counts as "NA". The doubles must match
                // exactly, so 3.0 and 2.9999 give "NA".
                if(this.EmployerContribution == this.EmployeeContribution && this.EmployerContributionIndicator == this.EmployeeContributionIndicator)
                {
                    return "Equal";
                }
                else
                {
                    return "NA";
                }
            }

            set { }
        }

        [XmlElement(ElementName = "PensionArrangement")]
        public string PensionArrangement
        {
            get { return _pensionArrangement; }
            set { this._pensionArrangement = value; }
        }

        /// <summary>
        /// Text of the company's weekly trigger; this and the other three triggers are never
        /// checked for being blank.
        /// </summary>
        [XmlElement(ElementName = "AutomaticEnrolmentTriggerWeekly")]
        public string AutomaticEnrolmentTriggerWeekly
        {
            get { return _automaticEnrolmentTriggerWeekly; }
            set { this._automaticEnrolmentTriggerWeekly = value; }
        }

        /// <summary>
        /// The element is named Fortnightly, but it is filled from the company's
        /// AutomaticEnrolmentTrigger2Weekly value.
        /// </summary>
        [XmlElement(ElementName = "AutomaticEnrolmentTriggerFortnightly")]
        public string AutomaticEnrolmentTriggerFortnightly
        {
            get { return _automaticEnrolmentTriggerFortnightly; }
            set { this._automaticEnrolmentTriggerFortnightly = value; }
        }

        [XmlElement(ElementName = "AutomaticEnrolmentTrigger4Weekly")]
        public string AutomaticEnrolmentTrigger4Weekly
        {
            get { return _automaticEnrolmentTrigger4Weekly; }
            set { this._automaticEnrolmentTrigger4Weekly = value; }
        }

        [XmlElement(ElementName = "AutomaticEnrolmentTriggerMonthly")]
        public string AutomaticEnrolmentTriggerMonthly
        {
            get { return _automaticEnrolmentTriggerMonthly; }
            set { this._automaticEnrolmentTriggerMonthly = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Leaves every string null and both contributions at zero, and sets no letter type.
        /// XmlSerializer needs a public parameterless constructor to handle this type.
        /// </summary>
        public LetterL1T()
        {
        }

        /// <summary>
        /// This starts every string as empty rather than null, so IsLetterDatasetComplete and the
        /// XML output both work on a letter that has not been populated yet.
        /// </summary>
        public LetterL1T(int ID)
            : base(ID)
        {

            // Sets both the enum and the text form of the letter type; these are separate base
            // fields and must agree.
            this._eLetterType = Enums.LetterTypes.L1T;
            this._letterType = "L1T";
            this._payFrequency = string.Empty;
            this._employeeContribution = 0;
            this._employeeContributionIndicator = false;
            this._employerContribution = 0;
            this._employerContributionIndicator = false;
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
            this._automaticEnrolmentTriggerWeekly = string.Empty;
            this._automaticEnrolmentTriggerFortnightly = string.Empty;
            this._automaticEnrolmentTrigger4Weekly = string.Empty;
            this._automaticEnrolmentTriggerMonthly = string.Empty;
        }

        /// <summary>
        /// Must run before SerializeLetter or Validate if those are to see real data. The base call
        /// goes first so that the base fields are in place before the L1T ones are copied.
        /// </summary>
        internal override void PopulateInternalElements(Company company, Employee employee)
        {
            //Base class member population
            base.PopulateInternalElements(company, employee);

            PayFrequency = employee.PayFrequency;
            EmployeeContribution = employee.EmployeeContribution;
            EmployeeContributionIndicator = employee.EmployeeContributionIndicator;
            EmployerContribution = employee.EmployerContribution;
            EmployerContributionIndicator = employee.EmployerContributionIndicator;
            // company.CompanyPensionContact is read for each contact line, so it must be non-null.
            // Otherwise a NullReferenceException stops population part way through and leaves the
            // earlier fields already set.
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
            
            // Each trigger is stored as its ToString() text, so the XML shows whatever string form
            // those company values produce.
            AutomaticEnrolmentTriggerWeekly = company.AutomaticEnrolmentTriggerWeekly.ToString();
            AutomaticEnrolmentTriggerFortnightly = company.AutomaticEnrolmentTrigger2Weekly.ToString();
            AutomaticEnrolmentTrigger4Weekly = company.AutomaticEnrolmentTrigger4Weekly.ToString();
            AutomaticEnrolmentTriggerMonthly = company.AutomaticEnrolmentTriggerMonthly.ToString();
        }

        /// <summary>
        /// The output comes only from this object's current property values, so what
        /// PopulateInternalElements set is what gets written.
        /// </summary>
        internal override string SerializeLetter(Company company, Employee employee)
        {
            string returnString = string.Empty;

            try
            {
                // Build and Instantiate the Xml Document object
                XmlDocument xmlEmployeeComms = new XmlDocument();

                // Serialize the Xml Document to the object
                XmlSerializer xmlSerializeEmployeeComms = new XmlSerializer(typeof(LetterL1T));

                // The serializer writes into a MemoryStream so that the result can be reloaded as
                // an XmlDocument.
                using(MemoryStream memoryStreamEmployeeComms = new MemoryStream())
                {
                    xmlSerializeEmployeeComms.Serialize(memoryStreamEmployeeComms, this);
                    // Rewinds the stream; without this Load would start reading at the end and
                    // find no XML.
                    memoryStreamEmployeeComms.Position = 0;
                    xmlEmployeeComms.Load(memoryStreamEmployeeComms);

                    // InnerXml gives the whole document, the Data root and all its child elements,
                    // as one string.
                    returnString = xmlEmployeeComms.InnerXml;
                    memoryStreamEmployeeComms.Close();
                }
            }
            catch (Exception ex)
            {
                // On any failure the message goes to the console and into Message, and the method
                // returns an empty string. An empty result therefore means failure, and Message
                // says why.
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
            // Base errors come first in the returned list, then the L1T-specific ones.
            List<ValidationError> tempValidationList = new List<ValidationError>();

            tempValidationList.AddRange(base.Validate());

            // This check also catches whitespace-only values and null, as IsLetterDatasetComplete
            // does.
            if(string.IsNullOrWhiteSpace(this.PayFrequency))
            {
                // The error names the employee as surname, one space, then first forename, and is
                // tagged at letter level.
                tempValidationList.Add(
                    new ValidationError(
                    this.EmployeeCode,
                    this.EmployeeId,
                    this.EmployeeSurname + " " + this.EmployeeForename1,
                    this.eLetterType,
                    "Pay Frequency missing",
                    Enums.ValidationLevel.Letter
                    )
                );
            }

            return tempValidationList;
        }

        #endregion
    }
}

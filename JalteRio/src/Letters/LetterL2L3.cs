/*
 * Builds the data record for an L2L3 letter about one employee and turns it into XML whose root
 * element is named Data. PopulateInternalElements lets the base Letter fill its fields first, then
 * copies in the pay frequency, the employee and employer contributions with their percent-or-money
 * flags, the company pension contact's details and the pension arrangement text. SerializeLetter
 * runs XmlSerializer over the object. The raw contribution values are hidden and written as
 * formatted text, and JoinType and OurContribution are worked out when they are read. A blank pay
 * frequency makes the letter incomplete and adds a validation error, on top of whatever the base
 * class reports.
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
    /// The root element is named Data, the same root name used by LetterL1T and LetterL4.
    /// </summary>
    [Serializable]
    [XmlRoot("Data")]
    public class LetterL2L3 : Letter
    {
        #region Fields

        /// <summary>
        /// The one field that both the completeness test and Validate require to be non-blank.
        /// </summary>
        private string _payFrequency;
        /// <summary>
        /// Paired with _employeeContributionIndicator: true means this number is a percentage,
        /// false means it is a money sum.
        /// </summary>
        private double _employeeContribution;
        private bool _employeeContributionIndicator;
        /// <summary>
        /// Paired with _employerContributionIndicator, with the same meaning as the employee pair.
        /// </summary>
        private double _employerContribution;
        private bool _employerContributionIndicator;
        /// <summary>
        /// The contact fields are copied from company.CompanyPensionContact and written out as they
        /// are, including empty lines.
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
        /// Holds the text produced by Employee.GetPensionArrangementTypeAsString.
        /// </summary>
        private string _pensionArrangement;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Overrides the base test so that a missing pay frequency also makes an L2L3 letter
        /// incomplete.
        /// </summary>
        internal override bool IsLetterDatasetComplete
        {
            get
            {
                bool completeLetterData;

                // A null PayFrequency counts as blank; only the constructor that takes an ID
                // guarantees an empty string.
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
        /// Written as the PayFrequency element; when the value is null, XmlSerializer leaves the
        /// element out.
        /// </summary>
        [XmlElement(ElementName = "PayFrequency")]
        public string PayFrequency
        {
            get { return this._payFrequency; }
            set { this._payFrequency = value; }
        }

        /// <summary>
        /// Excluded from the XML; EmployeeContributionString carries this value in display form.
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
        /// The setter throws away its input, so reading XML back does not restore the raw amount or
        /// its flag. The setter exists because XmlSerializer writes only properties that have both
        /// accessors.
        /// </summary>
        [XmlElement(ElementName = "EmployeeContribution")]
        public string EmployeeContributionString
        {
            get // Combine the contribution and the indicator into a displayable string for use placing into the Xml
            {
                // With the flag true, 2.5 becomes "2.50%"; with it false, 2.5 becomes "£2.50". The
                // format rounds to two places with the current culture's decimal separator.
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
            get
            {
                return this._employerContribution;
            }
            set
            {
                this._employerContribution = value;
            }
        }

        [XmlIgnore]
        public bool EmployerContributionIndicator
        {
            get { return this._employerContributionIndicator; }
            set { this._employerContributionIndicator = value; }
        }

        /// <summary>
        /// Formats the employer amount and flag in the same way as the employee string.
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

        /// <summary>
        /// Read from the base worker status each time: Entitled gives "Join" and any other status
        /// gives "Opt".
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
            set { }
        }

        /// <summary>
        /// Compares the unformatted values and flags, not the strings written to the XML.
        /// </summary>
        [XmlElement(ElementName = "OurContribution")]
        public string OurContribution
        {
            get
            {
                // The raw amounts are compared exactly and the indicators must match. So 4%
                // against £4 gives "NA".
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

        /// <summary>
        /// Filled from the company's pension contact name, with the forename first.
        /// </summary>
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
        /// The element is spelled Postcode while the property is PostCode; the element name is what
        /// appears in the output.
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
        /// Leaves all strings null and sets no letter type; XmlSerializer needs a public
        /// parameterless constructor like this one.
        /// </summary>
        public LetterL2L3()
        {
        }

        /// <summary>
        /// String fields start empty rather than null before the letter is populated.
        /// </summary>
        public LetterL2L3(int ID)
            : base(ID)
        {
            // Sets the enum and the text form of the letter type together; they are separate base
            // fields and must match.
            this._eLetterType = Enums.LetterTypes.L2L3;
            this._letterType = "L2L3";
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
        }

        /// <summary>
        /// Must run before SerializeLetter or Validate if those are to reflect the company and
        /// employee. The base call runs first so that the shared fields are filled before the L2L3
        /// ones.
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
            // Each contact line reads company.CompanyPensionContact, so it must be non-null.
            // Otherwise an exception stops the copying part way through and leaves the earlier
            // fields set.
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
        /// Writes whatever values this object holds at the time of the call.
        /// </summary>
        internal override string SerializeLetter(Company company, Employee employee)
        {
            string returnString = string.Empty;

            try
            {
                // Build and Instantiate the Xml Document object
                XmlDocument xmlEmployeeComms = new XmlDocument();

                // Serialize the Xml Document to the object
                XmlSerializer xmlSerializeEmployeeComms = new XmlSerializer(typeof(LetterL2L3));

                // Serializing into memory lets the output be loaded into an XmlDocument in the
                // next steps.
                using(MemoryStream memoryStreamEmployeeComms = new MemoryStream())
                {
                    xmlSerializeEmployeeComms.Serialize(memoryStreamEmployeeComms, this);
                    // Moves back to the start so that Load reads the XML just written instead of
                    // an empty tail.
                    memoryStreamEmployeeComms.Position = 0;
                    xmlEmployeeComms.Load(memoryStreamEmployeeComms);

                    // InnerXml gives the full document, the Data root and its children, as a
                    // single string.
                    returnString = xmlEmployeeComms.InnerXml;
                    memoryStreamEmployeeComms.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception is caught here: its message is printed and stored in Message, and
                // the method returns an empty string.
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
            // The base class results are added first, so they come before the pay frequency error.
            List<ValidationError> tempValidationList = new List<ValidationError>();

            tempValidationList.AddRange(base.Validate());

            // Whitespace-only and null pay frequencies both produce the error, which matches the
            // completeness test.
            if(string.IsNullOrWhiteSpace(this.PayFrequency))
            {
                // The employee is named as surname, a space, then first forename, and the error is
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

        #endregion Methods
    }
}

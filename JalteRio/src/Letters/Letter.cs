using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using JalteRio.Utilities;
using static JalteRio.Utilities.Enums;
using JalteRio.Validation;
namespace JalteRio.Letters
{
    /// <summary>
    /// AutoDual builds the COM interface from this class's public members, so adding, removing or
    /// reordering them changes what early-bound COM clients see.
    /// </summary>
    [XmlRoot("Data")]
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class Letter
    {
        /// <summary>
        /// No setter, so the ID only comes from the Letter(int) constructor; the default
        /// constructor leaves it 0.
        /// </summary>
        private int _letterId;
        /// <summary>
        /// This is the ID of the letter
        /// </summary>
        [XmlIgnore]
        [ComVisible(true)]
        public int LetterId
        {
            get { return _letterId;}
        }
        

        /// <summary>
        /// Protected so derived letter types can set their own type in place of Default.
        /// </summary>
        protected Utilities.Enums.LetterTypes _eLetterType;
        /// <summary>
        /// This is the letter type as an enum
        /// This shoud be read ONLY internally so its internal
        /// and hidden from com apps
        /// </summary>
        [ComVisible(true)]
        [XmlElement(ElementName = "eLetterType")]
        internal Utilities.Enums.LetterTypes eLetterType 
        { 
            get { return _eLetterType; } 
            // Values assigned here, including from XML, are discarded; the type only changes
            // through _eLetterType.
            set{}
        }

        protected string _letterType;
        /// <summary>
        /// This is the letter type
        /// </summary>
        [XmlElement(ElementName = "LetterType")]
        public string LetterType
        {
            get { return _letterType; } 
            // Values assigned here, including from XML, are discarded; the text only changes
            // through _letterType.
            set{}
        }

        private string _companyName;
        /// <summary>
        /// Company Name
        /// </summary>
        [XmlElement(ElementName = "CompanyName")]
        public string CompanyName
        {
            get { return _companyName; }
            set { _companyName = value;}
        }


        private string _companyTaxDistrict;
        /// <summary>
        /// Company tax district
        /// </summary>
        [XmlElement(ElementName = "CompanyTaxDistrict")]
        public string CompanyTaxDistrict
        {
            get { return _companyTaxDistrict; }
            set { _companyTaxDistrict = value; }
        }

        private string _companyPAYEReference;
        /// <summary>
        /// Company tax reference
        /// </summary>
        [XmlElement(ElementName = "CompanyPAYEReference")]
        public string CompanyPAYEReference
        {
            get { return _companyPAYEReference; }
            set { _companyPAYEReference = value; }
        }

        private string _employeeEmailAddress;
        /// <summary>
        /// Employee email address
        /// </summary>
        [XmlElement(ElementName = "EmailAddress")]
        public string EmployeeEmailAddress
        {
            get { return _employeeEmailAddress; }
            set { _employeeEmailAddress = value; }
        }

        private JalteRio.Utilities.Enums.WorkerStatus _employeeWorkerStatus;
        /// <summary>
        /// Employee Worker ststaus enum
        /// </summary>
        [XmlIgnore]
        public JalteRio.Utilities.Enums.WorkerStatus EmployeeWorkerStatus
        {
            get { return _employeeWorkerStatus; }
            set { _employeeWorkerStatus = value; }
        }

        /// <summary>
        /// Employee Worker ststatus string
        /// </summary>
        [XmlElement(ElementName = "WorkerStatus")]
        public string EmployeeWorkerStatusDesc
        {
            // No backing field; the text is derived from EmployeeWorkerStatus on every read.
            get { return this.EmployeeWorkerStatus.GetDescription(); }
            // Left empty so XmlSerializer writes the element; a value read back is discarded.
            set { }
        }


        private string _employeeTitle;
        /// <summary>
        /// Employee Title
        /// </summary>
        [XmlElement(ElementName = "Title")]
        public string EmployeeTitle
        {
            get { return _employeeTitle; }
            set{ _employeeTitle = value; }
        }

        private string _employeeSurname;
        /// <summary>
        /// Employee Surame
        /// </summary>
        [XmlElement(ElementName = "Surname")]
        public string EmployeeSurname
        {
            get { return _employeeSurname; }
            set { _employeeSurname = value; }
        }


        private string _employeeForename1;
        /// <summary>
        /// Employee forename 1
        /// </summary>
        [XmlElement(ElementName = "Forename1")]
        public string EmployeeForename1
        {
            get { return _employeeForename1; }
            set { _employeeForename1 = value;}
        }


        private string _employeeForename2;
        /// <summary>
        /// Employee forename 2
        /// </summary>
        [XmlElement(ElementName = "Forename2")]
        public string EmployeeForename2
        {
            get { return _employeeForename2; }
            set { _employeeForename2 = value; }
        }

        private string _employeeAddressLine1;
        /// <summary>
        /// Employee Address 1
        /// </summary>
          [XmlElement(ElementName = "AddressLine1")]
        public string EmployeeAddressLine1
        {
            get { return _employeeAddressLine1; }
            set { _employeeAddressLine1 = value; }
        }

        private string _employeeAddressLine2;
        /// <summary>
        /// Employee Address 2
        /// </summary>
        [XmlElement(ElementName = "AddressLine2")]
        public string EmployeeAddressLine2
        {
            get { return _employeeAddressLine2; }
            set { _employeeAddressLine2 = value; }
        }


        private string _employeeAddressLine3;
        /// <summary>
        /// Employee Address
        /// </summary>
        [XmlElement(ElementName = "AddressLine3")]
        public string EmployeeAddressLine3
        {
            get { return _employeeAddressLine3; }
            set { _employeeAddressLine3 = value; }
        }

        private string _employeeAddressLine4;
        /// <summary>
        /// Employee Address
        /// </summary>
        [XmlElement(ElementName = "AddressLine4")]
        public string EmployeeAddressLine4
        {
            get { return _employeeAddressLine4; }
            set { _employeeAddressLine4 = value; }
        }
        private string _country;
        /// <summary>
        /// employee country
        /// </summary>
        [XmlElement(ElementName = "Country")]
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }
        private string _employeePostCode;
        /// <summary>
        /// Employee postcode
        /// </summary>
        [XmlElement(ElementName = "Postcode")]
        public string EmployeePostCode
        {
            get { return _employeePostCode; }
            set { _employeePostCode = value; }
        }


        private string _Signatory;
        /// <summary>
        /// Signatory
        /// </summary>
        [XmlElement(ElementName = "Signatory")]
        public string Signatory { 
            get { return _Signatory; }
            set { _Signatory = value; }
        }

        private string _lowerEarningsThresholdAnnual;
        /// <summary>
        /// Company lower earnings limit
        /// </summary>
        [XmlElement(ElementName = "LowerEarningsThresholdAnnual")]
        public string LowerEarningsThresholdAnnual
        {
            get { return _lowerEarningsThresholdAnnual; }
            set { _lowerEarningsThresholdAnnual = value; }
        }

        private string _upperEarningsThresholdAnnual;
        /// <summary>
        /// Company upper earnings limit
        /// </summary>
        [XmlElement(ElementName = "UpperEarningsThresholdAnnual")]
        public string UpperEarningsThresholdAnnual
        {
            get { return _upperEarningsThresholdAnnual; }
            set { _upperEarningsThresholdAnnual = value; }
        }

        private string _automaticEarningsThresholdAnnual;
        /// <summary>
        /// Company automatic enrolment treshold
        /// </summary>
        [XmlElement(ElementName = "AutomaticEnrolmentTriggerAnnual")]
        public string AutomaticEnrolmentTriggerAnnual
        {
            get { return _automaticEarningsThresholdAnnual; }
            set { _automaticEarningsThresholdAnnual = value; }
        }


        private DateTime _CreationDate;
        /// <summary>
        /// DateLetterCreated
        /// </summary>
        [XmlElement(ElementName = "DatePrinted")]
        public string DatePrinted
        {
            // Formatted with the current culture's short date pattern. CreationDate is never set
            // by either constructor, so until it is assigned this yields DateTime.MinValue's date.
            get { return _CreationDate.ToShortDateString();}
            // Any value supplied here, including one read back from XML, is discarded; the date
            // can only come from CreationDate.
            set{}
        }
        /// <summary>
        /// DateLetterCreated
        /// </summary>
        [XmlIgnore]
        internal DateTime CreationDate
        {
            get { return _CreationDate; }
            set { _CreationDate = value; }
        }


        /// <summary>
        /// These fields are not public, so XmlSerializer does not write them; they only carry dates
        /// between population and derived letters.
        /// </summary>
        protected internal DateTime _StagingDate;
        protected internal DateTime _AutoEnrolmentDate;
        protected internal DateTime _DeferralDate;
        protected internal DateTime _OptInDate;
        
        /// <summary>
        /// This is the time the email was started to send
        /// For non email letters this will not get set
        /// </summary>
        private DateTime _startTransmissionTime;
        /// <summary>
        /// Set by the sender before transmission; it must be in place before TransmissionDuration
        /// is assigned.
        /// </summary>
        [XmlIgnore]
        public DateTime StartTransmissionTime
        {
            get { return _startTransmissionTime;}
            set { _startTransmissionTime = value;}
        }

        /// <summary>
        /// This is time the email was sent
        /// For non email letters this will not get set
        /// </summary>
        private DateTime _endTransmissionTime;
        /// <summary>
        /// Set after transmission; it must be in place before TransmissionDuration is assigned.
        /// </summary>
        [XmlIgnore]
        public DateTime EndTransmissionTime
        {
            get { return _endTransmissionTime; }
            set { _endTransmissionTime = value; }
        }

        /// <summary>
        /// This is the time that an email takes to send
        /// For non email letters this will not get set
        /// </summary>
        private int _span;
        [XmlIgnore]
        public int TransmissionDuration
        {
            get { return _span; }
            set 
            {
                // The assigned value is ignored. The duration is recalculated from
                // EndTransmissionTime minus StartTransmissionTime, so both must be set before this
                // setter is called. A start of 10:00:00.000 and an end of 10:00:01.250 store 1250,
                // and any fraction of a millisecond is truncated by the int cast.
                TimeSpan t = _endTransmissionTime.Subtract(_startTransmissionTime);
                _span = (int)t.TotalMilliseconds;
            }
        }

        /// <summary>
        /// Starts false so a letter that was never sent reads as unsuccessful.
        /// </summary>
        private bool _sentSuccessfully = false;
        /// <summary>
        /// This indicates that the email has been successfull sent
        /// </summary>
        [XmlIgnore]
        public bool SentSuccessfully
        {
            get { return _sentSuccessfully; }
            set { _sentSuccessfully = value; }
        }


        /// <summary>
        /// Starts empty so a letter with no send attempt has a non-null message.
        /// </summary>
        private string _message = string.Empty;
        /// <summary>
        /// This is a message resulting from an attempt to send an email
        /// </summary>
        [XmlIgnore]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public Letter() { }

        /// <summary>
        /// Constructor, with just ID
        /// </summary>
        /// <param name="ID"></param>
        public Letter(int ID)
        {
            // Strings start empty rather than null.
            _letterId = ID;
            _eLetterType = Utilities.Enums.LetterTypes.Default;
            _letterType = "Default";
            _companyName = string.Empty;
            _companyTaxDistrict = string.Empty;
            _companyPAYEReference = string.Empty;
            _employeeEmailAddress = string.Empty;
            _employeeWorkerStatus = JalteRio.Utilities.Enums.WorkerStatus.None;
            _employeeTitle = string.Empty;
            _employeeSurname = string.Empty;
            _employeeForename1 = string.Empty;
            _employeeForename2 = string.Empty;
            _employeeAddressLine1 = string.Empty;
            _employeeAddressLine2 = string.Empty;
            _employeeAddressLine3 = string.Empty;
            _employeeAddressLine4 = string.Empty;
            _employeePostCode = string.Empty;
            _Signatory = string.Empty;
            _lowerEarningsThresholdAnnual = string.Empty;
            _upperEarningsThresholdAnnual = string.Empty;
            _automaticEarningsThresholdAnnual = string.Empty;
            // DateTime.MinValue marks a date as not yet known until PopulateInternalElements
            // copies the real values.
            _StagingDate = DateTime.MinValue; 
            _AutoEnrolmentDate = DateTime.MinValue;
            _DeferralDate = DateTime.MinValue;
            _OptInDate = DateTime.MinValue;

        }

      
        /// <summary>
        /// Requires non-null company, employee and employee.EmployeeContactDetails; any of them
        /// null throws NullReferenceException. Source strings are copied as they are, so a null
        /// source leaves a null field here.
        /// </summary>
        internal virtual void PopulateInternalElements(Company company, Employee employee)
        {
            _companyName = company.CompanyName;
            _companyPAYEReference = company.CompanyPAYEReference;
            _companyTaxDistrict = company.CompanyTaxDistrict;
            _Signatory = company.Signatory;

            _StagingDate = company.StagingDate;
            _AutoEnrolmentDate = employee.AutoEnrolmentDate;
            _DeferralDate = employee.DeferralDate;
            _OptInDate = employee.OptInDate;

            // Thresholds are stored as the text ToString() gives at population time, so later
            // changes on the company record do not reach this letter.
            _lowerEarningsThresholdAnnual = company.LowerEarningsThresholdAnnual.ToString();
            _upperEarningsThresholdAnnual = company.UpperEarningsThresholdAnnual.ToString();
            _automaticEarningsThresholdAnnual = company.AutomaticEnrolmentTriggerAnnual.ToString();
            _employeeEmailAddress = employee.EmployeeContactDetails.EmailAddress;
            _employeeTitle = employee.EmployeeContactDetails.Title;
            _employeeSurname = employee.EmployeeContactDetails.Surname;
            _employeeForename1 = employee.EmployeeContactDetails.Forename1;
            _employeeForename2 = employee.EmployeeContactDetails.Forename2;
            _employeeAddressLine1 = employee.EmployeeContactDetails.AddressLine1;
            _employeeAddressLine2 = employee.EmployeeContactDetails.AddressLine2;
            _employeeAddressLine3 = employee.EmployeeContactDetails.AddressLine3;
            _employeeAddressLine4 = employee.EmployeeContactDetails.AddressLine4;
            this.Country  = employee.EmployeeContactDetails.Country;
            _employeePostCode = employee.EmployeeContactDetails.PostCode;
            // EmployeeId and EmployeeCode are not written to XML; they let validation errors and
            // send results be mapped back to the employee record.
            this.EmployeeId = employee.EmployeeNo;
            this.EmployeeCode = employee.EmployeeCode;
        }
        /// <summary>
        /// Any failure is kept in Message and an empty string is returned, so callers must treat an
        /// empty result as a failed serialization.
        /// </summary>
        internal virtual string SerializeLetter(Company company, Employee employee)
        {
            string strRetXML = string.Empty;
            try
            {
                XmlDocument xmlOutDoc = new XmlDocument();
                // Create an XML serializer for the Letter type.
                XmlSerializer ser = new XmlSerializer(typeof(Letter));
                // Use a MemoryStream as a temporary buffer.
                using (MemoryStream ms = new MemoryStream())
                {
                    //Serialize the data to a memory stream.
                    ser.Serialize(ms, this);

                    // Rewind the memory stream.
                    ms.Position = 0;

                    // Load reads from the stream's current position, so without the rewind above
                    // it would see no data.
                    xmlOutDoc.Load(ms);
                    strRetXML = xmlOutDoc.InnerXml;
                    // Free resources (MemoryStream required by Using).
                    ms.Close();

                }

            }
            catch (Exception ex)
            {
                Message = ex.Message;
            }
            return strRetXML;
        }

        internal virtual bool IsLetterDatasetComplete
        {
            get
            {
                // Null, empty and whitespace-only values count as missing; the default constructor
                // leaves the fields null.
                if (string.IsNullOrWhiteSpace(this.EmployeeSurname) || string.IsNullOrWhiteSpace(this.EmployeeForename1) || string.IsNullOrWhiteSpace(this.EmployeeAddressLine1) || string.IsNullOrWhiteSpace(this.LetterType))
                    return false;
                return true;
            }

        }

        /// <summary>
        /// Filled only by PopulateInternalElements or a caller, never from XML, and stays 0 until
        /// then.
        /// </summary>
        private int _employeeId;
        /// <summary>
        /// Not from XML
        /// Used to map the XML to an employee object
        /// </summary>
        [XmlIgnore]
        public int EmployeeId
        {
            get { return _employeeId; }
            set { _employeeId = value; }
        }


        /// <summary>
        /// Filled only by PopulateInternalElements or a caller, never from XML, and stays null
        /// until then.
        /// </summary>
        private string _employeeCode;
        /// <summary>
        /// Not from XML
        /// Used to map the XML to an employee object
        /// </summary>
        [XmlIgnore]
        public string EmployeeCode
        {
            get { return _employeeCode; }
            set { _employeeCode = value; }
        }

        /// <summary>
        /// Validate the element
        /// </summary>
        internal virtual List<ValidationError> Validate()
        {
            // Never returns null. An empty list means the three required employee fields are
            // present, and each missing field adds its own error. Unlike IsLetterDatasetComplete,
            // LetterType is not checked here. The display name is
            // surname, a space, then forename 1, so an empty surname with forename "Ann" gives "
            // Ann".
            List<ValidationError> vErrors = new List<ValidationError>();
            if (string.IsNullOrWhiteSpace(this.EmployeeSurname))
                vErrors.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Employee Surname missing", Utilities.Enums.ValidationLevel.Letter));
            if (string.IsNullOrWhiteSpace(this.EmployeeForename1))
                vErrors.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Employee Forename 1 missing", Utilities.Enums.ValidationLevel.Letter));
            if (string.IsNullOrWhiteSpace(this.EmployeeAddressLine1))
                vErrors.Add(new ValidationError(this.EmployeeCode, this.EmployeeId, this.EmployeeSurname + " " + this.EmployeeForename1, this.eLetterType, "Employee Address Line 1 missing", Utilities.Enums.ValidationLevel.Letter));
         
            return vErrors;
        }

             
        
    }
}

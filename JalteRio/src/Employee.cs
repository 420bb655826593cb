using System;
using System.Collections;
using System.Runtime.InteropServices;
using JalteRio.Utilities;
using static JalteRio.Utilities.Enums;
using JalteRio.Validation;
using System.Collections.Generic;
using JalteRio.Letters;

namespace JalteRio
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class Employee : IDisposable
    {
        private int _employeeNo;
        
        private ContactAddress _employeeContactDetails;
        private ArrayList _letters;
        private PensionProvider _pensionProvider;
        private string _payFrequency;
        private string _taxReliefIndicator;
        private PensionArrangementType _pensionArrangement;

        private DateTime _AutoEnrolmentDate;
        private DateTime _DeferralDate;
        private DateTime _OptInDate;

        private DateTime _startTransmissionTime;
        private DateTime _endTransmissionTime;
        private int _span;
        private Boolean _sentSuccessfully= false;
        private string _message = string.Empty;

        
        [ComVisible(true)]
        internal DateTime StartTransmissionTime
        {
            set { _startTransmissionTime = value; }
        }

        internal DateTime EndTransmissionTime
        {
            set { _endTransmissionTime = value; }
        }

        public Int32 TransmissionDuration
        {
            get
            {
                // Gives the time from the start to the end of transmission in whole milliseconds,
                // with the fraction cut off. For example, a start of 10:00:00.000 and an end of
                // 10:00:02.500 give 2500. If neither time was set, both are MinValue and the
                // result is 0.
                TimeSpan span = _endTransmissionTime.Subtract(_startTransmissionTime);

                _span = (int)span.TotalMilliseconds;

                return _span;
            }
        }
        
        /// <summary>
        /// Was this row sent successfully?
        /// </summary>
        public Boolean SentSuccessfully
        {
            get { return _sentSuccessfully; }
            set { _sentSuccessfully = value; }
        }

        
        /// <summary>
        /// Provides return code from provder
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        /// <summary>
        /// Employee Id which is used in the letter methods as the unique reference.  Required.
        /// </summary>
        [ComVisible(true)]
        public int EmployeeNo
        {
            get { return _employeeNo; }
            set { _employeeNo = value; }
        }

        /// <summary>
        /// Employee code which is shown in most templates (opt outs etc).  Required.
        /// </summary>
        public String EmployeeCode { get; set; }

        /// <summary>
        /// The main population of the details of the employee, including personal details like National insurance, dob, and work details including pay type and frequency, as well as address details.
        /// </summary>
        public ContactAddress EmployeeContactDetails
        {
            get { return _employeeContactDetails; }
            set { _employeeContactDetails = value; }
        }

        /// <summary>
        /// Provides an array, or list in this case, of letters that will be generated in specific cases by this employee, as some letters are required by all employees, and many are not.
        /// </summary>
        public ArrayList EmployeeLetters
        {
            // The read-only wrapper stops callers from adding or removing letters directly, so
            // AddLetter is the only way in. It still reflects later additions to the list.
            get { return ArrayList.ReadOnly(_letters); }

        }

        public string TaxReliefIndicator
        {
            get { return _taxReliefIndicator; }
            set { _taxReliefIndicator = value; }
        }

        public string PayFrequency
        {
            get { return _payFrequency; }
            set { _payFrequency = value; }
        }
        /// <summary>
        /// auto enrolment date formally provided by the message, now in the EmployeeScheme element of the main class, is now part of the employee class and the employee xml contents. Required
        /// </summary>
        public DateTime AutoEnrolmentDate
        {
            get { return _AutoEnrolmentDate; }
            set { _AutoEnrolmentDate = value; }
        }

        /// <summary>
        /// This is required where there was a deferral date provided with the employee xml.  If there was no deferral date, then just return the AutomenrolmentDate
        /// </summary>
        public DateTime DeferralDate
        {
            get
            {
                // The ToString check can never be true for a DateTime, so in practice both
                // DateTime.MinValue and the fixed 1899 date count as "no deferral date", and
                // AutoEnrolmentDate is returned instead.
                if (string.IsNullOrWhiteSpace(_DeferralDate.ToString())
                || _DeferralDate == DateTime.MinValue
                || _DeferralDate == new DateTime(1899, 12, 30))
                    return AutoEnrolmentDate;
                else
                    return _DeferralDate;
            }
            set { _DeferralDate = value; }
        }

        /// <summary>
        /// Optional - provide if employee has opted in.
        /// </summary>
        public DateTime OptInDate
        {
            get { return _OptInDate; }
            set { _OptInDate = value; }
        }

        internal bool IsEmployeeDatasetComplete
        {
            get
            {
                return true;
            }
        }

        public double EmployeeContribution { get; set; }

        public double EmployerContribution { get; set; }

        public Boolean EmployeeContributionIndicator { get; set; }

        public Boolean EmployerContributionIndicator { get; set; }
        public PensionArrangementType PensionArrangement
        {
            get { return _pensionArrangement; }
            set { _pensionArrangement = value; }
        }

       
        public PensionProvider EmployeePensionProvider
        {
            get { return _pensionProvider; }
            set { _pensionProvider = value; }
        }

        public Employee()
        {
            _employeeContactDetails = new ContactAddress();
            _pensionProvider = new PensionProvider();

            _letters = new ArrayList();

            _employeeNo = 0;
            
            // Strings start empty rather than null.
            _payFrequency= string.Empty;
            _taxReliefIndicator = string.Empty;

            EmployeeContribution = 0;
            EmployerContribution = 0;
            EmployeeContributionIndicator = false;
            EmployerContributionIndicator = false;

            // MinValue marks an unset date. The DeferralDate getter relies on this.
            _AutoEnrolmentDate = DateTime.MinValue;
            _DeferralDate = DateTime.MinValue;
            _OptInDate = DateTime.MinValue;
            EmployeeCode = string.Empty;

        }

        internal Employee Clone()
        {
            Employee employee = new Employee();
            
            employee.EmployeeCode = this.EmployeeCode;
            // The clone shares the same ContactAddress object, so changes made through either
            // employee show in both.
            employee.EmployeeContactDetails = this.EmployeeContactDetails;
            employee.EmployeeContribution = this.EmployeeContribution;
            employee.EmployeeContributionIndicator = this.EmployeeContributionIndicator;            
            employee.EmployeeNo = this.EmployeeNo;            
            employee.EmployerContribution = this.EmployerContribution;
            employee.EmployerContributionIndicator = this.EmployerContributionIndicator;
            employee.PayFrequency = this.PayFrequency;            
            employee.TaxReliefIndicator= this.TaxReliefIndicator;
            // The pension provider reference is shared as well, not copied.
            employee.CreatePensionProvider(this.EmployeePensionProvider);
            // Dates are copied through the fields, not the properties, so that an unset deferral
            // date stays unset in the clone instead of being filled with the AutoEnrolmentDate
            // fallback.
            employee._AutoEnrolmentDate = _AutoEnrolmentDate;
            employee._DeferralDate = _DeferralDate;
            employee._OptInDate = _OptInDate;
            employee.PensionArrangement = this.PensionArrangement;

            // Letters are rebuilt through the factory, so the clone gets new Letter objects. A
            // letter the factory rejects is left out of the clone without notice.
            foreach (Letter l in this.EmployeeLetters)
                employee.AddLetter(l.LetterId, l.eLetterType, l.CreationDate, l.EmployeeWorkerStatus);

            return employee;
        }

        /// <summary>
        /// Used to add any individual letter requested for this employee, based on the letter type enum.
        /// </summary>
        /// <param name="letterType"></param>
        /// <param name="employeeWorkerStatus"></param>
        /// <param name="creationDate"></param>
        /// <param name="letterId"></param>
        /// <returns></returns>
        [ComVisible(true)]
        public Boolean AddLetter(int letterId, LetterTypes letterType, DateTime creationDate, WorkerStatus employeeWorkerStatus)
        {
            try
            {
                LetterFactory oLetterFactory = new LetterFactory();

                // Any exception from the factory is caught below. In that case no letter is added
                // and the method returns false.
                Letter newLetter = oLetterFactory.CreateLetter(letterId, letterType, creationDate, employeeWorkerStatus);

                _letters.Add(newLetter);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }

           
        }


        public static string GetPensionArrangementTypeAsString(PensionArrangementType pensionArrangement)
        {
            string s = string.Empty;

            switch (pensionArrangement)
            {
                case PensionArrangementType.NetPay:
                    s = "NetPay";
                    break;
                case PensionArrangementType.ReliefAtSource:
                    s = "ReliefAtSource";
                    break;
                case PensionArrangementType.SalarySacrifice:
                    s = "SalarySacrifice";
                    break;
                // Any value not listed, including undefined enum values, maps to an empty string.
                default:
                    s = string.Empty;
                    break;
            }

            return s;
        }

        /// <summary>
        /// Add the pension provider details in the pension provider class
        /// with the new xml - the pension provider was only a single element
        /// in the old xml.
        /// </summary>
        /// <param name="pensionProvider"></param>
        public void CreatePensionProvider(PensionProvider pensionProvider)
        {
            // Stores the given reference as it is, without a copy. Null is accepted.
            _pensionProvider = pensionProvider;                        
        }

        internal void PopulateLetterDetails(Company company)
        {
            //this will loop through all of the letters and add a reference to this class in the letter, for linking
            //letter internals to the employee details.

            foreach (Letter l in this.EmployeeLetters)
                l.PopulateInternalElements(company, this);
        }

        public List<ValidationError> Validate()
        {
            List<ValidationError> validationErrors = new List<ValidationError>();

            validationErrors.AddRange(ValidateRequiredFields());

            return validationErrors;
        }

        private List<ValidationError> ValidateRequiredFields()
        {

            List<ValidationError> validationErrors = new List<ValidationError>();

            // EmployeeContactDetails must not be null here. Each missing field adds its own error,
            // and the name is built even when a part of it is blank, so a missing surname gives "
            // John".
            if (String.IsNullOrWhiteSpace(this.EmployeeContactDetails.Surname))
            {
                validationErrors.Add(new ValidationError(this.EmployeeCode, this.EmployeeNo, this.EmployeeContactDetails.Surname + " " + this.EmployeeContactDetails.Forename1,
                    LetterTypes.Default, "Employee Surname Missing", ValidationLevel.Employee));
            }

            if (String.IsNullOrWhiteSpace(this.EmployeeContactDetails.Forename1))
            {
                validationErrors.Add(new ValidationError(this.EmployeeCode, this.EmployeeNo, this.EmployeeContactDetails.Surname + " " + this.EmployeeContactDetails.Forename1,
                    LetterTypes.Default, "Employee Forename Missing", ValidationLevel.Employee));

            }

            if (String.IsNullOrWhiteSpace(this.EmployeeContactDetails.AddressLine1))
            {
                validationErrors.Add(new ValidationError(this.EmployeeCode, this.EmployeeNo, this.EmployeeContactDetails.Surname + " " + this.EmployeeContactDetails.Forename1,
                    LetterTypes.Default, "Employee Address Line 1 Missing", ValidationLevel.Employee));

            }




            return validationErrors;
        }


        #region IDisposable Members

        /// <summary>
        /// After this call the letters and contact details are gone, so EmployeeLetters, Clone and
        /// Validate can no longer be used on this instance.
        /// </summary>
        public void Dispose()
        {
            if (_letters != null)
                _letters.Clear();
            _letters = null;
            _employeeContactDetails = null;
            
        }

        #endregion


    }

}

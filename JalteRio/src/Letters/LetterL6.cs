/*
 * Holds the data for an L6 letter as strings and turns it into XML. A caller builds it with an ID.
 * PopulateInternalElements then lets the base class fill its part before copying in the pay
 * frequency, the company pension contact's name, address and contact details, the employee's
 * pension arrangement, and the company's per-period automatic enrolment triggers and lower
 * earnings thresholds. Validate and IsLetterDatasetComplete both add a pay frequency and deferral
 * date check on top of the base class's own checks. SerializeLetter writes the object with
 * XmlSerializer under a Data root and returns the markup as one string, or an empty string on
 * failure.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using static JalteRio.Utilities.Enums;
using JalteRio.Validation;

namespace JalteRio.Letters
{
    /// <summary>
    /// XmlRoot makes the serialized root element Data rather than the class name, so any consumer
    /// of SerializeLetter's output sees that element.
    /// </summary>
    [Serializable]
    [XmlRoot("Data")]
    public class LetterL6 : Letter
    {
        #region Variables

        /// <summary>
        /// Each field holds text exactly as it is written to XML; figures from the company arrive
        /// already converted to text by PopulateInternalElements.
        /// </summary>
        private string _payFrequency;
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
        /// The trigger and threshold fields come in one per pay period; the 2Weekly fields are
        /// exposed through the Fortnightly properties and elements.
        /// </summary>
        private string _automaticEnrolmentTriggerWeekly;
        private string _automaticEnrolmentTrigger2Weekly;
        private string _automaticEnrolmentTrigger4Weekly;
        private string _automaticEnrolmentTriggerMonthly;
        private string _automaticEnrolmentTriggerAnnual;
        private string _lowerEarningsThresholdWeekly;
        private string _lowerEarningsThreshold2Weekly;
        private string _lowerEarningsThreshold4Weekly;
        private string _lowerEarningsThresholdMonthly;
        private string _lowerEarningsThresholdAnnual;

        #endregion

        /// <summary>
        /// This is true when both pay frequency and deferral date are non-blank and the base
        /// class reports the dataset as complete.
        /// </summary>
        internal override bool IsLetterDatasetComplete
        {
            // For example, a PayFrequency of "Weekly" with a set deferral date gives true only if
            // the base also reports true, while a PayFrequency of only spaces gives false whatever
            // the base says.
            get
            {
                bool bResult = false;

                // DeferralDate returns string.Empty for an unset date, so a blank value here
                // counts as "no deferral date".
                if (string.IsNullOrWhiteSpace(PayFrequency)
                    || string.IsNullOrWhiteSpace(DeferralDate))
                {
                    bResult = false;
                }
                else
                {
                    bResult = true;
                }

                // The base result is AND-ed with the local result.
                return bResult && base.IsLetterDatasetComplete;
            }
        }

        #region Public Properties

        /// <summary>
        /// The date itself lives in _DeferralDate, which this class reads but never assigns.
        /// </summary>
        [XmlElement(ElementName = "DeferralDate")]
        public string DeferralDate
        {
            get
            {
                // Both DateTime.MinValue and the OLE Automation zero date (30/12/1899) count as
                // "not set", and both produce an empty element.
                if ((_DeferralDate == DateTime.MinValue) || (_DeferralDate == new DateTime(1899, 12, 30)))
                {
                    return string.Empty;
                }
                else
                {
                    // ToShortDateString follows the current thread culture, so the same date can
                    // be written day-first or month-first depending on where the program runs.
                    return _DeferralDate.ToShortDateString();
                }
            }
            // The setter throws the value away. XmlSerializer only writes public properties that
            // have both a getter and a setter, so this empty setter is what puts DeferralDate into
            // the XML, while reading XML back never changes _DeferralDate.
            set
            {
                // Deliberately left
            }
        }

        [XmlElement(ElementName = "PayFrequency")]
        public string PayFrequency
        {
            get
            {
                return _payFrequency;
            }
            set
            {
                _payFrequency = value;
            }
        }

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
        /// The element name spells Postcode with a lower-case c while the property says PostCode;
        /// the element name is what appears in the output.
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
        /// Reads and writes the 2Weekly field, while the XML element is named Fortnightly.
        /// </summary>
        [XmlElement(ElementName = "AutomaticEnrolmentTriggerFortnightly")]
        public string AutomaticEnrolmentTriggerFortnightly
        {
            get
            {
                return _automaticEnrolmentTrigger2Weekly;
            }
            set
            {
                _automaticEnrolmentTrigger2Weekly = value;
            }
        }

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


        [XmlElement(ElementName = "LowerEarningsThresholdWeekly")]
        public string LowerEarningsThresholdWeekly
        {
            get
            {
                return _lowerEarningsThresholdWeekly;
            }
            set
            {
                _lowerEarningsThresholdWeekly = value;
            }
        }

        /// <summary>
        /// Same pairing as the trigger: the 2Weekly threshold field appears as the Fortnightly
        /// element.
        /// </summary>
        [XmlElement(ElementName = "LowerEarningsThresholdFortnightly")]
        public string LowerEarningsThresholdFortnightly
        {
            get
            {
                return _lowerEarningsThreshold2Weekly;
            }
            set
            {
                _lowerEarningsThreshold2Weekly = value;
            }
        }

        [XmlElement(ElementName = "LowerEarningsThreshold4Weekly")]
        public string LowerEarningsThreshold4Weekly
        {
            get
            {
                return _lowerEarningsThreshold4Weekly;
            }
            set
            {
                _lowerEarningsThreshold4Weekly = value;
            }
        }



        [XmlElement(ElementName = "LowerEarningsThresholdMonthly")]
        public string LowerEarningsThresholdMonthly
        {
            get
            {
                return _lowerEarningsThresholdMonthly;
            }
            set
            {
                _lowerEarningsThresholdMonthly = value;
            }
        }



        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. This one leaves every string
        /// field null and sets no letter type, so XmlSerializer leaves out elements for properties
        /// that are still null instead of writing them empty.
        /// </summary>
        public LetterL6() { }

        /// <summary>
        /// Marks the instance as an L6 through both the enum field and its string form, then sets
        /// every string field to empty so each property is written as an empty element instead of
        /// being left out.
        /// </summary>
        public LetterL6(int ID)
            : base(ID)
        {
            _eLetterType = LetterTypes.L6;
            _letterType = LetterTypes.L6.ToString();

            _payFrequency = string.Empty;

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
            _automaticEnrolmentTrigger2Weekly = string.Empty;
            _automaticEnrolmentTrigger4Weekly = string.Empty;
            _automaticEnrolmentTriggerMonthly = string.Empty;
            _automaticEnrolmentTriggerAnnual = string.Empty;

            _lowerEarningsThresholdWeekly = string.Empty;
            _lowerEarningsThreshold2Weekly = string.Empty;
            _lowerEarningsThreshold4Weekly = string.Empty;
            _lowerEarningsThresholdMonthly = string.Empty;
            _lowerEarningsThresholdAnnual = string.Empty;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Until this runs, the ID constructor's empty strings remain, and Validate reports Pay
        /// Frequency missing.
        /// </summary>
        internal override void PopulateInternalElements(Company company, Employee employee)
        {
            // The base class fills its own elements first, from the same company and employee.
            base.PopulateInternalElements(company, employee);

            PayFrequency = employee.PayFrequency;

            // Each of these lines dereferences company.CompanyPensionContact, so a null contact
            // throws NullReferenceException out of this method, since nothing here catches it.
            CompanyPensionContactName = company.CompanyPensionContact.NameAsSingleFieldForenameFirst;
            CompanyPensionContactAddressLine1 = company.CompanyPensionContact.AddressLine1;
            CompanyPensionContactAddressLine2 = company.CompanyPensionContact.AddressLine2;
            CompanyPensionContactAddressLine3 = company.CompanyPensionContact.AddressLine3;
            CompanyPensionContactAddressLine4 = company.CompanyPensionContact.AddressLine4;
            CompanyPensionContactPostCode = company.CompanyPensionContact.PostCode;
            CompanyPensionContactCountry = company.CompanyPensionContact.Country;

            CompanyPensionContactTelephone = company.CompanyPensionContact.TelephoneNumber;
            CompanyPensionContactEmailAddress = company.CompanyPensionContact.EmailAddress;

            // The employee's arrangement is turned into text by the static
            // Employee.GetPensionArrangementTypeAsString helper rather than by ToString.
            PensionArrangement = Employee.GetPensionArrangementTypeAsString(employee.PensionArrangement);

            // Each company figure is converted with its own parameterless ToString, so its text
            // format is whatever that type produces by default.
            AutomaticEnrolmentTriggerWeekly = company.AutomaticEnrolmentTriggerWeekly.ToString();
            AutomaticEnrolmentTriggerFortnightly = company.AutomaticEnrolmentTrigger2Weekly.ToString();
            AutomaticEnrolmentTrigger4Weekly = company.AutomaticEnrolmentTrigger4Weekly.ToString();
            AutomaticEnrolmentTriggerMonthly = company.AutomaticEnrolmentTriggerMonthly.ToString();
            AutomaticEnrolmentTriggerAnnual = company.AutomaticEnrolmentTriggerAnnual.ToString();

            LowerEarningsThresholdWeekly = company.LowerEarningsThresholdWeekly.ToString();
            LowerEarningsThresholdFortnightly = company.LowerEarningsThreshold2Weekly.ToString();
            LowerEarningsThreshold4Weekly = company.LowerEarningsThreshold4Weekly.ToString();
            LowerEarningsThresholdMonthly = company.LowerEarningsThresholdMonthly.ToString();
            LowerEarningsThresholdAnnual = company.LowerEarningsThresholdAnnual.ToString();
        }

        /// <summary>
        /// Returns the letter as XML text with a Data root. On any exception it returns an empty
        /// string and leaves the error text in Message, so callers need to test for an empty
        /// result.
        /// </summary>
        internal override string SerializeLetter(Company company, Employee employee)
        {
            string sResult = string.Empty;

            try
            {
                XmlDocument xDoc = new XmlDocument();

                //Create an XML serializer object and serialize the object
                XmlSerializer serializer = new XmlSerializer(typeof(LetterL6));

                using (MemoryStream ms = new MemoryStream())
                {
                    // XmlSerializer writes the public read/write properties, DeferralDate among
                    // them, into the stream.
                    serializer.Serialize(ms, this);

                    // Rewinding is required: after Serialize the position sits at the end, so Load
                    // would find no content and throw, and the catch would turn that into an empty
                    // result.
                    ms.Position = 0;

                    // Create an XmlDocument from the stream
                    xDoc.Load(ms);
                    // InnerXml gives the whole document's markup as one string.
                    sResult = xDoc.InnerXml;

                    ms.Close();
                }
            }
            catch (Exception ex)
            {
                // The error is shown on the console and kept in Message; it is not rethrown.
                Console.WriteLine(ex.Message);
                Message = ex.Message;
            }

            return sResult;
        }

        /// <summary>
        /// Collects the base class's errors first and then appends this letter's own, so an empty
        /// list means every check passed.
        /// </summary>
        internal override List<ValidationError> Validate()
        {
            List<ValidationError> result = new List<ValidationError>();
            result.AddRange(base.Validate());

            if (String.IsNullOrWhiteSpace(PayFrequency))
            {
                // Each error names the employee by code, ID and "Surname Forename1", along with
                // the letter type, at Letter level.
                result.Add(new ValidationError(EmployeeCode, EmployeeId, (EmployeeSurname + " " + EmployeeForename1),
                    eLetterType,
                    "Pay Frequency missing", ValidationLevel.Letter));
            }

            // An unset deferral date, whether DateTime.MinValue or the OLE zero date, gives one
            // Deferral Date missing error; the getter already returns an empty string for both, so
            // the first test catches them.
            if ((String.IsNullOrWhiteSpace(DeferralDate)) || (_DeferralDate == DateTime.MinValue) || (_DeferralDate == new DateTime(1899, 12, 30)))
            {
                result.Add(new ValidationError(EmployeeCode, EmployeeId, (EmployeeSurname + " " + EmployeeForename1),
                    eLetterType,
                    "Deferral Date missing", ValidationLevel.Letter));
            }

            // A new list is built on each call, holding base errors first, then the pay frequency
            // error, then the deferral date error.
            return result;
        }




        #endregion
    }
}

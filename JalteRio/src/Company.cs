using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JalteRio.Utilities;
using JalteRio.Validation;

namespace JalteRio
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Company : IDisposable
    {
        public string CompanyName { get; set; }
        public string CompanyPAYEReference { get; set; }
        public string CompanyTaxDistrict { get; set; }
        public string Signatory { get; set; }
        public DateTime StagingDate { get; set; }
        public ContactAddress CompanyPensionContact { get; set; }

        public double AutomaticEnrolmentTriggerWeekly { get; set; }
        public double AutomaticEnrolmentTrigger2Weekly { get; set; }
        public double AutomaticEnrolmentTrigger4Weekly { get; set; }
        public double AutomaticEnrolmentTriggerMonthly { get; set; }
        public double AutomaticEnrolmentTriggerAnnual { get; set; }

        public double LowerEarningsThresholdWeekly { get; set; }
        public double LowerEarningsThreshold2Weekly { get; set; }
        public double LowerEarningsThreshold4Weekly { get; set; }
        public double LowerEarningsThresholdMonthly { get; set; }
        public double LowerEarningsThresholdAnnual { get; set; }

        public double UpperEarningsThresholdAnnual { get; set; }

        /// <summary>
        /// The company's employees keyed by EmployeeNo. AddEmployee fills it.
        /// </summary>
        public Dictionary<int, Employee> Employees { get; private set; }

        public Company()
        {
            // Strings start empty rather than null, and MinValue marks an unset date.
            CompanyName = string.Empty;
            CompanyPAYEReference = string.Empty;
            CompanyTaxDistrict = string.Empty;
            Signatory = string.Empty;
            StagingDate = DateTime.MinValue;
            CompanyPensionContact = new ContactAddress();
            Employees = new Dictionary<int, Employee>();
        }

        /// <summary>
        /// Stores a copy of the employee, with its letters, under its EmployeeNo; an employee with
        /// the same number is replaced.
        /// </summary>
        public void AddEmployee(Employee employee)
        {
            Employees[employee.EmployeeNo] = employee.Clone();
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

            // Every upload carries the company name.
            if (String.IsNullOrWhiteSpace(this.CompanyName))
            {
                validationErrors.Add(new ValidationError(string.Empty, 0, string.Empty,
                    Enums.LetterTypes.Default, "Company Name Missing", Enums.ValidationLevel.Company));
            }

            return validationErrors;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes every employee and empties the list, so a second call does nothing more.
        /// </summary>
        public void Dispose()
        {
            foreach (Employee employee in Employees.Values)
                employee.Dispose();
            Employees.Clear();
        }

        #endregion
    }
}

/*
 * Holds one failed validation check as plain settable data: the employee's code, number and name,
 * the letter type, a message and a level. Employee.ValidateRequiredFields creates one for each
 * missing surname, forename or first address line.
 */
using static JalteRio.Utilities.Enums;
using System;
using System.Runtime.InteropServices;
namespace JalteRio.Validation
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class ValidationError
    {
        public string EmpCode { get; set; }
        public int EmpId { get; set; }
        public string EmpName { get; set; }
        public LetterTypes LetterType { get; set; }
        public string Message { get; set; }
        public ValidationLevel Level { get; set; }

        public ValidationError() { }

        /// <summary>
        /// Stores each argument unchanged. Employee passes the name as surname, a space, then
        /// forename.
        /// </summary>
        public ValidationError(string empCode, int empId, string fullName, LetterTypes type, string message, ValidationLevel level)
        {
            EmpCode = empCode;
            EmpId = empId;
            EmpName = fullName;
            LetterType = type;
            Message = message;
            Level = level;
        }
    }
}

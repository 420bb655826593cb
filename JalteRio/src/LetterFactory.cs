/*
 * Builds a Letter for a given letter type: a switch maps each listed Enums.LetterTypes value to
 * its subclass, built with the id, and any other value falls back to a plain Letter. The factory
 * then sets the creation date and the employee's worker status on the result, so every returned
 * letter carries both.
 */
using JalteRio.Letters;
using JalteRio.Utilities;
using System;
using System.Runtime.InteropServices;

namespace JalteRio
{
    [ComVisible(false)]
    class LetterFactory
    {
        internal Letter CreateLetter(int letterId, Enums.LetterTypes letterType, DateTime creationDate, Enums.WorkerStatus employeeWorkerStatus)
        {
            Letter letter = null;
            switch (letterType)
            {
                case Enums.LetterTypes.L0:
                    letter = new LetterL0(letterId);
                    break;
                case Enums.LetterTypes.L1AEDateSet:
                    letter = new LetterL1AEDateSet(letterId);
                    break;
                case Enums.LetterTypes.L1OptInDateSet:
                    letter = new LetterL1OptInDateSet(letterId);
                    break;
                case Enums.LetterTypes.L1P:
                    letter = new LetterL1P(letterId);
                    break;
                case Enums.LetterTypes.L1T:
                    letter = new LetterL1T(letterId);
                    break;
                case Enums.LetterTypes.L2L3:
                    letter = new LetterL2L3(letterId);
                    break;
                case Enums.LetterTypes.L4:
                    letter = new LetterL4(letterId);
                    break;
                case Enums.LetterTypes.L6:
                    letter = new LetterL6(letterId);
                    break;
                // Unlisted types get a base Letter instead of an error, so letter is never null
                // after the switch.
                default:
                    letter = new Letter(letterId);
                    break;
            }
            // Date drops the time of day, so a 14:30 timestamp is stored as midnight of the same
            // day.
            letter.CreationDate = creationDate.Date;
            letter.EmployeeWorkerStatus = employeeWorkerStatus;

            return letter;
        }
    }
}

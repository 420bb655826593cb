/*
 * Groups the enumerations shared across the library. GetDescription turns any enum value into
 * display text from its Description attribute, falling back to the value's name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace JalteRio.Utilities
{
    public static class Enums
    {
        public enum CommsEvents
        {
            [Description("Processing")]
            Processing,
            [Description("Processed")]
            Processed,
            [Description("Connecting")]
            Connecting,
            [Description("No connection")]
            NoConnection,
            [Description("No data")]
            NoData,
            /// <summary>
            /// The description differs from the name: GetDescription(CommsEvents.OfflineLetters)
            /// gives "Letter sent".
            /// </summary>
            [Description("Letter sent")]
            OfflineLetters,
            [Description("Error")]
            Error
        }

        public enum LetterTypes
        {
            [Description("Default")]
            Default,
            [Description("L0")]
            L0,
            [Description("L1 auto enrolment date set")]
            L1AEDateSet,
            [Description("L1 opt in date set")]
            L1OptInDateSet,
            [Description("L1P")]
            L1P,
            [Description("L1T")]
            L1T,
            [Description("L2/L3")]
            L2L3,
            [Description("L4")]
            L4,
            [Description("L6")]
            L6
        }

        public enum WorkerStatus
        {
            [Description("None")]
            None,
            [Description("Entitled worker")]
            Entitled
        }

        /// <summary>
        /// This enumeration and the three below carry no Description, so GetDescription gives their
        /// names, for example "Company".
        /// </summary>
        public enum ValidationLevel
        {
            Company,
            Employee,
            Letter
        }

        public enum LogEntryType
        {
            Information,
            Error
        }

        public enum BindingSecurityMode
        {
            None,
            Transport
        }

        public enum PensionArrangementType
        {
            NetPay,
            ReliefAtSource,
            SalarySacrifice
        }

        /// <summary>
        /// The text of the value's [Description] attribute, or the value's name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // The field is looked up by the value's name. A value outside the enum, such as
            // (LetterTypes)99, prints as "99", finds no field and so returns "99" itself.
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));

            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}

using System;
using System.Runtime.InteropServices;
using JalteRio.Letters;
using JalteRio.Utilities;

namespace JalteRio.Logging
{
    /// <summary>
    /// One step of the processing log, written to OEProcessingLog.xml by XmlSerializer.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class LogEntry
    {
        public Enums.LogEntryType EntryType { get; set; }

        public string Message { get; set; }

        public Letter Letter { get; set; }

        public LogEntry() { }

        public LogEntry(string message)
        {
            EntryType = Enums.LogEntryType.Information;
            Message = message;
        }

        /// <summary>
        /// An Error entry holding the exception's message and stack trace.
        /// </summary>
        public LogEntry(Exception ex)
        {
            EntryType = Enums.LogEntryType.Error;
            Message = ex.Message + Environment.NewLine + ex.StackTrace;
        }
    }
}

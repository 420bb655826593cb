using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using System.Collections;
using JalteRio.Letters;
using JalteRio.Logging;
using JalteRio.Validation;

namespace JalteRio.Logging
{
    /// <summary>
    /// Hidden from COM so these logging helpers cannot be reached through the assembly's COM
    /// interface. Every overload writes a whole file to path, overwriting any existing file, and
    /// reports failures with a message box instead of throwing.
    /// </summary>
    [ComVisible(false)]
    class Log
    {
        #region Class Methods

        // Made once and kept: a serializer made with extra types is not cached by the framework.
        private static XmlSerializer _companySerializer;
        private static XmlSerializer _arrayListSerializer;

        /// <summary>
        /// Creates a log file containing the company object
        /// </summary>
        /// <param name="company"></param>
        /// <param name="path"></param>
        internal static void CreateLogEntry(Company company, string path)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();

                //Create an XML serializer object and serialize the object
                XmlSerializer serializer = _companySerializer ?? (_companySerializer = new XmlSerializer(typeof(Company),
                    new Type[] { typeof(Letter),
                    typeof(LetterL1AEDateSet),typeof(LetterL0),
                    typeof(LetterL1P),typeof(LetterL1T),
                    typeof(LetterL2L3), typeof(LetterL4),
                        typeof(LetterL6),
                    typeof(Employee), typeof(ContactAddress),
                    typeof(PensionProvider), typeof(Company)}));

                using (MemoryStream ms = new MemoryStream())
                {
                    serializer.Serialize(ms, company);

                    // The stream is rewound so that XmlDocument.Load reads from the start of the
                    // serialised output.
                    ms.Position = 0;

                    // Create an XmlDocument from the stream
                    xDoc.Load(ms);

                    // Save final file to disk
                    xDoc.Save(path);

                    ms.Close();
                }
            }
            catch (Exception ex)
            {
                // A failure to write the log is shown to the user and then swallowed, so callers
                // carry on without knowing the file was not written.
                MessageBox.Show("Unable to create XML log file " + ex.Message);
            }
        }

        /// <summary>
        /// Writes an arraylist as a logfile
        /// </summary>
        /// <param name="errorLog"></param>
        /// <param name="path"></param>
        internal static void CreateLogEntry(ArrayList errorLog, string path)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();

                //Create an XML serializer object and serialize the object
                XmlSerializer serializer = _arrayListSerializer ?? (_arrayListSerializer = new XmlSerializer(typeof(ArrayList),
                    new Type[] {
                        typeof(ArrayList),
                        typeof(LogEntry),
                        typeof(Letter),
                        typeof(LetterL1AEDateSet),
                        typeof(LetterL1OptInDateSet),
                        typeof(LetterL0),
                        typeof(LetterL1P),
                        typeof(LetterL1T),
                        typeof(LetterL2L3),
                        typeof(LetterL4),
                        typeof(LetterL6),
                        typeof(ValidationError) }));

                using (MemoryStream ms = new MemoryStream())
                {
                    serializer.Serialize(ms, errorLog);

                    // The stream must be rewound before Load, or the document reader finds no root
                    // element.
                    ms.Position = 0;

                    // Create an XmlDocument from the stream
                    xDoc.Load(ms);

                    // Save final file to disk
                    xDoc.Save(path);

                    ms.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to create XML log file " + ex.Message);
            }
        }

        /// <summary>
        /// Writes logfile when it has an exception
        /// </summary>
        /// <param name="e"></param>
        /// <param name="path"></param>
        internal static void CreateLogEntry(Exception e, string path)
        {
            try
            {
                // Create a serialized log entry based on an exception
                LogEntry log = new LogEntry(e);

                XmlDocument xDoc = new XmlDocument();

                //Create an XML serializer object and serialize the object
                XmlSerializer serializer = new XmlSerializer(typeof(LogEntry));

                using (MemoryStream ms = new MemoryStream())
                {
                    serializer.Serialize(ms, log);

                    // The stream is rewound so the whole serialised entry is read back.
                    ms.Position = 0;

                    // Create an XmlDocument from the stream
                    xDoc.Load(ms);

                    // Save final file to disk
                    xDoc.Save(path);

                    ms.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to create XML log file " + ex.Message);
            }
        }

        /// <summary>
        /// Writes arbitrary strings to the logfile
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="path"></param>
        internal static void CreateLogEntry(string entry, string path)
        {
            try
            {
                LogEntry log = new LogEntry(entry);

                XmlDocument xDoc = new XmlDocument();

                //Create an XML serializer object and serialize the object
                XmlSerializer serializer = new XmlSerializer(typeof(LogEntry));

                using (MemoryStream ms = new MemoryStream())
                {
                    serializer.Serialize(ms, log);

                    // The stream is rewound so that Load reads the serialised entry from its
                    // start.
                    ms.Position = 0;

                    // Create an XmlDocument from the stream
                    xDoc.Load(ms);

                    // Save final file to disk
                    xDoc.Save(path);

                    ms.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to create XML log file " + ex.Message);
            }
        }

        #endregion
    }
}

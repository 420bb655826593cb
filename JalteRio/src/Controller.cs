/*
 * Runs one publish: the company's employee letters are turned into XML and uploaded through a WCF
 * service client, and progress is reported to a COM or .NET host through three events. A caller
 * sets the company (directly or through InitialiseCompany), the log folder, the credentials and
 * the endpoint, then calls PublishPensionCommunications. That method fills in letter details,
 * validates the company and builds the service client from the endpoint and binding. It then hands
 * off to SendPensionData, which walks the employees and their letters in creation-date order. Log
 * entries, failed letters and validation errors are shared fields gathered during the run and
 * written to XML files in the log folder at its end.
 */
using System;
using System.ServiceModel;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalteRio.Utilities;
using JalteRio.SolreRexService;
using JalteRio.Logging;
using JalteRio.Letters;
using JalteRio.Validation;
using System.ServiceModel.Description;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;

namespace JalteRio
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComSourceInterfaces(typeof(IController))]
    public class Controller : IDisposable
    {
        //set up variables
        private UploadServiceClient _service;
        /// <summary>
        /// The company being published; it is null until Company is set or InitialiseCompany runs,
        /// and both publishing and Dispose dereference it.
        /// </summary>
        private Company _company;
        private string _logPath;
        /// <summary>
        /// _devMode only decides whether the process log keeps every entry or just errors; _qaMode
        /// adds message boxes and the optional test output file.
        /// </summary>
        private bool _qaMode, _devMode;
        /// <summary>
        /// Set through CancelProcessing and read by SendPensionData before each letter.
        /// </summary>
        private bool _cancelled = false;
        private string _UID = string.Empty;
        private string _PWD = string.Empty;
        private string _endPointAddress = string.Empty;
        /// <summary>
        /// Cleared at the start of each publish and written to ProcessLogFilePath at its end;
        /// internal, so visible to the rest of the assembly.
        /// </summary>
        internal List<LogEntry> _logEntries = new List<LogEntry>();
        /// <summary>
        /// Letters that failed serialization or upload in the current run; FailedLetters hands out
        /// a read-only view of this same list.
        /// </summary>
        private ArrayList _failedLetters = new ArrayList();
        /// <summary>
        /// Filled only for the QA test output file.
        /// </summary>
        private List<Letter> _letterXml = new List<Letter>();
        private Binding _webBinding = new Binding();

        /// <summary>
        /// Signature of the general status event: an event kind, a message, and a stack trace or
        /// the name of the raising method. Kept out of COM type export.
        /// </summary>
        [ComVisible(false)]
        public delegate void OEEvent(
            JalteRio.Utilities.Enums.CommsEvents commsEvent,
            string message,
            string stack);

        /// <summary>
        /// Receives a whole-number percentage of employees handled, computed by Percentage.
        /// </summary>
        public delegate void OEProgress(int percentage);

        /// <summary>
        /// Raised after each upload that returns a response, with the letter's result fields
        /// already set.
        /// </summary>
        public delegate void OETransmission(Letter letter);

        public Company Company
        {
            get
            {
                return _company;
            }
            set
            {
                _company = value;
            }
        }

        public string LogPath //called before processing the XML.  Sets the log file paths
        {
            set
            {
                if (!Directory.Exists(value))//check path exists, if not use the applcaition folder and inform the user
                {
                    if (_qaMode)
                    {
                        System.Windows.Forms.MessageBox.Show("Folder " + value + " does not exist!  Using the default application path " + Environment.CurrentDirectory + "\\");
                    }
                    // Also reached for a null value, since Directory.Exists returns false for
                    // null.
                    value = Environment.CurrentDirectory + "\\";
                }

                // Normalises to one trailing backslash, so a value of "Logs" becomes "Logs\"; the
                // three log-path properties below append a file name directly.
                if (value.EndsWith("\\"))
                {
                    _logPath = value;
                }
                else
                {
                    _logPath = value + "\\";
                }
            }
        }

        public bool QAMode
        {
            get
            {
                return _qaMode;
            }
            set
            {
                _qaMode = value;
            }
        }

        public bool DevMode
        {
            set
            {
                _devMode = value;
            }
        }

        public string SubmissionErrorsFilePath // xml error log path
        {
            get
            {
                // Also used by InitialiseCompany to record its exception.
                return _logPath + "OESubmissionErrors.xml";
            }
        }

        public string ProcessLogFilePath //xml processing log path
        {
            get
            {
                return _logPath + "OEProcessingLog.xml";
            }
        }

        public string QALogPath //xml qa log path
        {
            get
            {
                return _logPath + "OEQALog.xml";
            }
        }

        /// <summary>
        /// The assigned value sets or clears the cancel flag. The flag is also cleared when a new
        /// publish passes the send checks, and it is only checked between letters.
        /// </summary>
        public bool CancelProcessing
        {
            set
            {
                _cancelled = value;
            }
        }

        private string FileTimestamp //used to create a unique file name for each output file
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(DateTime.Now.Day);
                sb.Append(DateTime.Now.Month);
                sb.Append(DateTime.Now.Year);
                sb.Append("-");
                sb.Append(DateTime.Now.Hour);
                sb.Append(DateTime.Now.Minute);
                sb.Append(DateTime.Now.Second);
                return sb.ToString();
            }
        }

        public string UID
        {
            set
            {
                _UID = value;
            }
        }

        public string PWD
        {
            set
            {
                _PWD = value;
            }
        }

        public string EndpointAddress
        {
            set
            {
                // The test is case-sensitive, so only a lowercase "https" prefix selects transport
                // security; any other address gets none. The mode is written into the current
                // WebBinding, so assigning WebBinding afterwards replaces that choice.
                if (value.StartsWith("https"))
                {
                    WebBinding.WebSecurityMode = Utilities.Enums.BindingSecurityMode.Transport;
                }
                else
                {
                    WebBinding.WebSecurityMode = Utilities.Enums.BindingSecurityMode.None;
                }
                _endPointAddress = value;
            }
        }

        public ArrayList FailedLetters
        {
            get
            {
                // A read-only wrapper over the live list, not a copy: it reflects additions during
                // a run and is emptied when the next publish starts.
                return ArrayList.ReadOnly(_failedLetters);
            }
        }

        public List<ValidationError> ValidationErrors { get; set; }

        /// <summary>
        /// Exposes the validation errors to COM callers as a read-only ArrayList. Before the first
        /// publish it is empty; IsValid() creates the list anew on each publish.
        /// </summary>
        public ArrayList ValidationErrorList
        {
            get
            {
                // Copies the current list into a new ArrayList, so the returned view is a snapshot
                // that later appends won't change.
                ArrayList sValues = new ArrayList(this.ValidationErrors.ToArray());
                return ArrayList.ReadOnly(sValues);
            }
        }

        public Binding WebBinding
        {
            get
            {
                return _webBinding;
            }
            set
            {
                _webBinding = value;
            }
        }

        /// <summary>
        /// Leaves the company unset, so Company or InitialiseCompany must be called before
        /// publishing or disposing. The log path starts at the current directory.
        /// </summary>
        public Controller()
        {

            _logPath = Environment.CurrentDirectory + "\\";
            _qaMode = false;
            _devMode = false;
            _cancelled = false;
            _UID = string.Empty;
            _PWD = string.Empty;
            _endPointAddress = string.Empty;
            _logEntries = new List<JalteRio.Logging.LogEntry>();
            _failedLetters = new ArrayList();
            _letterXml = new List<Letter>();
            _webBinding = new Binding();
            ValidationErrors = new List<ValidationError>();
        }

        /// <summary>
        /// Runs on every employee before validation, so letters carry calculated data when they are
        /// checked and serialized.
        /// </summary>
        private void PopulateLetters()
        {
            //generate specific letter details (calculated data)
            foreach (JalteRio.Employee employee in _company.Employees.Values)
            {
                employee.PopulateLetterDetails(_company);
            }
        }

        /// <summary>
        /// Main entry point. Order matters: letter details are calculated before anything else, and
        /// IsValid() must run before SendPensionData() because it creates the ValidationErrors list
        /// that the later steps append to and count. If an exception occurs before IsValid() runs,
        /// the list of the constructor or of the previous publish is counted.
        /// </summary>
        public void PublishPensionCommunications()//main publish method
        {
            try
            {
                PopulateLetters();
                // Per-run state is reset here, so results from a previous publish are discarded
                // once this one starts.
                _letterXml.Clear();
                _logEntries.Clear();
                _failedLetters.Clear();
                if (IsValid())//validate the data in the xml
                {
                    _logEntries.Add(new LogEntry("Process started " + DateTime.Now.ToString()));
                    _logEntries.Add(new LogEntry("UID = " + _UID));
                    _logEntries.Add(new LogEntry("Endpoint = " + _endPointAddress));
                    // Also creates the service client used by SendPensionData; a false result
                    // means no upload is attempted.
                    if (IsCapableOfSendingData())
                    {
                        // Because this happens after the endpoint checks, a cancel requested
                        // before publishing has no effect on this run.
                        _cancelled = false;
                        if (Internet.Connected())
                        {
                            OEEvnt(Utilities.Enums.CommsEvents.Processing, "Processing data.", "Controller.PublishPensionCommunications");
                            // Inside this branch company validation has passed; employee and
                            // letter errors are only added later by SendPensionData.
                            if (_qaMode && ValidationErrors.Count == 0)
                            {
                                if (System.Windows.Forms.MessageBox.Show("Do you want to create a test output file?", "Pension Communications - TEST", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                {
                                    //dump the files to an xml output document for qa purposes
                                    foreach (JalteRio.Employee employee in _company.Employees.Values)
                                    {
                                        // Letters are grouped per employee in dictionary order and
                                        // sorted by creation date within each employee, the same
                                        // order SendPensionData uses.
                                        foreach (Letter letter in employee.EmployeeLetters.Cast<Letter>().OrderBy(letter => letter.CreationDate))
                                        {
                                            _letterXml.Add(letter);
                                        }
                                    }
                                    // The QA file is written before any upload, and
                                    // SendPensionData runs whether or not the user chose to create
                                    // it.
                                    Log.CreateLogEntry(new ArrayList(_letterXml), QALogPath);
                                    if (System.Windows.Forms.MessageBox.Show("File has been saved as " + QALogPath + ".  Do you want to open the output file?", "Pension Communications - TEST", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                    {
                                        // Opens the file with its associated program through the
                                        // shell; a document path needs UseShellExecute set to
                                        // true.
                                        Process.Start(new ProcessStartInfo(QALogPath) { WindowStyle = ProcessWindowStyle.Maximized, UseShellExecute = true });
                                    }
                                }
                            }
                            SendPensionData();

                        }
                        else
                        {
                            // The user is told through a message box and the host through a
                            // NoConnection event; nothing is sent.
                            System.Windows.Forms.MessageBox.Show("Cannot connect to the internet. Check that you can logon to your normal internet homepage.", "Pension Communications", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            OEEvnt(Utilities.Enums.CommsEvents.NoConnection, "Cannot connect to the internet. Check that you can logon to your normal internet homepage.", "Controller.PublishPensionCommunications");
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Unable to transmit data, ensure that you have valid end points and user credentials and that there is data to transmit.");
                        OEEvnt(Utilities.Enums.CommsEvents.NoData, "Unable to transmit data, ensure that you have valid end points and user credentials and that there is data to transmit.", "Controller.PublishPensionCommunications");
                    }
                }
                else// if the validation failed create the xml error document for the instruction software to pick up
                {
                    // Company validation failed, so nothing is sent; the errors are copied into an
                    // ArrayList for the log writer.
                    ArrayList valErrors = new ArrayList();
                    ValidationErrors.ForEach(vError => valErrors.Add(vError));
                    JalteRio.Logging.Log.CreateLogEntry(valErrors, SubmissionErrorsFilePath);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends the run here, but the log files below
                // are still written and the company is still disposed.
                _logEntries.Add(new LogEntry(ex));
                OEEvnt(Utilities.Enums.CommsEvents.Error, ex.Message, ex.StackTrace);
            }
            if (!_devMode)
            {
                // Outside dev mode only Error entries reach the process log, so the informational
                // trail is kept only when DevMode is set.
                Log.CreateLogEntry(new ArrayList(_logEntries.FindAll(x => x.EntryType == JalteRio.Utilities.Enums.LogEntryType.Error)), ProcessLogFilePath);
            }
            else
            {
                Log.CreateLogEntry(new ArrayList(_logEntries), ProcessLogFilePath);
            }
            // By now ValidationErrors also holds employee and letter errors gathered during
            // sending. The failed-letter file is written unless the company failed validation,
            // whose errors were written to the same file above.
            if (!ValidationErrors.Exists(vError => vError.Level == Utilities.Enums.ValidationLevel.Company))
            {
                // When no letter failed, an empty list is passed; this is the same file name used
                // for company validation errors.
                JalteRio.Logging.Log.CreateLogEntry(_failedLetters, SubmissionErrorsFilePath);
            }

            // The service client of this run is released; the next publish creates a new one.
            if (_service != null)
            {
                // Abort closes the client at once rather than through a graceful close.
                _service.Abort();
            }
            // The company is disposed at the end of every publish, so a caller publishing again
            // should supply a company first.
            _company.Dispose();
            GC.Collect();
        }

        private bool IsCapableOfSendingData()
        {
            return CanBindEndPointAddress();
        }

        /// <summary>
        /// Returns true only when the endpoint string is non-empty, the binding produces a
        /// BasicHttpBinding and creating the client does not throw; each failure path raises
        /// NoConnection instead of throwing.
        /// </summary>
        private bool CanBindEndPointAddress()
        {
            try
            {
                if (_endPointAddress.Length > 0)
                {
                    BasicHttpBinding basicBinding;
                    // The handler is removed before it is added, so repeated publishes on one
                    // controller raise each binding error event once.
                    WebBinding.OEBindingEvent -= new JalteRio.Binding.BindingEvent(WebBinding_OEBindingEvent);
                    WebBinding.OEBindingEvent += new JalteRio.Binding.BindingEvent(WebBinding_OEBindingEvent);

                    // A null result is treated as an unusable binding; errors the binding reports
                    // through OEBindingEvent arrive through WebBinding_OEBindingEvent.
                    basicBinding = WebBinding.GetBinding();

                    if (basicBinding != null)
                    {
                        // This is the WCF endpoint type; a malformed address throws here and lands
                        // in the catch below.
                        EndpointAddress endpoint = new EndpointAddress(_endPointAddress);
                        // Replaces any client from an earlier run; each publish aborts its client
                        // at the end.
                        _service = new UploadServiceClient(basicBinding, endpoint);
                        OEEvnt(Utilities.Enums.CommsEvents.Connecting, "Connection to end point established, connecting to the web service", "Controller.CanBindEndPointAddress");
                        return true;
                    }
                    else
                    {
                        OEEvnt(Utilities.Enums.CommsEvents.NoConnection, "Unable to bind to the web service.", "Controller.CanBindEndPointAddress");
                        return false;
                    }
                }
                else
                {
                    OEEvnt(Utilities.Enums.CommsEvents.NoConnection, "No web service address enetered, please eneter this in your configuration", "Controller.CanBindEndPointAddress");
                    return false;
                }
            }
            catch (Exception ex)
            {
                OEEvnt(Utilities.Enums.CommsEvents.NoConnection, "Error while trying to connect to the SolreRex web service, please check your configuration. " + ex.Message, "Controller.CanBindEndPointAddress");
                return false;
            }

        }

        /// <summary>
        /// The raised text is built from BindingFileErrors, each followed by a newline, so errors
        /// "a" and "b" give "a", newline, "b", newline; with no errors an empty message is raised.
        /// </summary>
        private void WebBinding_OEBindingEvent(string message)
        {
            String errorMsg = string.Empty;
            if (WebBinding.BindingFileErrors.Count > 0)
            {
                foreach (string error in WebBinding.BindingFileErrors) errorMsg += error + Environment.NewLine;
            }

            OEEvnt(Utilities.Enums.CommsEvents.Error, errorMsg, "Controller.WebBinding_OEBindingEvent");
        }

        /// <summary>
        /// Walks employees in dictionary order, validating each employee and then its letters in
        /// creation-date order, and serializes and uploads letters that pass. Employee and letter
        /// errors are appended to the run's validation list. Progress is reported after each
        /// employee whose loop finishes.
        /// </summary>
        private void SendPensionData()
        {
            String xmlLetterData = string.Empty;
            try
            {
                int incrementer = 0;
                _logEntries.Add(new LogEntry("Processing employees " + DateTime.Now.ToString()));
                _logEntries.Add(new LogEntry("No employees = " + _company.Employees.Count.ToString()));

                // In QA mode, declining the prompt keeps validation and serialization but skips
                // every upload, so serialize failures are still collected.
                bool sendLetter = true;
                if (_qaMode && System.Windows.Forms.MessageBox.Show("Do you want to publish the Pension Communication Data?", "Pension Communications - TEST", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                {
                    sendLetter = false;
                }

                foreach (System.Collections.Generic.KeyValuePair<int, Employee> empKeyValuePair in _company.Employees)
                {
                    Employee employee = empKeyValuePair.Value;
                    _logEntries.Add(new LogEntry("Employee Number = " + employee.EmployeeNo.ToString()));
                    // The errors are recorded before the check below decides whether this
                    // employee's letters are processed.
                    ValidationErrors.AddRange(employee.Validate());

                    // Any employee error skips all of that employee's letters.
                    if (employee.Validate().Count == 0)
                    {
                        _logEntries.Add(new LogEntry("Employee dataset complete, sorting letters"));
                        {
                            var letters = from Letter letter in employee.EmployeeLetters
                                          orderby letter.CreationDate
                                          select letter;
                            _logEntries.Add(new LogEntry("Letters sorted"));
                            _logEntries.Add(new LogEntry("Number of letters = " + employee.EmployeeLetters.Count.ToString()));
                            foreach (Letter letter in letters)
                            {
                                _logEntries.Add(new LogEntry("Processing letter, Letter Id = " + letter.LetterId.ToString()));
                                // Checked once per letter, before validation; returning here skips
                                // the Processed event and further progress updates.
                                if (_cancelled)
                                {
                                    _logEntries.Add(new LogEntry("User cancelled process"));
                                    return;
                                }
                                ValidationErrors.AddRange(letter.Validate());

                                // A letter with errors ends this employee's letters at the break
                                // below; later letters are not looked at, though earlier ones may
                                // already have been sent.
                                if (letter.Validate().Count == 0)
                                {
                                    _logEntries.Add(new LogEntry("Letter dataset complete"));
                                    // After a serialize failure the loop goes on to the employee's
                                    // next letter.
                                    xmlLetterData = letter.SerializeLetter(_company, employee);

                                    // A serialize failure is reported and the letter is failed,
                                    // not uploaded.
                                    if (string.IsNullOrEmpty(xmlLetterData))
                                    {
                                        OEEvnt(Utilities.Enums.CommsEvents.Error, "Letter Serialize Failure", letter.LetterType);
                                        _failedLetters.Add(letter);
                                    }
                                    else if (sendLetter)
                                    {
                                        _logEntries.Add(new LogEntry("Creating upload model"));
                                        // The credentials travel with every letter, alongside the
                                        // serialized letter and the employee's contact details.
                                        PensionUploadModel pensionDetails = new PensionUploadModel()
                                        {
                                            CompanyName = _company.CompanyName,
                                            EmployeeEmail = employee.EmployeeContactDetails.EmailAddress,
                                            EmployeeFirstName = employee.EmployeeContactDetails.Forename1,
                                            EmployeeLastName = employee.EmployeeContactDetails.Surname,
                                            TemplateCode = letter.LetterType,
                                            UserName = _UID,
                                            Password = _PWD,
                                            XmlData = xmlLetterData
                                        };

                                        try
                                        {
                                            LogEntry entry = new LogEntry("Sending letter " + DateTime.Now.ToString());
                                            entry.Letter = letter;
                                            _logEntries.Add(entry);
                                            // Start and end times bracket the service call, so
                                            // their difference is the upload time.
                                            letter.StartTransmissionTime = System.DateTime.Now;

                                            // A null response makes the next line throw, which the
                                            // catch below handles like a transport failure.
                                            string result = _service.UploadPension(pensionDetails);
                                            letter.Message = result.ToString();
                                            letter.EndTransmissionTime = System.DateTime.Now;

                                            _logEntries.Add(new LogEntry("Data sent " + DateTime.Now.ToString()));
                                            _logEntries.Add(new LogEntry("Employee Number = " + employee.EmployeeNo.ToString()));
                                            _logEntries.Add(new LogEntry("Letter Id = " + letter.LetterId.ToString()));
                                            _logEntries.Add(new LogEntry("Response = " + result));

                                            // Only a response of "Completed", in any letter case,
                                            // counts as success; any other text fails the letter.
                                            if (result.Equals("Completed", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                letter.SentSuccessfully = true;

                                                OEEvnt(Utilities.Enums.CommsEvents.OfflineLetters, "Letter Id = " + letter.LetterId + " sent.  " + result, "Controller.SendPensionData");
                                                OETransEvnt(letter);


                                            }
                                            else
                                            {
                                                letter.SentSuccessfully = false;
                                                OEEvnt(Utilities.Enums.CommsEvents.Error, "Letter Id = " + letter.LetterId + " failed.  " + result, "Controller.SendPensionData");
                                                OETransEvnt(letter);

                                                _failedLetters.Add(letter);
                                                // A rejected letter stops this employee's remaining,
                                                // later-dated letters; the run moves on to the next
                                                // employee.
                                                break;
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            _logEntries.Add(new LogEntry(exc.Message));
                                            letter.EndTransmissionTime = System.DateTime.Now;
                                            letter.SentSuccessfully = false;
                                            letter.Message = exc.Message;
                                            _failedLetters.Add(letter);
                                            OEEvnt(Utilities.Enums.CommsEvents.Error, exc.Message, exc.StackTrace);
                                            // An exception during an upload ends the whole run: no
                                            // further employees are processed and the Processed
                                            // event is not raised.
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    break;
                                }

                            }
                        }
                    }
                    else
                    {
                        _logEntries.Add(new LogEntry("Employee dataset incomplete, Employee Number = " + employee.EmployeeNo.ToString()));
                        employee.Message = "Dataset incomplete";

                    }
                    // Counts every employee handled, including those with incomplete data or
                    // stopped letters.
                    incrementer++;
                    OEProgEvnt(Percentage(incrementer));
                    // Pumps the Windows message queue so the host UI can repaint and react to
                    // input during the loop.
                    Application.DoEvents();//flush the message pipe to update the progress control

                }

            }
            catch (Exception ex)
            {
                // Errors outside an upload call, such as from validation or serialization, are
                // logged here and the Processed event still follows.
                _logEntries.Add(new LogEntry(ex));
                OEEvnt(Utilities.Enums.CommsEvents.Error, ex.Message, ex.StackTrace);
            }

            OEEvnt(Utilities.Enums.CommsEvents.Processed, "Process complete", string.Empty);
            _logEntries.Add(new LogEntry("Process complete"));
        }

        /// <summary>
        /// Maps the employees handled to a percentage of the company's employee count;
        /// Convert.ToInt16 rounds to nearest, so with 3 employees, 1 gives 33 and 2 gives 67. An
        /// empty company reports 100.
        /// </summary>
        private int Percentage(int i)
        {
            if (_company.Employees.Count == 0)
            {
                return 100;
            }
            return Convert.ToInt16((Convert.ToDouble(i) * 100) / (_company.Employees.Count));
        }

        /// <summary>
        /// Builds a fresh Company from the argument's company-level fields; the argument itself is
        /// not kept and this method copies none of its employees. On an exception the error is
        /// logged to the submission errors file and false is returned, possibly leaving a partly
        /// filled company in place.
        /// </summary>
        public bool InitialiseCompany(Company company)
        {
            try
            {

                _company = new Company();

                _company.CompanyName = company.CompanyName;
                _company.CompanyPAYEReference = company.CompanyPAYEReference;
                _company.CompanyPensionContact = company.CompanyPensionContact;
                _company.CompanyTaxDistrict = company.CompanyTaxDistrict;
                _company.StagingDate = company.StagingDate;
                _company.AutomaticEnrolmentTrigger2Weekly = company.AutomaticEnrolmentTrigger2Weekly;
                _company.AutomaticEnrolmentTrigger4Weekly = company.AutomaticEnrolmentTrigger4Weekly;
                _company.AutomaticEnrolmentTriggerAnnual = company.AutomaticEnrolmentTriggerAnnual;
                _company.AutomaticEnrolmentTriggerMonthly = company.AutomaticEnrolmentTriggerMonthly;
                _company.AutomaticEnrolmentTriggerWeekly = company.AutomaticEnrolmentTriggerWeekly;
                _company.LowerEarningsThreshold2Weekly = company.LowerEarningsThreshold2Weekly;
                _company.LowerEarningsThreshold4Weekly = company.LowerEarningsThreshold4Weekly;
                _company.LowerEarningsThresholdAnnual = company.LowerEarningsThresholdAnnual;
                _company.LowerEarningsThresholdMonthly = company.LowerEarningsThresholdMonthly;
                _company.LowerEarningsThresholdWeekly = company.LowerEarningsThresholdWeekly;
                _company.UpperEarningsThresholdAnnual = company.UpperEarningsThresholdAnnual;

                _company.Signatory = company.Signatory;

                return true;
            }
            catch (Exception ex)
            {
                JalteRio.Logging.Log.CreateLogEntry(ex, SubmissionErrorsFilePath);
                return false;
            }
        }

        /// <summary>
        /// Replaces the list rather than clearing it, so a list obtained earlier from
        /// ValidationErrors keeps the previous run's errors. Only company-level validation happens
        /// here.
        /// </summary>
        private bool IsValid()
        {
            this.ValidationErrors = new List<ValidationError>();
            this.ValidationErrors.AddRange(this.Company.Validate());

            return ValidationErrors.Count == 0;
        }

        public event OEEvent JalteRioEvent;
        public event OEProgress OEProgressEvent;
        public event OETransmission OETransmissionEvent;

        /// <summary>
        /// Logic to fire an event
        /// </summary>
        private void OEEvnt(
            Utilities.Enums.CommsEvents commsEvent,
            string message,
            string stack)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a call through null.
            OEEvent handler = JalteRioEvent;
            if (handler != null)
                handler(commsEvent, message, stack);
        }

        /// <summary>
        /// Logic to fire an event
        /// </summary>
        private void OEProgEvnt(int percentage)
        {
            // Same copy-then-invoke pattern as OEEvnt.
            OEProgress handler = OEProgressEvent;
            if (handler != null)
                handler(percentage);
        }

        /// <summary>
        /// Logic to fire an event
        /// </summary>
        private void OETransEvnt(Letter letter)
        {
            OETransmission handler = OETransmissionEvent;
            if (handler != null)
                handler(letter);

        }

        /// <summary>
        /// Disposes only the company; each publish releases its own service client. Needs a company
        /// to be set, since _company is dereferenced.
        /// </summary>
        public void Dispose()
        {
            _company.Dispose();
        }
    }
}

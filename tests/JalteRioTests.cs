/*
 * Drives the JalteRio Controller end to end against an upload service run as a separate process,
 * and also checks Company, Employee and Letter validation, filling and serialization directly.
 * PensionServiceFixture starts that process once for the class on a free loopback port. Each test
 * instance clears the folder the process stores uploads in and gets its own fresh log folder.
 * NewController builds a company with two employees holding eight letters, and routes the
 * controller's three events into lists. After PublishPensionCommunications returns, tests compare
 * those lists, the failed letters, the validation errors, the log files and the XML files the
 * service stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using JalteRio;
using JalteRio.Letters;
using JalteRio.Utilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shared by every test of JalteRioTests through IClassFixture, so the service process is
    /// started once and killed after the last test of the class.
    /// </summary>
    public sealed class PensionServiceFixture : IDisposable
    {
        /// <summary>
        /// The port comes from opening and closing a loopback listener, so it is free at this
        /// moment but not held. The same address goes to the service process below and to each
        /// controller.
        /// </summary>
        public readonly string Address = "http://localhost:" + StandIn.FreePort() + "/UploadService";
        public readonly StandIn Service;

        public PensionServiceFixture()
        {
            // The service is started with these credentials. Tests that give the controller
            // "secret" upload normally, and the J4 tests give "wrong" to be refused.
            Service = new StandIn("SolreRexService", Address, "user", "secret");
        }

        public void Dispose()
        {
            // Kills the service process and waits for it to exit.
            Service.Dispose();
        }
    }

    public class JalteRioTests : IClassFixture<PensionServiceFixture>
    {
        readonly PensionServiceFixture _fixture;
        /// <summary>
        /// A new temporary folder for each test, because xUnit builds a new instance per test. The
        /// controller writes its log files here, and LogFile reads them.
        /// </summary>
        readonly string _logPath = StandIn.NewFolder();
        /// <summary>
        /// Letters passed to OETransmissionEvent, in the order they were raised.
        /// </summary>
        readonly List<Letter> _transmitted = new List<Letter>();
        /// <summary>
        /// Percentages passed to OEProgressEvent. J1 expects 50 and then 100 for two employees.
        /// </summary>
        readonly List<int> _progress = new List<int>();
        /// <summary>
        /// Each JalteRioEvent is stored as "event: message"; the stack argument is dropped.
        /// </summary>
        readonly List<string> _events = new List<string>();

        public JalteRioTests(PensionServiceFixture fixture)
        {
            _fixture = fixture;
            // The fixture's folder outlives single tests, so files left by earlier tests are
            // deleted first. Every assertion that counts received files depends on this, and the
            // assembly runs its tests one at a time.
            foreach (string file in Directory.GetFiles(fixture.Service.Folder))
                File.Delete(file);
        }

        /// <summary>
        /// The company of the example: its pension contact, thresholds and staging date.
        /// </summary>
        static Company NewCompany()
        {
            Company company = new Company();
            // These values reach the serialized letters; J1 and the fill theory read the name, the
            // contact, the trigger and the staging date back.
            company.CompanyName = "Acme Widgets Ltd";
            company.CompanyPAYEReference = "123/AB456";
            company.Signatory = "Jane Boss";
            company.StagingDate = new DateTime(2014, 4, 1);
            // Forename2 is a single space, yet the L4 fill case still expects one space between
            // the contact's two names.
            company.CompanyPensionContact = new ContactAddress { Forename1 = "Pat", Forename2 = " ", Surname = "Jones", AddressLine1 = "1 High Street" };
            // Serialized unchanged as 833 in the L1T fill case.
            company.AutomaticEnrolmentTriggerMonthly = 833;
            company.LowerEarningsThreshold2Weekly = 226;
            return company;
        }

        /// <summary>
        /// An employee of the example: 3% of their own, £40 from the employer.
        /// </summary>
        static Employee NewEmployee(int number, string forename, string surname)
        {
            Employee employee = new Employee();
            employee.EmployeeNo = number;
            // The code is built from the number, so 1 gives E001.
            employee.EmployeeCode = "E00" + number;
            employee.EmployeeContactDetails = new ContactAddress { Forename1 = forename, Surname = surname, AddressLine1 = number + " Main Road", EmailAddress = forename + "@example.com" };
            employee.PayFrequency = "Monthly";
            employee.PensionArrangement = Enums.PensionArrangementType.ReliefAtSource;
            employee.CreatePensionProvider(new PensionProvider { FundName = "Acme Pension Fund", AddressLine1 = "2 Fund Road" });
            // With the indicator set, 3 is serialized as 3.00%, while the employer's 40 is
            // serialized as £40.00 in J1.
            employee.EmployeeContribution = 3;
            employee.EmployeeContributionIndicator = true;
            employee.EmployerContribution = 40;
            // DeferralDate falls back to this date when it is unset, as the last test shows.
            employee.AutoEnrolmentDate = new DateTime(2014, 4, 1);
            // Serialized as 01/05/2014 in the L1OptInDateSet fill case.
            employee.OptInDate = new DateTime(2014, 5, 1);
            return employee;
        }

        /// <summary>
        /// Ann has L0, L1AEDateSet, L1OptInDateSet and L1P; Bob, an entitled worker, has L1T, L2L3,
        /// L4 and L6.
        /// </summary>
        Controller NewController(Company company, string password, string endpoint, bool devMode = false, Employee ann = null)
        {
            // Letting the caller build the first employee lets a test vary that employee's data
            // while keeping the same four letters and ids.
            ann = ann ?? NewEmployee(1, "Ann", "Lee");
            // Ids 11 to 14 for the first employee and 21 to 24 for the second make the order of
            // transmission visible in the assertions.
            ann.AddLetter(11, Enums.LetterTypes.L0, new DateTime(2014, 4, 1), Enums.WorkerStatus.None);
            ann.AddLetter(12, Enums.LetterTypes.L1AEDateSet, new DateTime(2014, 4, 2), Enums.WorkerStatus.None);
            ann.AddLetter(13, Enums.LetterTypes.L1OptInDateSet, new DateTime(2014, 4, 3), Enums.WorkerStatus.None);
            ann.AddLetter(14, Enums.LetterTypes.L1P, new DateTime(2014, 4, 4), Enums.WorkerStatus.None);
            Employee bob = NewEmployee(2, "Bob", "Ray");
            // Set so the L6 letter carries 01/07/2014 instead of falling back to the
            // auto-enrolment date.
            bob.DeferralDate = new DateTime(2014, 7, 1);
            // Entitled status is why J1 expects "Join" and "Entitled worker" on the L1T letter.
            // The fill theory gives L1T the status None and expects "Opt".
            bob.AddLetter(21, Enums.LetterTypes.L1T, new DateTime(2014, 4, 1), Enums.WorkerStatus.Entitled);
            bob.AddLetter(22, Enums.LetterTypes.L2L3, new DateTime(2014, 4, 2), Enums.WorkerStatus.Entitled);
            bob.AddLetter(23, Enums.LetterTypes.L4, new DateTime(2014, 4, 3), Enums.WorkerStatus.Entitled);
            bob.AddLetter(24, Enums.LetterTypes.L6, new DateTime(2014, 4, 4), Enums.WorkerStatus.Entitled);

            Controller controller = new Controller();
            // With DevMode on, progress entries are kept in OEProcessingLog.xml. J4 checks that
            // without it the log lacks "Process started".
            controller.DevMode = devMode;
            controller.LogPath = _logPath;
            // Matches the user the fixture started the service with.
            controller.UID = "user";
            controller.PWD = password;
            controller.EndpointAddress = endpoint;
            controller.InitialiseCompany(company);
            // Employees are added through controller.Company after InitialiseCompany has taken the
            // company.
            controller.Company.AddEmployee(ann);
            controller.Company.AddEmployee(bob);
            // These handlers only record. The cancel test in J6 adds a second OETransmissionEvent
            // handler after this one.
            controller.JalteRioEvent += (commsEvent, message, stack) => _events.Add(commsEvent + ": " + message);
            controller.OEProgressEvent += percentage => _progress.Add(percentage);
            controller.OETransmissionEvent += letter => _transmitted.Add(letter);
            return controller;
        }

        string LogFile(string name)
        {
            // Throws if the controller never created the named log file.
            return File.ReadAllText(Path.Combine(_logPath, name));
        }

        XElement Received(string name)
        {
            // Loads one upload the service stored. J1 reads files named from the letter type,
            // forename and surname.
            return XElement.Load(Path.Combine(_fixture.Service.Folder, name));
        }

        [Fact]
        public void J1_every_letter_is_filled_serialized_and_uploaded()
        {
            // DevMode is on so the processing log keeps "Process started" and the per-letter
            // responses asserted below.
            Controller controller = NewController(NewCompany(), "secret", _fixture.Address, devMode: true);

            controller.PublishPensionCommunications();

            // Letters go out employee by employee, each in the order it was added.
            Assert.Equal(new[] { 11, 12, 13, 14, 21, 22, 23, 24 }, _transmitted.Select(l => l.LetterId));
            Assert.All(_transmitted, l => Assert.True(l.SentSuccessfully && l.Message == "Completed"));
            // One progress event per employee: 1 of 2 employees gives 50, and 2 of 2 gives 100.
            Assert.Equal(new[] { 50, 100 }, _progress);
            Assert.Equal("Processed: Process complete", _events.Last());
            Assert.Empty(controller.FailedLetters);
            // One stored file per letter, four for each of the two employees.
            Assert.Equal(8, Directory.GetFiles(_fixture.Service.Folder).Length);
            XElement l1t = Received("L1T_Bob_Ray.xml");
            Assert.Equal("Acme Widgets Ltd", (string)l1t.Element("CompanyName"));
            Assert.Equal("Join", (string)l1t.Element("JoinType"));
            Assert.Equal("3.00%", (string)l1t.Element("EmployeeContribution"));
            Assert.Equal("£40.00", (string)l1t.Element("EmployerContribution"));
            Assert.Equal("Entitled worker", (string)l1t.Element("WorkerStatus"));
            // The L1AEDateSet letter is stored under the L1 name and carries the auto-enrolment
            // date day first.
            Assert.Equal("01/04/2014", (string)Received("L1_Ann_Lee.xml").Element("AutomaticEnrolmentDate"));
            Assert.Equal("01/07/2014", (string)Received("L6_Bob_Ray.xml").Element("DeferralDate"));
            string log = LogFile("OEProcessingLog.xml");
            Assert.Contains("Process started", log);
            Assert.Contains("Response = Completed", log);
            Assert.Contains("Process complete", log);
        }

        [Fact]
        public void J2_a_company_without_a_name_sends_nothing_and_lists_the_error()
        {
            Company company = NewCompany();
            // A name of one space counts as missing, just as the empty name does in the validation
            // test.
            company.CompanyName = " ";
            Controller controller = NewController(company, "secret", _fixture.Address);

            controller.PublishPensionCommunications();

            // A company error stops every upload, not just one employee's.
            Assert.Empty(_transmitted);
            Assert.Empty(Directory.GetFiles(_fixture.Service.Folder));
            // ValidationErrorList holds untyped items, hence the cast through object. Single also
            // proves that no employee errors were added.
            JalteRio.Validation.ValidationError error = (JalteRio.Validation.ValidationError)controller.ValidationErrorList.Cast<object>().Single();
            Assert.Equal(Enums.ValidationLevel.Company, error.Level);
            Assert.Contains("<Message>Company Name Missing</Message>", LogFile("OESubmissionErrors.xml"));
        }

        [Fact]
        public void J3_an_employee_without_a_surname_has_no_letters_sent()
        {
            // Only the first employee lacks a surname; the second stays valid.
            Controller controller = NewController(NewCompany(), "secret", _fixture.Address, ann: NewEmployee(1, "Ann", ""));

            controller.PublishPensionCommunications();

            // The invalid employee's letters are all skipped, while the other employee's still go
            // out.
            Assert.Equal(new[] { 21, 22, 23, 24 }, _transmitted.Select(l => l.LetterId));
            Assert.Equal("Employee Surname Missing", controller.ValidationErrors.Single().Message);
            Assert.Equal(1, controller.ValidationErrors.Single().EmpId);
            // Progress still ends at 100 although one employee was skipped.
            Assert.Equal(100, _progress.Last());
        }

        [Fact]
        public void J4_refused_letters_are_failed_and_recorded()
        {
            // The service refuses this password, so each upload gets a refusal message instead of
            // failing at the connection.
            Controller controller = NewController(NewCompany(), "wrong", _fixture.Address);

            controller.PublishPensionCommunications();

            // A refusal stops the rest of that employee's letters
            Assert.Equal(new[] { 11, 21 }, controller.FailedLetters.Cast<Letter>().Select(l => l.LetterId));
            // Refused letters are still raised through OETransmissionEvent, with SentSuccessfully
            // false.
            Assert.All(_transmitted, l => Assert.False(l.SentSuccessfully));
            Assert.Equal("Invalid username or password", _transmitted[0].Message);
            Assert.Empty(Directory.GetFiles(_fixture.Service.Folder));
            // Each failed letter is written to the submission errors file with its letter type.
            string errors = LogFile("OESubmissionErrors.xml");
            Assert.Contains("<LetterType>L0</LetterType>", errors);
            Assert.Contains("<LetterType>L1T</LetterType>", errors);
            // Outside DevMode the processing log keeps errors only
            Assert.DoesNotContain("Process started", LogFile("OEProcessingLog.xml"));
        }

        [Fact]
        public void J4_refused_letters_are_recorded_beside_an_incomplete_employee()
        {
            // An invalid first employee together with refused uploads: only the second employee's
            // first letter is tried, and it fails.
            Controller controller = NewController(NewCompany(), "wrong", _fixture.Address, ann: NewEmployee(1, "Ann", ""));

            controller.PublishPensionCommunications();

            Assert.Equal(new[] { 21 }, controller.FailedLetters.Cast<Letter>().Select(l => l.LetterId));
            Assert.Contains("<LetterType>L1T</LetterType>", LogFile("OESubmissionErrors.xml"));
        }

        [Fact]
        public void J4_a_letter_that_cannot_be_serialized_is_failed_and_not_uploaded()
        {
            Employee ann = NewEmployee(1, "Ann", "Lee");
            // Cut in the middle of a character, as a fixed-width field can be
            ann.EmployeeContactDetails.AddressLine2 = "Flat 1 \uD83C";
            // The bad address line is on the first employee only.
            Controller controller = NewController(NewCompany(), "secret", _fixture.Address, ann: ann);

            // The failed letters can't be written to the submission errors file either: its message box is closed
            using (new MessageBoxes())
            {
                // Without the MessageBoxes timer, that box would wait for a click and the test
                // would hang.
                controller.PublishPensionCommunications();
            }

            // All four letters of the employee with the bad address fail, each with a message,
            // while the other employee's four upload normally.
            Assert.Equal(new[] { 11, 12, 13, 14 }, controller.FailedLetters.Cast<Letter>().Select(l => l.LetterId));
            Assert.All(controller.FailedLetters.Cast<Letter>(), l => Assert.NotEmpty(l.Message));
            Assert.Equal(new[] { 21, 22, 23, 24 }, _transmitted.Select(l => l.LetterId));
            Assert.Equal(4, Directory.GetFiles(_fixture.Service.Folder).Length);
        }

        [Fact]
        public void Letter_details_that_cannot_be_filled_end_the_run_with_an_error()
        {
            Company company = NewCompany();
            // With no pension contact, the run ends with a single Error event and uploads nothing.
            company.CompanyPensionContact = null;
            Controller controller = NewController(company, "secret", _fixture.Address);

            controller.PublishPensionCommunications();

            Assert.StartsWith("Error: ", _events.Single());
            // Expects no validation errors and an empty employee list on the company after the
            // failure.
            Assert.Empty(controller.ValidationErrorList);
            Assert.Empty(controller.Company.Employees);
            Assert.Empty(Directory.GetFiles(_fixture.Service.Folder));
        }

        [Fact]
        public void J5_qa_mode_writes_the_test_output_file()
        {
            Controller controller = NewController(NewCompany(), "secret", _fixture.Address);
            // QAMode turns the run into a series of message boxes, which MessageBoxes answers in
            // the order given.
            controller.QAMode = true;

            // Create the test file: Yes; open it: No; publish: No
            using (MessageBoxes boxes = new MessageBoxes(DialogResult.Yes, DialogResult.No, DialogResult.No))
            {
                controller.PublishPensionCommunications();

                // The third box is the publish question. Answering No means nothing is uploaded.
                Assert.Equal(3, boxes.Shown.Count);
                Assert.Contains("Do you want to publish the Pension Communication Data?", boxes.Shown[2]);
            }

            // OEQALog.xml has one child element per letter, in letter order. The AE-date and
            // opt-in letters appear as L1 and L1OPT.
            XElement qaLog = XElement.Parse(LogFile("OEQALog.xml"));
            Assert.Equal(new[] { "L0", "L1", "L1OPT", "L1P", "L1T", "L2L3", "L4", "L6" }, qaLog.Elements().Select(e => (string)e.Element("LetterType")));
            Assert.Empty(_transmitted);
            Assert.Empty(Directory.GetFiles(_fixture.Service.Folder));
        }

        [Fact]
        public void J6_no_endpoint_raises_no_data()
        {
            // With an empty endpoint, the controller reports no connection, then no data, and
            // shows one box.
            Controller controller = NewController(NewCompany(), "secret", "");

            // OK answers the single "Unable to transmit data" box.
            using (MessageBoxes boxes = new MessageBoxes(DialogResult.OK))
            {
                controller.PublishPensionCommunications();

                Assert.Contains("Unable to transmit data", boxes.Shown.Single());
            }

            // Checked by position, so NoConnection must be raised before NoData.
            Assert.StartsWith("NoConnection: No web service address", _events[0]);
            Assert.StartsWith("NoData: Unable to transmit data", _events[1]);
            Assert.Empty(_transmitted);
        }

        [Fact]
        public void J6_cancel_processing_from_an_event_stops_before_the_next_letter()
        {
            Controller controller = NewController(NewCompany(), "secret", _fixture.Address, devMode: true);
            // Added after NewController's handler, so the first letter is recorded before
            // cancellation is requested.
            controller.OETransmissionEvent += letter => controller.CancelProcessing = true;

            controller.PublishPensionCommunications();

            // CancelProcessing is checked before the next letter, so exactly one letter is sent
            // and stored.
            Assert.Single(_transmitted);
            Assert.Single(Directory.GetFiles(_fixture.Service.Folder));
            // Cancelling during the first employee means no progress event is raised.
            Assert.Empty(_progress);
            Assert.Contains("User cancelled process", LogFile("OEProcessingLog.xml"));
        }

        [Fact]
        public void A_transport_failure_ends_the_whole_run()
        {
            // A fresh free port that nothing listens on, so the upload fails at the connection
            // instead of with a refusal.
            Controller controller = NewController(NewCompany(), "secret", "http://localhost:" + StandIn.FreePort() + "/UploadService");

            controller.PublishPensionCommunications();

            // Unlike a refusal, a transport failure ends the run at the first letter: only letter
            // 11 fails and no later letter is tried.
            Letter failed = controller.FailedLetters.Cast<Letter>().Single();
            Assert.Equal(11, failed.LetterId);
            Assert.False(failed.SentSuccessfully);
            Assert.NotEmpty(failed.Message);
            // The failing letter is not raised through OETransmissionEvent.
            Assert.Empty(_transmitted);
            Assert.StartsWith("Error: ", _events.Last());
            Assert.Contains("<LetterType>L0</LetterType>", LogFile("OESubmissionErrors.xml"));
        }

        /// <summary>
        /// Each row adds one letter of the given type to a fresh employee, fills and serializes it,
        /// and checks one element. Together the rows cover every letter type.
        /// </summary>
        [Theory]
        [InlineData(Enums.LetterTypes.L0, Enums.WorkerStatus.None, "StagingDate", "01/04/2014")]
        [InlineData(Enums.LetterTypes.L1AEDateSet, Enums.WorkerStatus.None, "FundName", "Acme Pension Fund")]
        [InlineData(Enums.LetterTypes.L1OptInDateSet, Enums.WorkerStatus.None, "OptInDate", "01/05/2014")]
        [InlineData(Enums.LetterTypes.L1OptInDateSet, Enums.WorkerStatus.None, "OurContribution", "NA")]
        [InlineData(Enums.LetterTypes.L1P, Enums.WorkerStatus.None, "DeferralDate", "01/04/2014")]
        [InlineData(Enums.LetterTypes.L1T, Enums.WorkerStatus.None, "JoinType", "Opt")]
        [InlineData(Enums.LetterTypes.L1T, Enums.WorkerStatus.None, "AutomaticEnrolmentTriggerMonthly", "833")]
        [InlineData(Enums.LetterTypes.L2L3, Enums.WorkerStatus.Entitled, "JoinType", "Join")]
        [InlineData(Enums.LetterTypes.L2L3, Enums.WorkerStatus.Entitled, "EmployerContribution", "£40.00")]
        [InlineData(Enums.LetterTypes.L4, Enums.WorkerStatus.None, "CompanyPensionContactName", "Pat Jones")]
        [InlineData(Enums.LetterTypes.L4, Enums.WorkerStatus.None, "PensionArrangement", "ReliefAtSource")]
        [InlineData(Enums.LetterTypes.L6, Enums.WorkerStatus.None, "LowerEarningsThresholdFortnightly", "226")]
        public void Each_letter_type_fills_its_own_fields(Enums.LetterTypes type, Enums.WorkerStatus status, string element, string expected)
        {
            Company company = NewCompany();
            Employee employee = NewEmployee(1, "Ann", "Lee");
            // Printed at 14:35, but DatePrinted keeps only the day, 02/04/2014.
            employee.AddLetter(1, type, new DateTime(2014, 4, 2, 14, 35, 0), status);
            // Copies company and employee data into the letter before SerializeLetter reads it.
            employee.PopulateLetterDetails(company);
            Letter letter = (Letter)employee.EmployeeLetters[0];

            XElement xml = XElement.Parse(letter.SerializeLetter(company, employee));

            // Each letter type is serialized under a root element named Data.
            Assert.Equal("Data", xml.Name.LocalName);
            Assert.Equal("02/04/2014", (string)xml.Element("DatePrinted"));
            Assert.Equal("Ann", (string)xml.Element("Forename1"));
            Assert.Equal(expected, (string)xml.Element(element));
        }

        [Fact]
        public void Company_and_employee_validation_name_each_missing_field()
        {
            Company company = NewCompany();
            company.CompanyName = "";
            // A bare Employee with only its number set fails every contact check.
            Employee employee = new Employee();
            employee.EmployeeNo = 7;

            // A blank company name gives exactly one message, and the full example company gives
            // none.
            Assert.Equal(new[] { "Company Name Missing" }, company.Validate().Select(e => e.Message));
            Assert.Empty(NewCompany().Validate());
            Assert.Equal(new[] { "Employee Surname Missing", "Employee Forename Missing", "Employee Address Line 1 Missing" }, employee.Validate().Select(e => e.Message));
            // Every employee error carries the Employee level and the employee's number.
            Assert.All(employee.Validate(), e => Assert.True(e.Level == Enums.ValidationLevel.Employee && e.EmpId == 7));
        }

        /// <summary>
        /// Each row lists the messages its letter type adds for an employee with a blank pay
        /// frequency, a zero employer contribution and both dates unset.
        /// </summary>
        [Theory]
        [InlineData(Enums.LetterTypes.L0, new string[0])]
        [InlineData(Enums.LetterTypes.L1AEDateSet, new[] { "Pay Frequency missing", "Auto Enrolment Date missing", "Employer Contribution not greater than zero" })]
        [InlineData(Enums.LetterTypes.L1OptInDateSet, new[] { "Pay Frequency missing", "Opt-in Date missing" })]
        [InlineData(Enums.LetterTypes.L1P, new[] { "Pay Frequency missing", "Deferral Date missing" })]
        [InlineData(Enums.LetterTypes.L1T, new[] { "Pay Frequency missing" })]
        [InlineData(Enums.LetterTypes.L2L3, new[] { "Pay Frequency missing" })]
        [InlineData(Enums.LetterTypes.L4, new string[0])]
        [InlineData(Enums.LetterTypes.L6, new[] { "Pay Frequency missing", "Deferral Date missing" })]
        public void Letter_validation_names_each_missing_field(Enums.LetterTypes type, string[] expected)
        {
            Employee employee = NewEmployee(1, "Ann", "Lee");
            employee.PayFrequency = "";
            employee.EmployerContribution = 0;
            // 30 December 1899 is treated as unset, as the L1AEDateSet row's "Auto Enrolment Date
            // missing" shows, and so is DateTime.MinValue for the opt-in date.
            employee.AutoEnrolmentDate = new DateTime(1899, 12, 30);
            employee.OptInDate = DateTime.MinValue;
            employee.AddLetter(1, type, DateTime.Today, Enums.WorkerStatus.None);
            employee.PopulateLetterDetails(NewCompany());

            Assert.Equal(expected, ((Letter)employee.EmployeeLetters[0]).Validate().Select(e => e.Message));
        }

        [Fact]
        public void A_letter_without_employee_details_fails_the_base_checks()
        {
            // Blank names and address fail the base checks even for L4, which adds no checks of
            // its own.
            Employee employee = NewEmployee(1, "", "");
            employee.EmployeeContactDetails.AddressLine1 = "";
            employee.AddLetter(1, Enums.LetterTypes.L4, DateTime.Today, Enums.WorkerStatus.None);
            employee.PopulateLetterDetails(NewCompany());

            // The base messages say "missing" in lower case and "Forename 1", unlike
            // Employee.Validate.
            Assert.Equal(new[] { "Employee Surname missing", "Employee Forename 1 missing", "Employee Address Line 1 missing" }, ((Letter)employee.EmployeeLetters[0]).Validate().Select(e => e.Message));
        }

        /// <summary>
        /// Each row says whether the type stays complete without a pay frequency. L0 and L4 do,
        /// matching the validation rows that list no pay frequency message for them.
        /// </summary>
        [Theory]
        [InlineData(Enums.LetterTypes.L0, true)]
        [InlineData(Enums.LetterTypes.L1AEDateSet, false)]
        [InlineData(Enums.LetterTypes.L1OptInDateSet, false)]
        [InlineData(Enums.LetterTypes.L1P, false)]
        [InlineData(Enums.LetterTypes.L1T, false)]
        [InlineData(Enums.LetterTypes.L2L3, false)]
        [InlineData(Enums.LetterTypes.L4, true)]
        [InlineData(Enums.LetterTypes.L6, false)]
        public void A_letter_is_complete_only_when_its_own_and_the_base_data_are(Enums.LetterTypes type, bool completeWithoutPayFrequency)
        {
            Employee employee = NewEmployee(1, "Ann", "Lee");
            employee.AddLetter(1, type, DateTime.Today, Enums.WorkerStatus.None);
            Letter letter = (Letter)employee.EmployeeLetters[0];

            // IsLetterDatasetComplete follows the last PopulateLetterDetails, so each change below
            // is followed by a refill.
            employee.PopulateLetterDetails(NewCompany());
            Assert.True(letter.IsLetterDatasetComplete);

            employee.PayFrequency = null;
            employee.PopulateLetterDetails(NewCompany());
            Assert.Equal(completeWithoutPayFrequency, letter.IsLetterDatasetComplete);

            employee.PayFrequency = "Monthly";
            // A missing surname makes every type incomplete, because surname is a base check.
            employee.EmployeeContactDetails.Surname = null;
            employee.PopulateLetterDetails(NewCompany());
            Assert.False(letter.IsLetterDatasetComplete);
        }

        [Theory]
        [InlineData(Enums.LetterTypes.L1AEDateSet, "AutomaticEnrolmentDate", "4/1/2014")]
        [InlineData(Enums.LetterTypes.L1OptInDateSet, "OptInDate", "5/1/2014")]
        [InlineData(Enums.LetterTypes.L1P, "DeferralDate", "4/1/2014")]
        [InlineData(Enums.LetterTypes.L6, "DeferralDate", "4/1/2014")]
        public void Letter_dates_work_under_a_month_first_culture(Enums.LetterTypes type, string element, string expected)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under en-US, dates come out month first without leading zeros, so 1 April 2014
            // becomes 4/1/2014. Validation must still find them set.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Company company = NewCompany();
                Employee employee = NewEmployee(1, "Ann", "Lee");
                employee.AddLetter(1, type, DateTime.Today, Enums.WorkerStatus.None);
                employee.PopulateLetterDetails(company);
                Letter letter = (Letter)employee.EmployeeLetters[0];

                Assert.Empty(letter.Validate());
                Assert.Equal(expected, (string)XElement.Parse(letter.SerializeLetter(company, employee)).Element(element));
            }
            finally
            {
                // Restored in finally so that later tests on this thread see the original culture
                // even if an assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DeferralDate_falls_back_to_the_auto_enrolment_date_when_unset()
        {
            Employee employee = NewEmployee(1, "Ann", "Lee");

            // NewEmployee leaves DeferralDate unset, so it reads back the auto-enrolment date, 1
            // April 2014.
            Assert.Equal(new DateTime(2014, 4, 1), employee.DeferralDate);
            // 30 December 1899 also counts as unset and falls back to the auto-enrolment date.
            employee.DeferralDate = new DateTime(1899, 12, 30);
            Assert.Equal(new DateTime(2014, 4, 1), employee.DeferralDate);
            // Any other date is kept as set.
            employee.DeferralDate = new DateTime(2014, 7, 1);
            Assert.Equal(new DateTime(2014, 7, 1), employee.DeferralDate);
        }
    }
}

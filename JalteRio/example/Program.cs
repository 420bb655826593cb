// Plays the payroll program's part: builds a company with two employees and their letters, then
// publishes the letters through the Controller.
// Arguments: logPath uid pwd endpointAddress [qa] [dev]   (an empty endpointAddress sends nothing)
using System;
using System.Linq;
using JalteRio;
using JalteRio.Letters;
using JalteRio.Utilities;

/// <summary>
/// Runs the payroll flow against a Controller and returns how many letters failed, so the exit code
/// is 0 only when FailedLetters is empty. The first four arguments are read by position. The qa and
/// dev flags are found with Contains over the whole array, so their position does not matter.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        // The controller calls the web service synchronously on this thread, and in QA mode it shows
        // message boxes first. Under Mono the client can queue its completion to the Windows Forms
        // synchronization context those install, where it waits behind the blocked call until the
        // call times out; so none is installed.
        System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;

        // The company figures are plain doubles with no unit attached. The weekly-based ones scale
        // by the number of weeks: 192, 384 and 768 for one, two and four weeks. The monthly ones
        // sit near the annual divided by twelve: 10000 / 12 = 833.33 and 5876 / 12 = 489.67.
        Company company = new Company();
        company.CompanyName = "Acme Widgets Ltd";
        company.CompanyPAYEReference = "123/AB456";
        company.CompanyTaxDistrict = "Leeds";
        company.Signatory = "Jane Boss";
        company.StagingDate = new DateTime(2014, 4, 1);
        company.CompanyPensionContact = new ContactAddress
        {
            Forename1 = "Pat", Surname = "Jones", AddressLine1 = "1 High Street", AddressLine2 = "Leeds",
            PostCode = "LS1 1AA", Country = "UK", EmailAddress = "pensions@acme.example", TelephoneNumber = "0113 496 0000"
        };
        company.AutomaticEnrolmentTriggerWeekly = 192;
        company.AutomaticEnrolmentTrigger2Weekly = 384;
        company.AutomaticEnrolmentTrigger4Weekly = 768;
        company.AutomaticEnrolmentTriggerMonthly = 833;
        company.AutomaticEnrolmentTriggerAnnual = 10000;
        company.LowerEarningsThresholdWeekly = 113;
        company.LowerEarningsThreshold2Weekly = 226;
        company.LowerEarningsThreshold4Weekly = 452;
        company.LowerEarningsThresholdMonthly = 490;
        company.LowerEarningsThresholdAnnual = 5876;
        company.UpperEarningsThresholdAnnual = 41865;

        PensionProvider provider = new PensionProvider
        {
            FundName = "Acme Pension Fund", AddressLine1 = "2 Fund Road", AddressLine2 = "York", PostCode = "YO1 1AA",
            WebsiteAddress = "www.fund.example", EmployeePortalAddress = "my.fund.example", TelephoneNumber = "0190 496 0001"
        };

        // Ann sets both contribution indicators and an opt-in date, and gets letters 11 to 14. Bob
        // leaves the indicators unset, has a deferral date and gets letters 21 to 24 as an
        // entitled worker. Between them the two cover every LetterTypes value except Default.
        Employee ann = NewEmployee(1, "E001", "Ann", "Lee", "ann@example.com", provider);
        ann.EmployeeContribution = 3;
        ann.EmployeeContributionIndicator = true;
        ann.EmployerContribution = 3;
        ann.EmployerContributionIndicator = true;
        ann.AutoEnrolmentDate = new DateTime(2014, 4, 1);
        ann.OptInDate = new DateTime(2014, 5, 1);
        ann.AddLetter(11, Enums.LetterTypes.L0, new DateTime(2014, 4, 1), Enums.WorkerStatus.None);
        ann.AddLetter(12, Enums.LetterTypes.L1AEDateSet, new DateTime(2014, 4, 2), Enums.WorkerStatus.None);
        ann.AddLetter(13, Enums.LetterTypes.L1OptInDateSet, new DateTime(2014, 4, 3), Enums.WorkerStatus.None);
        ann.AddLetter(14, Enums.LetterTypes.L1P, new DateTime(2014, 4, 4), Enums.WorkerStatus.None);

        Employee bob = NewEmployee(2, "E002", "Bob", "Ray", "bob@example.com", provider);
        bob.EmployeeContribution = 25;
        bob.EmployerContribution = 40;
        bob.AutoEnrolmentDate = new DateTime(2014, 4, 1);
        bob.DeferralDate = new DateTime(2014, 7, 1);
        bob.AddLetter(21, Enums.LetterTypes.L1T, new DateTime(2014, 4, 1), Enums.WorkerStatus.Entitled);
        bob.AddLetter(22, Enums.LetterTypes.L2L3, new DateTime(2014, 4, 2), Enums.WorkerStatus.Entitled);
        bob.AddLetter(23, Enums.LetterTypes.L4, new DateTime(2014, 4, 3), Enums.WorkerStatus.Entitled);
        bob.AddLetter(24, Enums.LetterTypes.L6, new DateTime(2014, 4, 4), Enums.WorkerStatus.Entitled);

        // The count in the return statement is read inside the using block, before the controller
        // is disposed on the way out.
        using (Controller controller = new Controller())
        {
            controller.QAMode = args.Contains("qa");
            controller.DevMode = args.Contains("dev");
            controller.LogPath = args[0];
            controller.UID = args[1];
            controller.PWD = args[2];
            controller.EndpointAddress = args[3];

            // InitialiseCompany comes first because the employees are added through
            // controller.Company. Company.AddEmployee stores the result of employee.Clone() under
            // EmployeeNo rather than the object passed in, so ann and bob are finished before
            // these calls.
            controller.InitialiseCompany(company);
            controller.Company.AddEmployee(ann);
            controller.Company.AddEmployee(bob);

            // The handlers are attached before PublishPensionCommunications, so the console
            // receives the events, progress steps and letter results raised during the run.
            controller.JalteRioEvent += (commsEvent, message, stack) => Console.WriteLine("Event " + commsEvent + ": " + message);
            controller.OEProgressEvent += percentage => Console.WriteLine("Progress " + percentage + "%");
            controller.OETransmissionEvent += letter => Console.WriteLine("Letter " + letter.LetterId + " " + letter.LetterType + " sent: " + letter.SentSuccessfully + " (" + letter.Message + ")");

            controller.PublishPensionCommunications();

            Console.WriteLine("Failed letters: " + controller.FailedLetters.Count);
            return controller.FailedLetters.Count;
        }
    }

    /// <summary>
    /// Builds an employee whose address line comes from its number (1 gives "1 Main Road"). It is
    /// paid monthly under relief at source, with the shared provider handed to
    /// CreatePensionProvider.
    /// </summary>
    static Employee NewEmployee(int number, string code, string forename, string surname, string email, PensionProvider provider)
    {
        Employee employee = new Employee();
        employee.EmployeeNo = number;
        employee.EmployeeCode = code;
        employee.EmployeeContactDetails = new ContactAddress
        {
            Title = "Mx", Forename1 = forename, Surname = surname, AddressLine1 = number + " Main Road",
            AddressLine2 = "Leeds", PostCode = "LS2 2BB", Country = "UK", EmailAddress = email
        };
        employee.PayFrequency = "Monthly";
        employee.PensionArrangement = Enums.PensionArrangementType.ReliefAtSource;
        employee.CreatePensionProvider(provider);
        return employee;
    }
}

using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EPayslipConsole;
using EPayslipConsole.EPayslipsService;
using Xunit;

namespace Tests
{
    public sealed class PayslipServiceFixture : IDisposable
    {
        public readonly StandIn Service;

        public PayslipServiceFixture()
        {
            // The stand-in listens where the program's own configuration points.
            string address = new PayrollDFFileServiceClient().Endpoint.Address.Uri.ToString();
            Service = new StandIn("EPayslipsService", address, "user", "secret");
        }

        public void Dispose()
        {
            Service.Dispose();
        }
    }

    public class EPayslipConsoleTests : IClassFixture<PayslipServiceFixture>
    {
        const BindingFlags Private = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        readonly StandIn _service;

        /// <summary>
        /// xUnit builds a new instance of this class for each test while sharing the fixture, so
        /// this clears whatever the previous test left in the received folder.
        /// </summary>
        public EPayslipConsoleTests(PayslipServiceFixture fixture)
        {
            _service = fixture.Service;
            foreach (string file in Directory.GetFiles(_service.Folder))
                File.Delete(file);
        }

        /// <summary>
        /// Each file holds only a PDF header followed by its own name. The name carries the fields,
        /// separated by ¦: client reference, email, display name, document type, period type,
        /// period number and tax year.
        /// </summary>
        static string PdfFolder(params string[] names)
        {
            string folder = StandIn.NewFolder();
            foreach (string name in names)
                File.WriteAllText(Path.Combine(folder, name), "%PDF-1.4 " + name);
            return folder;
        }

        /// <summary>
        /// Calls the private static Main through reflection, as the console would, so its exit code
        /// can be checked.
        /// </summary>
        static int RunProgram(params string[] args)
        {
            MethodInfo main = typeof(UploadForm).Assembly.GetType("EPayslipConsole.Program").GetMethod("Main", Private);
            return (int)main.Invoke(null, new object[] { args });
        }

        /// <summary>
        /// A Type target calls a static method with a null instance. The overload is matched on the
        /// runtime types of the arguments, so none of them may be null.
        /// </summary>
        static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            return type.GetMethod(method, Private, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target is Type ? null : target, args);
        }

        static object Field(UploadForm form, string name)
        {
            return typeof(UploadForm).GetField(name, Private).GetValue(form);
        }

        static string LogText()
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EPayslipConsole.log"));
        }

        [Fact]
        public void E1_publishes_each_pdf_with_its_metadata_then_deletes_it()
        {
            // Month 3 of a tax year starting in April is June, week 5 becomes "Week 05", type A is
            // Annual and year 2012 becomes 2012-2013. Each upload is named email¦name¦type period
            // year with an upper-case .PDF.
            string folder = PdfFolder("REF1¦ann@example.com¦Ann Lee¦Payslip¦M¦3¦2012.pdf", "REF2¦bob@example.com¦Bob Ray¦Payslip¦W¦5¦2012.pdf", "REF3¦cat@example.com¦Cat Poe¦Payslip¦A¦1¦2012.pdf");

            // The queued answers are handed out in order: Yes to the opening confirmation, then OK
            // to the success message.
            using (MessageBoxes boxes = new MessageBoxes(DialogResult.Yes, DialogResult.OK))
            {
                Assert.Equal(0, RunProgram("LIC1", "Acme Ltd", "user", "secret", "123/AB456", "", "Other", folder));
                Assert.Contains("You are about to publish 3 payslip(s)", boxes.Shown[0]);
                Assert.Contains("Payslip(s) have been published successfully.", boxes.Shown[1]);
            }

            Assert.Empty(Directory.GetFiles(folder));
            Assert.True(File.Exists(Path.Combine(_service.Folder, "ann@example.com¦Ann Lee¦Payslip June 2012-2013.PDF")));
            Assert.True(File.Exists(Path.Combine(_service.Folder, "bob@example.com¦Bob Ray¦Payslip Week 05 2012-2013.PDF")));
            string metadata = File.ReadAllText(Path.Combine(_service.Folder, "cat@example.com¦Cat Poe¦Payslip Annual 2012-2013.PDF.txt"));
            Assert.Contains("ClientReference=REF3", metadata);
            Assert.Contains("LicenseNo=LIC1", metadata);
            Assert.Contains("PAYERef=123/AB456", metadata);
            Assert.Contains("FileDescription=Payslip Annual 2012-2013", metadata);
            Assert.Contains("Upload succeeded", LogText());
        }

        [Fact]
        public void E2_an_empty_folder_keeps_the_nothing_found_message_up_until_ok()
        {
            string message = null;
            // This MessageBoxes overload runs a callback on the form instead of answering a
            // message box. It reads the message label and presses the single button; the program
            // still returns 1 because the form does not close with OK.
            Action<Form> pressOk = form =>
            {
                message = form.Controls["lblMessage"].Text;
                ((Button)form.Controls["btnButton"]).PerformClick();
            };

            using (new MessageBoxes(pressOk))
            {
                Assert.Equal(1, RunProgram("LIC1", "Acme Ltd", "user", "secret", "", "", "Other", StandIn.NewFolder()));
            }

            Assert.Equal("No payslip(s) found to upload", message);
        }

        [Fact]
        public void E3_a_refused_upload_asks_to_continue_and_no_cancels_the_run()
        {
            string folder = PdfFolder("REF1¦ann@example.com¦Ann Lee¦Payslip¦M¦3¦2012.pdf", "REF2¦bob@example.com¦Bob Ray¦Payslip¦M¦3¦2012.pdf");

            // The wrong password makes the service refuse the first file. No at the continue
            // prompt stops the run, OK closes the cancellation notice, and nothing reaches the
            // service.
            using (MessageBoxes boxes = new MessageBoxes(DialogResult.Yes, DialogResult.No, DialogResult.OK))
            {
                Assert.Equal(1, RunProgram("LIC1", "Acme Ltd", "user", "wrong", "", "", "Other", folder));
                Assert.Equal(3, boxes.Shown.Count);
                Assert.Contains("Cannot upload ", boxes.Shown[1]);
                Assert.Contains("Error: Invalid username or password", boxes.Shown[1]);
                Assert.EndsWith("Do you want to continue?", boxes.Shown[1]);
                Assert.EndsWith("Publishing cancelled.", boxes.Shown[2]);
            }

            Assert.Empty(Directory.GetFiles(_service.Folder));
            Assert.Contains("Upload cancelled", LogText());
        }

        [Fact]
        public void E3_the_cancel_button_stops_the_run_before_the_next_file()
        {
            UploadForm form = new UploadForm("LIC1", "Acme Ltd", "user", "secret", "", "", "Other", PdfFolder("REF1¦ann@example.com¦Ann Lee¦Payslip¦M¦3¦2012.pdf"));
            ArrayList files = (ArrayList)Field(form, "_files");

            // Clicking the button before sending marks the run as cancelled, so
            // SendFilesIndividually stops before the first file, returns false and leaves
            // DialogResult at Cancel.
            Call(form, "btnButton_Click", form, EventArgs.Empty);
            object[] args = { files };
            bool uploaded = (bool)typeof(UploadForm).GetMethod("SendFilesIndividually", Private).Invoke(form, args);

            Assert.False(uploaded);
            Assert.Equal(DialogResult.Cancel, form.DialogResult);
            Assert.Empty(Directory.GetFiles(_service.Folder));
        }

        [Fact]
        public void E4_p60_wording_and_the_caltania_title()
        {
            string folder = PdfFolder("REF1¦ann@example.com¦Ann Lee¦P60¦A¦1¦2012.pdf", "REF2¦bob@example.com¦Bob Ray¦P60¦A¦1¦2012.pdf");
            // With product CALTANIA the form starts with a background image; after it is shown,
            // the title is OpenPayslips and the image is gone.
            UploadForm form = new UploadForm("LIC1", "Acme Ltd", "user", "secret", "", "P60", "CALTANIA", folder);
            Assert.NotNull(form.BackgroundImage);

            using (MessageBoxes boxes = new MessageBoxes(DialogResult.No))
            {
                // No skips the upload; the run still ends OK and the PDFs are cleared
                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.Equal("OpenPayslips: You are about to publish 2 P60(s) to OpenPayslips." + Environment.NewLine + Environment.NewLine + "Do you want to continue?", boxes.Shown.Single());
            }

            Assert.Equal("OpenPayslips", form.Text);
            Assert.Null(form.BackgroundImage);
            Assert.Empty(Directory.GetFiles(folder));
            Assert.Empty(Directory.GetFiles(_service.Folder));
        }

        [Fact]
        public void E5_each_step_is_appended_to_the_log_with_its_time()
        {
            // Only the text this test appends is checked, so any log left by earlier tests or runs
            // is captured first.
            string before = File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EPayslipConsole.log")) ? LogText() : string.Empty;

            new UploadForm("LIC1", "Acme Ltd", "user", "secret", "", "", "Other", PdfFolder("REF1¦a@b.c¦A B¦Payslip¦M¦1¦2012.pdf", "notes.txt"));

            string log = LogText();
            Assert.StartsWith(before, log);
            // The constructor alone scans the folder and logs exactly one line. The count is 1
            // because notes.txt is not a PDF, and the time stamp matches the yyyy-MM-dd HH:mm:ss
            // format that Log writes.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d Files found: 1\r?\n$", log.Substring(before.Length));
        }

        [Fact]
        public void An_unlisted_message_icon_clears_the_picture()
        {
            UploadForm form = new UploadForm("LIC1", "Acme Ltd", "user", "secret", "", "", "Other", StandIn.NewFolder());
            PictureBox picture = (PictureBox)form.Controls["picIcon"];

            // Exclamation comes first so that None has an earlier icon to clear.
            form.SetMessageIcon(MessageBoxIcon.Exclamation);
            form.SetMessageIcon(MessageBoxIcon.None);
            Assert.Null(picture.Image);
            // With no picture set it stays clear
            form.SetMessageIcon(MessageBoxIcon.None);
            Assert.Null(picture.Image);
        }

        /// <summary>
        /// Monthly periods count from April, so 3 is June and 10 is January. 13 is out of range and
        /// gives Unknown. Weeks are padded to two digits, and an unknown period type gives a
        /// question mark.
        /// </summary>
        [Theory]
        [InlineData("M", "3", "June")]
        [InlineData("M", "10", "January")]
        [InlineData("M", "13", "Unknown")]
        [InlineData("W", "5", "Week 05")]
        [InlineData("A", "1", "Annual")]
        [InlineData("Q", "1", "?")]
        public void Tax_period_text(string periodType, string periodNo, string expected)
        {
            UploadForm form = new UploadForm("", "", "", "", "", "", "", StandIn.NewFolder());

            Assert.Equal(expected, Call(form, "GetTaxPeriod", periodType, periodNo));
            Assert.Equal("2012-2013", Call(form, "GetTaxYear", "2012"));
        }

        /// <summary>
        /// Any case of P60 matches, and any other type reads as payslip. The first flag capitalises
        /// the first letter and the second adds (s), so an empty type with false, true gives
        /// payslip(s).
        /// </summary>
        [Theory]
        [InlineData("P60", true, true, "P60(s)")]
        [InlineData("p60", false, false, "P60")]
        [InlineData("Payslip", true, true, "Payslip(s)")]
        [InlineData("X", true, false, "Payslip")]
        [InlineData("", false, true, "payslip(s)")]
        public void Document_type_wording(string documentType, bool capitalise, bool plural, string expected)
        {
            UploadForm form = new UploadForm("", "", "", "", "", "", "", StandIn.NewFolder());

            Assert.Equal(expected, Call(form, "GetDocumentTypeDescription", documentType, capitalise, plural));
        }

        [Fact]
        public void ParseFolder_takes_pdfs_in_any_case_and_the_type_from_the_file_name_unless_given()
        {
            // The upper-case .PDF is accepted and notes.txt is skipped. The type comes from the
            // fourth field unless one is passed, and broken.pdf, which lacks the ¦ fields, is left
            // out of _files.
            string folder = PdfFolder("REF1¦a@b.c¦A B¦P60¦A¦1¦2012.PDF", "notes.txt");
            UploadForm typeFromFile = new UploadForm("", "", "", "", "", "", "", folder);
            UploadForm typeGiven = new UploadForm("", "", "", "", "", "Payslip", "", folder);
            UploadForm shortName = new UploadForm("", "", "", "", "", "", "", PdfFolder("broken.pdf"));

            Assert.Equal(new object[] { "REF1¦a@b.c¦A B¦P60¦A¦1¦2012.PDF" }, ((ArrayList)Field(typeFromFile, "_files")).ToArray());
            Assert.Equal("P60", Field(typeFromFile, "_documentType"));
            Assert.Equal("Payslip", Field(typeGiven, "_documentType"));
            Assert.Empty((ArrayList)Field(shortName, "_files"));
        }

        /// <summary>
        /// The cut is at whichever of backslash or slash comes last, and a trailing separator is
        /// dropped first, so C:\In\Run\ gives Run.
        /// </summary>
        [Theory]
        [InlineData("/tmp/in\\/REF1¦a.pdf", "REF1¦a.pdf")]
        [InlineData("C:\\In\\REF1¦a.pdf", "REF1¦a.pdf")]
        [InlineData("C:\\In\\Run\\", "Run")]
        [InlineData("plain.pdf", "plain.pdf")]
        public void GetFileName_cuts_at_the_last_backslash_or_slash(string path, string expected)
        {
            UploadForm form = new UploadForm("", "", "", "", "", "", "", StandIn.NewFolder());

            Assert.Equal(expected, Call(form, "GetFileName", path));
        }

        [Fact]
        public void Folder_and_file_paths_join_with_one_backslash()
        {
            Type functions = typeof(UploadForm).Assembly.GetType("EPayslipConsole.Functions");

            // Both parts are trimmed and joined with exactly one backslash, and the flag adds a
            // trailing one; an empty folder still yields a leading backslash, as \Run\ shows.
            Assert.Equal(@"C:\Out\Run\", Call(functions, "BuildFolderPath", @"C:\Out ", "Run", true));
            Assert.Equal(@"C:\Out\Run", Call(functions, "BuildFolderPath", @"C:\Out\", " Run ", false));
            Assert.Equal(@"\Run\", Call(functions, "BuildFolderPath", "", "Run", true));
            Assert.Equal(@"C:\Out\a.pdf", Call(functions, "BuildFilePath", @"C:\Out", " a.pdf "));
            Assert.Equal(@"C:\Out\a.pdf", Call(functions, "BuildFilePath", @"C:\Out\", "a.pdf"));
        }
    }
}

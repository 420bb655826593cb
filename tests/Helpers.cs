using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Message boxes and the stand-ins' ports are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts one of the stubs/ stand-ins as a program and stops it on Dispose.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        readonly Process _process;
        public readonly string Folder = NewFolder();

        public StandIn(string name, string address, string username, string password)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string configuration = new DirectoryInfo(baseDirectory).Parent.Name;
            string exe = Path.GetFullPath(Path.Combine(baseDirectory, "..", "..", "..", "..", "stubs", name, "bin", configuration, "net48", name + ".exe"));

            _process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + address + " \"" + Folder + "\" " + username + " " + password)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string line = _process.StandardOutput.ReadLine();
            Assert.StartsWith("Listening on", line);
            // Keep reading, so that the stand-in never waits on a full pipe
            _process.StandardOutput.ReadToEndAsync();
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }

    /// <summary>
    /// Answers the message boxes that the code on this thread shows, in order, and keeps what each
    /// said. Any other form that is up is handed to onForm.
    /// </summary>
    public sealed class MessageBoxes : IDisposable
    {
        readonly Timer _timer = new Timer { Interval = 100 };
        readonly Queue<DialogResult> _answers;
        public readonly List<string> Shown = new List<string>();

        public MessageBoxes(params DialogResult[] answers) : this(null, answers) { }

        public MessageBoxes(Action<Form> onForm, params DialogResult[] answers)
        {
            _answers = new Queue<DialogResult>(answers);
            _timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                    {
                        Shown.Add(form.Text + ": " + text.GetValue(form));
                        form.DialogResult = _answers.Count > 0 ? _answers.Dequeue() : DialogResult.Cancel;
                    }
                    else if (onForm != null && form.Visible)
                    {
                        onForm(form);
                    }
                }
            };
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}

/*
 * Tests the crash reporting in two ways. The first test writes a report for a caught exception and
 * checks the report's number and XML fields. The second runs Windows Forms message loops on their
 * own STA thread with CrashHandler started. A timer closes the ErrorDisplay dialog that the first
 * window's crash brings up. After CrashHandler.Stop, it expects a second crash to reach
 * Application.ThreadException and no new report to appear.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Firefly.CrashReporting;
using Xunit;

namespace Firefly.Tests
{
    public class CrashReportingTests
    {
        static string[] Reports()
        {
            return ErrorReport.ErrorDirectory.GetFiles("CrashReport*.xml").Select(f => f.Name).ToArray();
        }

        /// <summary>
        /// Throwing and catching gives the exception a stack trace whose method is Thrown, which
        /// the first test expects in the report.
        /// </summary>
        static Exception Thrown()
        {
            try { throw new InvalidOperationException("test crash"); }
            catch (Exception e) { return e; }
        }

        [Fact]
        public void ReportsAreNumberedAndHoldTheException()
        {
            // Clearing every .xml file first leaves CrashReport5.xml as the only report, so the
            // new one is expected as CrashReport6.xml.
            foreach (FileInfo old in ErrorReport.ErrorDirectory.GetFiles("*.xml"))
                old.Delete();
            File.WriteAllText(Path.Combine(ErrorReport.ErrorDirectory.FullName, "CrashReport5.xml"), "<Exception/>");

            ErrorReport.CreateReport(Thrown());

            XmlDocument report = new XmlDocument();
            report.Load(Path.Combine(ErrorReport.ErrorDirectory.FullName, "CrashReport6.xml"));
            XmlElement root = report.DocumentElement;
            Assert.Equal("System.InvalidOperationException", root.GetAttribute("Type"));
            Assert.Equal("test crash", root.GetAttribute("Message"));
            Assert.Equal("Firefly.Tests", root["Source"].InnerText);
            Assert.Equal(typeof(CrashReportingTests).FullName, root["Class"].InnerText);
            Assert.Equal("Thrown", root["Method"].InnerText);
            Assert.Contains("Thrown", root["StackTrace"].InnerText);
        }

        [Fact]
        public void WindowsFormsCrashWritesReportAndShowsDialogUntilStopped()
        {
            int before = Reports().Length;
            ErrorDisplay shown = null;
            bool laterCrashSeen = false;

            // Forms and modal dialogs need a single-threaded apartment, so the thread is set to
            // STA before Start.
            Thread ui = new Thread(() =>
            {
                CrashHandler.Start();
                // The timer ticks on this thread's message loop, including while the modal dialog
                // runs. It clicks Close on a visible ErrorDisplay so the crash dialog does not
                // block the test.
                System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
                watcher.Tick += (s, e) =>
                {
                    ErrorDisplay dialog = Application.OpenForms.OfType<ErrorDisplay>().FirstOrDefault();
                    if (dialog != null && dialog.Visible)
                    {
                        shown = dialog;
                        dialog.Controls.OfType<Button>().Single(b => b.Text == "Close").PerformClick();
                    }
                };
                RunThrowingWindow();

                CrashHandler.Stop();
                // Once Stop has run, the second window's crash is expected to get past the crash
                // handler; this handler records that it arrived and ends the loop.
                Application.ThreadException += (s, e) => { laterCrashSeen = true; Application.Exit(); };
                RunThrowingWindow();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // The 30-second limit fails the test instead of hanging when a dialog never closes.
            Assert.True(ui.Join(TimeSpan.FromSeconds(30)));

            // RecordCrash disposes the dialog once ShowDialog returns, which the Close button made it do.
            Assert.Equal(DialogResult.Cancel, shown.DialogResult);
            Assert.True(shown.IsDisposed);
            Assert.True(laterCrashSeen);
            // Only the crash that happened while the handler was started is expected to add a
            // report.
            Assert.Equal(before + 1, Reports().Length);
        }

        static void RunThrowingWindow()
        {
            Form window = new Form();
            bool thrown = false;
            // Paint can fire more than once; the flag makes each window throw only on its first
            // paint, so each run crashes once.
            window.Paint += (s, e) =>
            {
                if (thrown) return;
                thrown = true;
                throw new InvalidOperationException("crash in an event");
            };
            Application.Run(window);
        }
    }
}

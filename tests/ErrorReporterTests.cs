/*
 * These xUnit tests drive the static ErrorReporter through its three reporting cases, and also
 * cover RandomString and TimeLogger. They check four things for each case: the dialog it shows,
 * what it writes to the console, the log file it writes and the counters it changes. Each test
 * gets fresh static settings, a temporary log folder and a captured Console.Out from the
 * constructor, and Dispose undoes these. Parallel runs are turned off because every test shares
 * that static state and the process-wide console. The Answer helper answers modal boxes from a
 * timer on the message loop, so reports never block.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelneLia.BatchPlus.ErrorReporter.Tests
{
    public class ErrorReporterTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put the real console back after each test.
        /// </summary>
        readonly TextWriter _console = Console.Out;
        /// <summary>
        /// Collects every console write in a test; comparing it with "" proves nothing was echoed.
        /// </summary>
        readonly StringWriter _output = new StringWriter();

        public ErrorReporterTests()
        {
            // The "N" format gives a hyphen-free GUID, so each test logs to its own new folder.
            ErrorReporter.Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ER_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ErrorReporter.Path);
            ErrorReporter.Name = "Test";
            ErrorReporter.ShowInformationMessages = true;
            ErrorReporter.ShowWarningMessages = true;
            ErrorReporter.ShowErrorMessages = true;
            ErrorReporter.ShowDebugMessages = true;
            ErrorReporter.ErrReportAgain = true;
            // The counters are static and tests assert exact counts such as 1 or 2, so they start
            // at zero.
            ErrorReporter.ErrNumberWindows = 0;
            ErrorReporter.ErrNumberABPD = 0;
            ErrorReporter.ErrNumberOper = 0;
            Console.SetOut(_output);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            // The recursive delete also removes the log files the test wrote.
            Directory.Delete(ErrorReporter.Path, true);
        }

        // The log file ReportError writes for this type, named exactly as it builds it.
        static string LogFile(string type)
        {
            // Joined with a backslash, e.g. Path "C:\T\ER_x", Name "Test", type
            // "AlertUser_Warning" gives "C:\T\ER_x\Test" + ErrDateInstance +
            // "AlertUser_Warning.log".
            return ErrorReporter.Path + "\\" + ErrorReporter.Name + ErrorReporter.ErrDateInstance + type + ".log";
        }

        // Runs report while a timer looks for the message box in the modal loop, answers it and
        // returns "<buttons> <icon>: <text>", or null when no box opened.
        static string Answer(DialogResult answer, Action report)
        {
            string seen = null;
            // This is the Windows Forms timer, so its Tick runs on the UI thread and fires inside
            // the modal loop that report opens.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // The forms are copied first because closing a box changes Application.OpenForms
                // during the loop.
                foreach (Form box in new ArrayList(Application.OpenForms))
                {
                    seen = Field(box, "msgbox_buttons") + " " + Field(box, "alert_type") + ": " + Field(box, "msgbox_text");
                    // Setting DialogResult closes the modal box, so its show call returns answer.
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            try
            {
                report();
            }
            finally
            {
                // Disposing stops the timer, so it cannot answer dialogs in later tests.
                timer.Dispose();
            }
            return seen;
        }

        static object Field(Form box, string name)
        {
            // Reads a non-public instance field by name, so these tests depend on the box's
            // private field names.
            return box.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
        }

        [Fact]
        public void Case1_WindowsError_IsLoggedAsWarning_WithoutDialogOrConsole()
        {
            string message = "Save failed. " + ErrorReporter.ErrContextWindows + " IOException: disk full";

            // The dialog and console flags are true, yet the test expects no box, no echo and an
            // entry logged as Warning in the WindowsOperation log.
            string box = Answer(DialogResult.OK, () => ErrorReporter.ReportError("HC", ErrorLevel.Error, message, true, true, false));

            Assert.Null(box);
            Assert.Equal("", _output.ToString());
            Assert.Equal(1, ErrorReporter.ErrNumberWindows);
            Assert.Contains("[HC][Warning][Save failed. " + ErrorReporter.ErrContextWindows +
                "\n\n * In an operation not related to Aspen Batch Process Developer.\n\n * Originated in:  IOException: disk full]",
                File.ReadAllText(LogFile("WindowsOperation")));
        }

        [Fact]
        public void Case2_AbpdError_IsLoggedAsError_AndAsksWhetherToShowAgain()
        {
            // Both markers are present: per the expected log, the text before ErrContextABPD
            // becomes "Originated in" and the text after ErrContextWindows becomes the body.
            string message = "PropertyView.TheMethod: " + ErrorReporter.ErrContextABPD + " while loading " + ErrorReporter.ErrContextWindows + " NullReferenceException";

            // Information is passed in, but both the box and the log report Error.
            string box = Answer(DialogResult.Yes, () => ErrorReporter.ReportError("ABPD", ErrorLevel.Information, message, false, true, false));

            Assert.Equal("YesNo Error: An error has been detected, a file has been created at:" + LogFile("ABPDOperation_Error") +
                "\n\nDo you want to see this type of message again?", box);
            Assert.True(ErrorReporter.ErrReportAgain);
            Assert.Equal("", _output.ToString());
            string log = File.ReadAllText(LogFile("ABPDOperation_Error"));
            Assert.Contains("[ABPD][Error][ NullReferenceException\n\n * In an operation related to Aspen Batch Process Developer\n\n * Originated in: PropertyView.TheMethod: ]", log);

            // Answering No sets ErrReportAgain to false, and both reports count toward
            // ErrNumberABPD.
            Assert.NotNull(Answer(DialogResult.No, () => ErrorReporter.ReportError("ABPD", ErrorLevel.Error, message, false, false, false)));
            Assert.False(ErrorReporter.ErrReportAgain);
            Assert.Equal(2, ErrorReporter.ErrNumberABPD);
        }

        [Fact]
        public void Case2_AsksNothing_AfterNo_OrOverTheLimit()
        {
            string message = "Run: " + ErrorReporter.ErrContextABPD + " " + ErrorReporter.ErrContextWindows;
            // With ErrReportAgain false, no box should open at all.
            ErrorReporter.ErrReportAgain = false;
            Assert.Null(Answer(DialogResult.Yes, () => ErrorReporter.ReportError("ABPD", ErrorLevel.Error, message, true, false, true)));

            ErrorReporter.ErrReportAgain = true;
            // Reaching ErrMaxNumber sets ErrNumberOver and suppresses the box, while
            // ErrReportAgain stays true because no No was given.
            ErrorReporter.ErrNumberOper = ErrorReporter.ErrMaxNumber;
            Assert.Null(Answer(DialogResult.No, () => ErrorReporter.ReportError("ABPD", ErrorLevel.Error, message, true, false, true)));
            Assert.True(ErrorReporter.ErrNumberOver);
            Assert.True(ErrorReporter.ErrReportAgain);
        }

        [Fact]
        public void Case3_OtherMessage_IsLogged_Echoed_AndShownInAnOkBox()
        {
            string box = Answer(DialogResult.OK, () => ErrorReporter.ReportError("ABPS", ErrorLevel.Warning, "Low memory", true, true, false));

            Assert.Equal("OK Warning: Low memory", box);
            Assert.True(ErrorReporter.ErrReportAgain);
            // The echo format is "- source:level:text".
            Assert.Contains("- ABPS:Warning:Low memory", _output.ToString());
            Assert.Contains("[ABPS][Warning][Low memory]", File.ReadAllText(LogFile("AlertUser_Warning")));
            Assert.Equal(1, ErrorReporter.ErrNumberOper);
        }

        [Fact]
        public void Case3_Information_IsWrittenOnlyWhenRecorded_AndEchoedOnlyWhenShown()
        {
            // With Information off, the report opens no box, writes no file and echoes nothing.
            ErrorReporter.ShowInformationMessages = false;
            Assert.Null(Answer(DialogResult.OK, () => ErrorReporter.ReportError("ABPS", ErrorLevel.Information, "Started", true, true, false)));
            Assert.False(File.Exists(LogFile("AlertUser_Information")));
            Assert.Equal("", _output.ToString());

            ErrorReporter.ShowInformationMessages = true;
            // This call is made without Answer, so the test relies on no box opening. With these
            // flags the entry goes to "AlertUser" rather than "AlertUser_Information".
            ErrorReporter.ReportError("ABPS", ErrorLevel.Information, "Paused", false, true, true);
            Assert.Contains("- ABPS:Information:Paused", _output.ToString());
            Assert.Contains("[ABPS][Information][Paused]", File.ReadAllText(LogFile("AlertUser")));
        }

        [Fact]
        public void RandomString_GivesSizeLetters()
        {
            // A 200-character string makes a stray non-letter very likely to show up.
            string text = ErrorReporter.RandomString(200);

            Assert.Equal(200, text.Length);
            Assert.Matches("^[a-zA-Z]+$", text);
            Assert.Equal("", ErrorReporter.RandomString(0));
        }

        [Fact]
        public void TimeLogger_WritesALine_OnlyWhileTurnedOn()
        {
            DateTime enter = new DateTime(2026, 1, 1, 10, 0, 0);
            TimeLogger.TurnOn();
            // The end time is two seconds after the start, which TimeSpan's default format prints
            // as "00:00:02".
            TimeLogger.LogTime("LoadRecipe", enter, enter.AddSeconds(2));
            Assert.Contains("LoadRecipe", _output.ToString());
            Assert.Contains("took 00:00:02", _output.ToString());

            TimeLogger.TurnOff();
            // The buffer is cleared so the earlier line cannot satisfy the check for empty output.
            _output.GetStringBuilder().Clear();
            TimeLogger.LogTime("LoadRecipe", enter, enter.AddSeconds(2));
            Assert.Equal("", _output.ToString());

            // Turning logging back on also leaves it on for the tests that follow.
            TimeLogger.TurnOn();
            TimeLogger.LogTime("LoadRecipe", enter, enter.AddSeconds(2));
            Assert.Contains("LoadRecipe", _output.ToString());
        }
    }
}

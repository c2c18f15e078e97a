using System;
using System.Windows.Forms;
using System.IO;

namespace BelneLia.BatchPlus.ErrorReporter
{
    public enum ErrorLevel
    {
        Information,
        Warning,
        Error,
        Debug
    }
    public class ErrorReporter
    {
        public static Random _newRandom = new Random();

        /// <summary>
        /// Builds a string of size letters, each picked upper or lower case with even odds, then a
        /// letter from that case's 26. Zero or negative size returns an empty string.
        /// </summary>
        public static string RandomString(int size)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < size; i++)
            {
                char ch = _newRandom.Next(100) % 2 == 0 ?'a' : 'A';
                // Next's upper bound is exclusive, so ch + 26 gives 'a'..'z' or 'A'..'Z' and
                // nothing past 'z' or 'Z'.
                char c = (char)_newRandom.Next(ch,ch + 26);
                builder.Append(c);
            }
            return builder.ToString();
        }
        // Public Properties
        static public bool ShowInformationMessages
        {
            get; set;
        }
        static public bool ShowWarningMessages
        {
            get; set;
        }
        static public bool ShowErrorMessages
        {
            get; set;
        }
        static public bool ShowDebugMessages
        {
            get; set;
        }
        static public string Name
        {
            get; set;
        }
        static public string Path
        {
            get; set;
        }

        static public bool ErrReport
        {
            get; set;
        }
        static public string ErrTypeReport
        {
            get; set;
        }
        static public bool ErrReportAgain
        {
            get; set;
        }
        static public string ErrDateInstance
        {
            // Changes with the current date, so every log file name carries the day and a new file
            // starts each day.
            get { return "ER_Date_" + DateTime.Now.ToLongDateString() + "_"; }
        }
        static public int ErrNumberWindows
        {
            get; set;
        }
        static public int ErrNumberABPD
        {
            get; set;
        }
        static public int ErrNumberOper
        {
            get; set;
        }
        static public bool ErrNumberOver
        {
            get; set;
        }
        static public int ErrMaxNumber
        {
            // The dialog that asks about prompting again is no longer shown once the three
            // counters together pass 20.
            get { return 20; }
        }
        /// <summary>
        /// ReportError finds these exact texts inside messages, so any change here must also be
        /// made in the messages that carry them.
        /// </summary>
        static public string ErrContextWindows // Keep all this strings synched
        {
            get { return "In an operation not related to Aspen Batch Process Developer."; }
        }
        static public string ErrContextABPD
        {
            get { return "In an operation related to Aspen Batch Process Developer"; }
        }
        readonly static private object _ErrorReporterLocker = new object();
        // Public Member Functions

        /// <summary>
        /// This method will report an error to the desired output.  If
        /// the message string being passed consists of the value of
        /// ErrContextWindows plus the contents of an exception, we need to know
        /// where does each part end so we can parse it.
        /// 
        /// CASE 1: "In an operation not related to Aspen Batch Process Developer."
        ///  This part will appear in "ERR_samples\\ER_Date_6/5/2007WindowsOperation.log",
        /// this means that this is an unexpected error coming from the Windows Interface
        ///
        /// CASE 2: "In an operation related to Aspen Batch Process Developer in
        /// ObjectName<i.e. PropertyView> while executing Method<i.e. TheMethod>"
        ///  This part will appear in "ERR_samples\\ER_Date_6/5/2007ABPDOperation.log",
        /// this means that this is a known ABPD error 
        /// 
        /// console messages will be written to the console:
        /// "07/29/2007 10:42:28[ERRTest] Warning de ERR.. coming from a not related operation
        /// a file ( ERR_samples\\ERRTest.log) will also be generated  
        ///          
        /// The path for writing the file is based on the static properties
        /// Name and Path are part of the file path: file = ( Path + Name + Date)
        /// </summary>
        /// <param name="sSource">Program name: ABPS, ABPD, HC</param>
        /// <param name="el">Information, Warning, Error, Debug</param>
        /// <param name="sMessage">Message Report</param>
        /// <param name="bAlertUser">true, false</param>
        /// <param name="bConsole">true, false</param>
        /// <param name="bRecordMessage">true, false</param>

        // all this switches and strings need to be synched
        static public void ReportError(string sSource, ErrorLevel el,string sMessage, bool bAlertUser, bool bConsole, bool bRecordMessage)
        {
            // One lock serialises the static state, the counters, the dialogs and the appends to
            // the shared log file across threads.
            lock (_ErrorReporterLocker)
            {
                bool bPromptUser = false;
                bool bErrTypeReportCustom = false;
                // if the error is not information
                ErrReport = el > ErrorLevel.Information;
                // reset for every message, clean the buffer
                ErrTypeReport = ErrDateInstance + "AlertOperation";
                // Stays None unless bAlertUser picks an icon, and None keeps the custom MessageBox
                // below from showing.
                MessageBoxIcon messageBoxIcon = MessageBoxIcon.None;
                /***** The Decision of the Source *************/
                string strCompare = sMessage;
                // Only messages carrying the Windows tag take the first two cases; the ABPD tag
                // alone, without it, falls to case 3.
                if (strCompare.Contains(ErrContextWindows))// the string has to be same
                {
                    // The error needs to be reported to the console by default
                    bAlertUser = true;
                    bRecordMessage = true;
                    bConsole = false;
                    // to get the last index of a string, we have to concatenate the tag
                    int ini = strCompare.IndexOf(ErrContextWindows)+ErrContextWindows.Length;
                    // With the tag present more than once, ini follows the first copy and end the
                    // last, so the case 1 message keeps the text up to the first tag and what
                    // follows the last.
                    int end = strCompare.LastIndexOf(ErrContextWindows) + ErrContextWindows.Length;
                    // what happens if in my string I have the context for Windows and ABPD

                    int endABPD = strCompare.IndexOf(ErrContextABPD);
                    if (endABPD < 0)  // CASE 1: Windows Error
                    {
                        // The tag is kept in the front part and repeated in the added text, so the
                        // displayed message shows it twice.
                        sMessage = strCompare.Substring(0,ini)+"\n\n * In an operation not related to Aspen Batch Process Developer.\n\n * Originated in: " + strCompare.Substring(end);
                        el = ErrorLevel.Warning;
                        // Case 1 messages never open a dialog and are logged as Warning.
                        bAlertUser = false;
                        // file
                        ErrTypeReport = ErrDateInstance + "WindowsOperation";
                        ErrNumberWindows++;
                    }
                    else // CASE 2 : ABPD Error
                    {
                        // Originated in: the part of the original string before the ABPD tag.
                        sMessage = strCompare.Substring(ini)+"\n\n * In an operation related to Aspen Batch Process Developer\n\n * Originated in: " + strCompare.Substring(0, endABPD);
                        ErrTypeReport = ErrDateInstance + "ABPDOperation";
                        el = ErrorLevel.Error;
                        ErrNumberABPD++;
                    }
                }
                else // CASE 3: It was not considered before
                {
                    ErrTypeReport = ErrDateInstance + "AlertUser";
                    ErrNumberOper++;
                    // Marks case 3 so a plain OK box is shown, not the prompt about seeing the
                    // message again.
                    bErrTypeReportCustom = true;
                }
                // Recomputed on every call from the running totals, which nothing here ever
                // resets.
                ErrNumberOver = (ErrNumberOper + ErrNumberABPD + ErrNumberWindows) > ErrMaxNumber;
                // here we are also reporting the message options using the windows dialog
                // depending of the type of error
                if (bAlertUser)// Alert the user using a custom message dialog
                {
                    // Information and Debug pick an icon but set no prompt; Error and Warning do.
                    // This runs only when bAlertUser is true, so case 1 never gets here.
                    switch (el)
                    {
                        case ErrorLevel.Information:
                            messageBoxIcon = MessageBoxIcon.Asterisk;
                            ErrTypeReport = ErrTypeReport + "_Information";
                            break;
                        case ErrorLevel.Error:
                            messageBoxIcon = MessageBoxIcon.Hand;
                            ErrTypeReport = ErrTypeReport + "_Error";
                            bPromptUser = true;
                            break;
                        case ErrorLevel.Warning:
                            messageBoxIcon = MessageBoxIcon.Exclamation;
                            ErrTypeReport = ErrTypeReport + "_Warning";
                            bPromptUser = true;
                            break;
                        case ErrorLevel.Debug:
                            messageBoxIcon = MessageBoxIcon.Asterisk;
                            ErrTypeReport = ErrTypeReport + "_Debug";
                            break;
                    }
                }

                /********** Console **********/
                if (bConsole)
                {
                    // no matter what visibility flag we are using
                    // we are still creating the message once>

                    if ((el == ErrorLevel.Error && ShowErrorMessages) ||
                        (el == ErrorLevel.Warning && ShowWarningMessages) ||
                        (el == ErrorLevel.Information && ShowInformationMessages) ||
                        (el == ErrorLevel.Debug && ShowDebugMessages))
                    {
                        Console.Out.WriteLine(DateTime.Now + "- " + sSource + ":" + el + ":" + sMessage);
                    }
                }
                /********** Log/Write File &  MessageBox **********/
                if ((bRecordMessage) || (ErrReport)) // User First error appears false, as default MessageBox can be used to output 
                {
                    // Path and Name are used as set; if Path is null this still builds the name,
                    // starting with a bare backslash.
                    string fullFilename = Path + "\\" + Name + ErrTypeReport + ".log";
                    // Report the file to user again
                    if ((bErrTypeReportCustom) && (messageBoxIcon != MessageBoxIcon.None))
                    {
                        // Case 3 with alerting on: a one-off OK box with no question and no change
                        // to ErrReportAgain.
                        MessageBox.Show(sMessage, "ABPD Error Reporter", MessageBoxButtons.OK, messageBoxIcon);
                    }
                    else if (((bPromptUser) && (ErrReportAgain) && (!ErrNumberOver)) &&
                        (MessageBox.Show("An error has been detected, a file has been created at:" + fullFilename + "\n\n" +
                        "Do you want to see this type of message again?", "ABPD Error Reporter", MessageBoxButtons.YesNo, messageBoxIcon) == DialogResult.No))
                        // the method will return a DialogResult.No, if the user clicks on NO
                        ErrReportAgain = false;

                    // Append mode adds to the day's file for this type and creates it when
                    // missing. A failure to write is not caught here and leaves ReportError while
                    // the lock is released.
                    using (StreamWriter tw = new StreamWriter(fullFilename, true))
                    {
                        tw.WriteLine("\n__________________________\n" + System.DateTime.Now.ToString()+"\n");
                        tw.WriteLine("[" + sSource + "][" + el + "][" + sMessage + "]");
                        tw.Close();
                    }
                }
            }
        }
    }
}

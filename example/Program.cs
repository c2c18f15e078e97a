using System;
using System.IO;
using BelneLia.BatchPlus.ErrorReporter;

class Program
{
    static void Main()
    {
        ErrorReporter.Path = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "logs");
        Directory.CreateDirectory(ErrorReporter.Path);
        ErrorReporter.Name = "Example";
        ErrorReporter.ShowInformationMessages = true;
        ErrorReporter.ShowWarningMessages = true;
        ErrorReporter.ShowErrorMessages = true;
        ErrorReporter.ShowDebugMessages = true;
        ErrorReporter.ErrReportAgain = true;

        DateTime enter = DateTime.Now;
        // Case 1: an unexpected error outside the ABPD operations, logged without a dialog.
        ErrorReporter.ReportError("Example", ErrorLevel.Error, "Saving the settings failed. " + ErrorReporter.ErrContextWindows + " Access denied.", true, true, true);
        // Case 2: a known error in an ABPD operation, which asks whether to show it again.
        ErrorReporter.ReportError("Example", ErrorLevel.Error, "RecipeView.Load: " + ErrorReporter.ErrContextABPD + " " + ErrorReporter.ErrContextWindows + " The recipe is locked.", true, true, true);
        // Case 3: any other message, echoed to the console and shown in an OK box.
        ErrorReporter.ReportError("Example", ErrorLevel.Warning, "The batch is running late.", true, true, false);
        TimeLogger.LogTime("ReportError x3", enter, DateTime.Now);

        Console.WriteLine("Random string: " + ErrorReporter.RandomString(12));
        Console.WriteLine("Logs: " + string.Join(", ", Directory.GetFiles(ErrorReporter.Path)));
    }
}

using System;

namespace BelneLia.BatchPlus.ErrorReporter
{
    public class TimeLogger
    {
        /// <summary>
        /// Starts on; while on, LogTime writes one line per call to the console.
        /// </summary>
        static bool bTurnedOn = true;
        public static void TurnOn()
        {
            bTurnedOn = true;
        }

        public static void TurnOff()
        {
            bTurnedOn = false;
        }

        public static void LogTime(string methodName, DateTime enterTime, DateTime leaveTime)
        {
            if (bTurnedOn)
            {
                Console.Out.WriteLine(DateTime.Now + "- " + methodName + ": entered " + enterTime + ", left " + leaveTime + ", took " + (leaveTime - enterTime));
            }
        }

    }
}

using System;

namespace BelneLia.BatchPlus.ErrorReporter
{
    public class TimeLogger
    {
        /// <summary>
        /// Starts on, but LogTime does nothing, so the switch has no effect.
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
        }

    }
}

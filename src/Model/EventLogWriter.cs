/*
 * Writes informational or error entries to the Windows Application event log, using the caller's
 * code as the event id.
 */
using System.Diagnostics;

namespace Trakker.Model
{
    public static class EventLogWriter
    {
        public static void LogInformation(string message, int code)
        {
            LogEntry(message, EventLogEntryType.Information, code);
        }

        public static void LogError(string message, int code)
        {
            LogEntry(message, EventLogEntryType.Error, code);
        }

        private static void LogEntry(string message, EventLogEntryType messageType, int code)
        {
            using (var eventLog = new EventLog("Application"))
            {
                eventLog.Source = "Application";
                // The event log source is set to "Application"; code becomes the event ID, and the
                // category is always 1.
                eventLog.WriteEntry(message, messageType, code, 1);
            }
        }
    }
}

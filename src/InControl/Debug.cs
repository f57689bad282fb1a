/*
 * A log entry is its text plus an Info, Warning or Error type.
 */
namespace InControl
{
    public struct LogMessage
    {
        public string text;
        public LogMessageType type;
    }

    public enum LogMessageType
    {
        Info,
        Warning,
        Error
    }
}

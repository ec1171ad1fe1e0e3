/*
 * Holds a progress report's text, process id and type. The shorter constructors default the
 * process id to 0 and the type to Info, and every value is fixed once constructed.
 */
namespace CECommon.Structures
{
    public enum ProgressTypes
    {
        Info,
        Warning
    }

    public class ProgressMessage
    {
        public ProgressMessage(string message) : this(message, 0)
        {
        }

        public ProgressMessage(string message, int processId) : this(message, processId, ProgressTypes.Info)
        {
        }

        public ProgressMessage(string message, int processId, ProgressTypes type)
        {
            Message = message;
            ProcessId = processId;
            Type = type;
        }

        public string Message { get; }
        public int ProcessId { get; }
        public ProgressTypes Type { get; }
    }
}

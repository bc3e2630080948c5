/*
 * Contract for a log server that takes log entries and attaches log clients.
 */
namespace NoahLog
{
    public interface INoahLogServer
    {
        // Methods
        void Log(NoahLogEntry entry);

        void AttachClient(ILogClient logClient);
    }
}

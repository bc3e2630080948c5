/*
 * Describes a caller through two read-only strings: a name and an IP address.
 */
namespace NoahLog
{
    public interface ICallerInfo
    {
        string Name { get; }

        string IPAddress { get; }
    }
}

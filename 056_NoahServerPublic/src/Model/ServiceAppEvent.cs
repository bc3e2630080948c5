using System;

namespace NoahServerPublic.Model
{
  /// <summary>
  /// An event of a service app, sent to the service bus topic.
  /// </summary>
  public class ServiceAppEvent
  {
    public Guid EventId { get; set; }

    public string EventType { get; set; }

    public int ModuleId { get; set; }

    public DateTime TimeStampUtc { get; set; }

    public string Data { get; set; }
  }
}

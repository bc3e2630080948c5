namespace NoahServerPublic.Model
{
  /// <summary>
  /// An event of a service app, sent to the service bus topic.
  /// </summary>
  public class ServiceAppEvent
  {
  }
}

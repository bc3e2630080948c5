namespace DiagnosticsDefinitions
{
  /// <summary>
  /// The result of one health probe of the mobile services.
  /// </summary>
  public class HealthInfo
  {
  }
}

using System;

namespace DiagnosticsDefinitions
{
  /// <summary>
  /// The result of one health probe of the mobile services.
  /// </summary>
  [Serializable]
  public class HealthInfo
  {
    public string Name { get; set; }

    public bool IsHealthy { get; set; }

    public string Message { get; set; }

    public DateTime TimeStampUtc { get; set; }
  }
}

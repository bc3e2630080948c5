using System;
using DiagnosticsDefinitions;

namespace NoahServerCore.Mobile
{
  /// <summary>
  /// A probe of one thing the mobile services need: its check answers null when that thing is
  /// well, else what is wrong; a check that throws counts as unhealthy.
  /// </summary>
  class HealthProbe : IProbe<HealthInfo>
  {
    private readonly string name;
    private readonly Func<string> check;

    public HealthProbe(string name, Func<string> check)
    {
      this.name = name;
      this.check = check;
    }

    public HealthInfo Run()
    {
      string problem;
      try
      {
        problem = check();
      }
      catch (Exception ex)
      {
        problem = ex.Message;
      }
      return new HealthInfo { Name = name, IsHealthy = problem == null, Message = problem ?? "OK", TimeStampUtc = DateTime.UtcNow };
    }
  }
}

using System;

namespace NoahServerPublic.Model
{
  /// <summary>
  /// An action as the mobile services carry it, with the patient it belongs to.
  /// </summary>
  public class NoahActionModel
  {
    public int PatientId { get; set; }

    public Guid PatientGuid { get; set; }
  }
}

using System;

namespace NoahServerPublic.Model
{
  /// <summary>
  /// The identifiers of the patient an action belongs to.
  /// </summary>
  public class PatientIdentifierModel
  {
    public int PatientId { get; set; }

    public Guid PatientGuid { get; set; }
  }
}

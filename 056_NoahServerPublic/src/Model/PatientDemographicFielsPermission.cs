namespace NoahServerPublic.Model
{
  /// <summary>
  /// A patient demographic field that a mobile app may read or write.
  /// </summary>
  public class PatientDemographicFielsPermission
  {
    public string FieldName { get; set; }
  }
}

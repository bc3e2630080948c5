namespace NoahServerPublic.Model
{
  /// <summary>
  /// A patient as the mobile services carry it.
  /// </summary>
  public class NoahPatientModel
  {
  }
}

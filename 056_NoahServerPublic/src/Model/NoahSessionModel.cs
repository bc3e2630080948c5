namespace NoahServerPublic.Model
{
  /// <summary>
  /// A session as the mobile services carry it.
  /// </summary>
  public class NoahSessionModel
  {
    public int Id { get; set; }

    public int PatientId { get; set; }
  }
}

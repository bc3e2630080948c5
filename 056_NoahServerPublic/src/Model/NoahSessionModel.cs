namespace NoahServerPublic.Model
{
  /// <summary>
  /// A session as the mobile services carry it; its date as MobileUtility writes it.
  /// </summary>
  public class NoahSessionModel
  {
    public int Id { get; set; }

    public int PatientId { get; set; }

    public string CreateDate { get; set; }
  }
}

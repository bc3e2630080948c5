namespace NoahServerPublic.Model
{
  /// <summary>
  /// A user as the mobile services carry it.
  /// </summary>
  public class NoahUserModel
  {
    public int Id { get; set; }

    public bool IsAdmin { get; set; }
  }
}

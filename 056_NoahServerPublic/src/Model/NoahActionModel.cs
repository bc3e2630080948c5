namespace NoahServerPublic.Model
{
  /// <summary>
  /// An action as the mobile services carry it.
  /// </summary>
  public class NoahActionModel
  {
  }
}

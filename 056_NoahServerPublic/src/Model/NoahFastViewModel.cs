namespace NoahServerPublic.Model
{
  /// <summary>
  /// A fast view as the mobile services carry it.
  /// </summary>
  public class NoahFastViewModel
  {
  }
}

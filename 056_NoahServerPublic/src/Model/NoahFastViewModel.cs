namespace NoahServerPublic.Model
{
  /// <summary>
  /// A fast view as the mobile services carry it; dates as MobileUtility writes them.
  /// </summary>
  public class NoahFastViewModel
  {
    public string CreateDate { get; set; }

    public string LastModifiedDate { get; set; }

    public int Format { get; set; }

    public int Version { get; set; }

    public byte[] Data { get; set; }
  }
}

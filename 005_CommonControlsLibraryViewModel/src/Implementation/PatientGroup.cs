namespace CommonControlsLibrary.Implementation
{
  /// <summary>
  /// One patient group as the group picker lists it. IsEditor marks the entry that opens the
  /// group editor; IsSelectable is false for entries that can only be shown.
  /// </summary>
  public class PatientGroup
  {
    public string Name { get; set; }

    public int Order { get; set; }

    public bool IsSelected { get; set; }

    public bool IsSelectable { get; set; }

    public bool IsEditor { get; set; }
  }
}

namespace CommonControlsLibrary.Implementation
{
  /// <summary>
  /// One patient category as the category picker lists it.
  /// </summary>
  public class PatientCategory
  {
    public string Name { get; set; }

    public int Order { get; set; }

    public bool IsSelected { get; set; }
  }
}

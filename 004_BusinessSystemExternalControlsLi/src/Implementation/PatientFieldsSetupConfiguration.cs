namespace BusinessSystemExternalControlsLibrary.Implementation
{
  /// <summary>
  /// Set-up of the patient fields: the callbacks the pickers fire when the user asks to manage
  /// the categories or the groups. sender is the picker's view model.
  /// </summary>
  public class PatientFieldsSetupConfiguration
  {
    public delegate void CategoryFieldsChanged(object sender);

    public delegate void GroupFieldsChanged(object sender);
  }
}

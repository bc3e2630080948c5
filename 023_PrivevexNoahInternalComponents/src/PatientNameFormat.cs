namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// How the patient's name is printed. A value is also the position of its text in
    /// PrintConfiguration's list of format strings.
    /// </summary>
    public enum PatientNameFormat
    {
        FirstNameLastName,
        LastNameFirstName,
        LastNameCommaFirstName,
        FirstNameMiddleNameLastName
    }
}

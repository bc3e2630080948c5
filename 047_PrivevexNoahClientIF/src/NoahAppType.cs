namespace Privevex.Noah.ClientIF
{
    /// <summary>
    /// Kind of a program registered with Noah; the numbers are stored with the registration.
    /// </summary>
    public enum NoahAppType
    {
        FittingApp = 1,
        MeasurementApp = 2,
        GeneralApp = 3,
        Unknown = 4,
        ServiceApp = 5
    }
}

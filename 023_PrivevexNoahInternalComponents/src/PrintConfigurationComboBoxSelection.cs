namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// One stored combo box choice of the print configuration: ID1 is the member name (one of
    /// PrintConfiguration.PossiblePatientNames).
    /// </summary>
    public class PrintConfigurationComboBoxSelection
    {
        public string ID1;
    }
}

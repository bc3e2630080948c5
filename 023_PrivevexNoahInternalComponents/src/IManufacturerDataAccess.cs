namespace Privevex.Noah.InternalComponents
{
    /// <summary>
    /// Keyed byte data stored per manufacturer; the print configuration is kept this way. The host
    /// program supplies the implementation (e.g. over its business API).
    /// </summary>
    public interface IManufacturerDataAccess
    {
        void PutData(int ManufacturerID, string Key, byte[] Configuration);

        byte[] GetData(int ManufacturerID, string Key);

        void DeleteData(int ManufacturerID, string Key);

        string GetCurrentUserInitials();
    }
}

/*
 * Contract for storing a configuration as an opaque byte array, print configurations addressed by
 * manufacturer id and string key, and the current user's initials.
 */
namespace Privevex.Noah.ExternalComponents
{
    public interface IAudiogramConfiguration
    {
        void Init(object o);

        bool PutCnf(byte[] Configuration);
        byte[] GetCnf();
        bool DeleteCnf();

        string GetCurrentUserInitials();

        void PutPrintCnf(int ManufactureID, string Key, byte[] Configuration);
        byte[] GetPrintCnf(int ManufactureID, string Key);
        void DeletePrintCnf(int ManufactureID, string Key);
    }

}

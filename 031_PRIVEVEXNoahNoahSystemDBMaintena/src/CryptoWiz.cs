using System;
using System.Security.Cryptography;
using System.Text;

namespace PRIVEVEX.Noah.NoahSystemDBMaintenance
{
    /// <summary>
    /// Decrypts the connection string of the "Noah.Database.Core" settings: base64 text of the
    /// string protected for the machine (Windows data protection).
    /// </summary>
    public static class CryptoWiz
    {
        public static string Decrypt(string encrypted)
        {
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(data);
        }
    }
}

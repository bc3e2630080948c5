using System;
using System.Security.Cryptography;
using System.Text;

namespace NoahServerProxy
{
    /// <summary>
    /// A user's password as its hash: the desktop keeps the token, never the plain text.
    /// </summary>
    [Serializable]
    public class UserPasswordToken
    {
        private readonly byte[] value;

        public UserPasswordToken(string password)
        {
            value = StaticEvaluateStringAsBytes(password);
        }

        public byte[] GetValueBytes()
        {
            return (byte[])value.Clone();
        }

        /// <summary>
        /// The hash of a plain-text password (SHA-256 of its UTF-8 bytes).
        /// </summary>
        public static byte[] StaticEvaluateStringAsBytes(string password)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""));
            }
        }
    }
}

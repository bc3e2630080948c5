// Stand-in for Microsoft.AspNet.Identity.PasswordHasher of Microsoft.AspNet.Identity.Core (not
// served): PBKDF2 (HMAC-SHA1, 1000 iterations) with a 16-byte salt, stored as base64 of
// 0x00 | salt | 32-byte subkey.
using System;
using System.Security.Cryptography;

namespace Microsoft.AspNet.Identity
{
    public class PasswordHasher
    {
        const int Iterations = 1000;

        public virtual string HashPassword( string password )
        {
            if( password == null )
                throw new ArgumentNullException( "password" );
            using( var pbkdf2 = new Rfc2898DeriveBytes( password, 16, Iterations ) )
            {
                var output = new byte[49];
                Buffer.BlockCopy( pbkdf2.Salt, 0, output, 1, 16 );
                Buffer.BlockCopy( pbkdf2.GetBytes( 32 ), 0, output, 17, 32 );
                return Convert.ToBase64String( output );
            }
        }

        /// <summary>
        /// This returns bool, while the library returns PasswordVerificationResult. A null provided
        /// password gives false here, while the library throws ArgumentNullException.
        /// </summary>
        public virtual bool VerifyHashedPassword( string hashedPassword, string providedPassword )
        {
            if( hashedPassword == null || providedPassword == null )
                return false;
            byte[] stored = Convert.FromBase64String( hashedPassword );
            if( stored.Length != 49 || stored[0] != 0 )
                return false;
            var salt = new byte[16];
            Buffer.BlockCopy( stored, 1, salt, 0, 16 );
            byte[] subkey;
            using( var pbkdf2 = new Rfc2898DeriveBytes( providedPassword, salt, Iterations ) )
                subkey = pbkdf2.GetBytes( 32 );
            int diff = 0;
            for( int i = 0; i < 32; i++ )
                diff |= subkey[i] ^ stored[17 + i];
            return diff == 0;
        }
    }
}

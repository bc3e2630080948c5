/*
 * Wraps a signature byte array that is set by the constructor and can only be read afterwards.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace PRIVEVEX.Noah.CommonUtil
{
	public class JWTSignature
	{
		#region constructors
		public JWTSignature(byte[] signature)
		{
			Signature = signature;
		}
		#endregion constructors

		#region properties
		public byte[] Signature { get; private set; }
		#endregion proerties
	}
}

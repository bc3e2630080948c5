/*
 * Declares an empty public class with no fields, methods or state.
 */
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace CommonUtil
{
	public class CryptoSerializer
	{
	}
}

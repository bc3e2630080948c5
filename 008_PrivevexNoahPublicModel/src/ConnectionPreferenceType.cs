/*
 * Cloud or local connection preferences, numbered from 1; a zero default matches no member.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
namespace Privevex.Noah.Public.Model
{
    public enum ConnectionPreferenceType
    {
        CloudOnly = 1,
        CloudPrefered = 2,
        LocalPrefered = 3,
        Unknown = 4,
    }
}

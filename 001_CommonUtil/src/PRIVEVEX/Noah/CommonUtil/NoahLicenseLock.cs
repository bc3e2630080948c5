/*
 * Supplies one shared object for callers to lock on.
 */
using System.Runtime.CompilerServices;

namespace PRIVEVEX.Noah.CommonUtil
{
    public class NoahLicenseLock
    {
        public static object NoahLicenseLockObject;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static NoahLicenseLock()
        {
            // The static constructor runs once, before the type's first use, so callers that lock
            // here share one instance.
            NoahLicenseLockObject = new object();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NoahLicenseLock()
        {
        }
    }
}

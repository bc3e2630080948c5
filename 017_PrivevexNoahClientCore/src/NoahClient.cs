using System.Runtime.CompilerServices;
using System.Threading;
using Privevex.Noah.ClientIF;

namespace Privevex.Noah.ClientCore
{
    /// <summary>
    /// One client of the engine; each gets its own instance id.
    /// </summary>
    public class NoahClient : INoahClient
    {
        private static int s_LastInstanceID = 0;

        public int InstanceID { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NoahClient()
        {
            InstanceID = Interlocked.Increment(ref s_LastInstanceID);
        }
    }
}

/*
 * Plain data holder for one location lookup result: four public string properties, with no checks
 * on their contents.
 */
using System.Runtime.CompilerServices;

namespace PRIVEVEX.Noah.CommonUtil
{
    public class GeoInfo
    {
        public string IP { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string Country { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string Region { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
        public string Loc { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Does nothing, so every property starts null until a caller assigns it through its
        /// setter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GeoInfo()
        {
        }
    }
}

// Stand-in for the obfuscator's runtime class that ModuleBootstrap calls. The real one set up the
// hidden strings of the module; this one decodes nothing and holds none of them.
namespace lCDAsW5mfE1qB1o2W5
{
    internal static class nLvrU8AQJDKRRZAB7e
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WE8852nD6h() { }
    }
}

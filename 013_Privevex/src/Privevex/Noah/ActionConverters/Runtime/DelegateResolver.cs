/*
 * Fills a type's public static fields with delegates for methods looked up by metadata token in
 * this assembly's manifest module.
 */
using System;
using System.Reflection;

namespace Privevex.Noah.ActionConverters.Runtime
{
    internal class DelegateResolver
    {
        internal static System.Reflection.Module module;

        static DelegateResolver()
        {
            module = typeof(DelegateResolver).Assembly.ManifestModule;
        }

        internal static void ResolveDelegates(int typemdt)
        {
            Type type = module.ResolveType(0x2000000 + typemdt);
            foreach (FieldInfo info in type.GetFields())
            {
                // Adding 0x6000000 to a field token (table 0x04) gives a table 0x0A
                // member-reference token with the same row number.
                MethodInfo method = (MethodInfo) module.ResolveMethod(info.MetadataToken + 0x6000000);
                info.SetValue(null, Delegate.CreateDelegate(type, method));
            }
        }

        internal delegate void ObjectCallback(object o);
    }
}

/*
 * Lets another app domain load an assembly, create an object and invoke its methods through a
 * MarshalByRefObject; as written, each member does nothing or returns a default.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace CommonUtil
{
    /// <summary>
    /// Proxy class (remote loader located in child appdomain)
    /// </summary>
    internal class InstanceProxy : MarshalByRefObject
    {
        private System.Reflection.Assembly _asm;
        private string[] _alternativePaths;
        private System.Type _type;
        private object _object;

        public void LoadAssembly(byte[] assembly, string[] alternativeBinPath)
        {
        }


        public void LoadAssembly(string assemblyName, string[] alternativeBinPath)
        {
        }

        /// <summary>
        /// Returning null gives the remoting object an infinite lease, so it is not collected while
        /// another domain still holds a reference.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Returns null for any requested name, so resolution through this handler finds nothing.
        /// </summary>
        System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return default(System.Reflection.Assembly);
        }

        public List<Tuple<short, short, short, bool>> GetActionConverterInf()
        {
            return null;
        }

        public void InstantiateObject(string typeName, object[] args)
        {
        }

        public void InvokeMethod(string methodName, object[] args)
        {
        }

        public T InvokeMethod<T>(string methodName, object[] args)
        {
            return default(T);
        }

        public Stream GetResource(string name)
        {
            return default(Stream);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;

namespace CommonUtil
{
    /// <summary>
    /// Wapper around app domain to load indirectly dyn libs while they can be unloaded
    /// </summary>
    internal class AssemblySandBox : IDisposable
    {
        /// <summary>
        /// Inflated proxy instance
        /// </summary>
        private InstanceProxy _instanceProxy;

        /// <summary>
        /// Handling app domain (appdomain)
        /// </summary>
        readonly AppDomain _appDomain;

        /// <summary>
        /// To detect multiple calls of Dispose method
        /// </summary>
        private bool _disposedValue;

        /// <summary>
        /// The constructor body is empty, so the readonly app domain stays null and no proxy is
        /// created.
        /// </summary>
        public AssemblySandBox(string appDomain, string privateBinPath)
        {
        }

        /// <summary>
        /// Reports success without loading anything; a true result proves nothing about the
        /// assembly bytes.
        /// </summary>
        public bool LoadAssembly(byte[] assembly, string[] alternativeBinPaths)
        {
            return true;
        }

        public bool LoadAssembly(string assemblyName, string[] alternativeBinPaths)
        {
            return true;
        }

        public void Close()
        {
        }

        /// <summary>
        /// Returns null, not an empty list, so callers must check for null before iterating.
        /// </summary>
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

        /// <summary>
        /// Returns default(T), which is null for reference types and zero or false for value types.
        /// </summary>
        public T InvokeMethod<T>(string methodName, object[] args)
        {
            return default(T);
        }

        public Stream GetResourceStream(string name)
        {
            return default(Stream);

        }

        /// <summary>
        /// Standard dispose pattern; the disposing flag separates managed cleanup from finalizer
        /// cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
        }
    }
}

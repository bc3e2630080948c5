/*
 * Exposes a GlobalObjectsManager to remoting clients through IGlobalObjectsManager. Every property
 * and method forwards straight to the wrapped manager and returns its result unchanged. The null
 * lease keeps the wrapper alive until it is disconnected. Dispose only drops the two references,
 * so any member called after Dispose dereferences the cleared field and throws a
 * NullReferenceException.
 */
namespace NoahServerCore
{
    using System.IO;
    using System.Runtime.Remoting;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using NoahGlobalObjects;
    using NoahServerLib;
    using NoahSystemCS_SharedLib;

    public class GlobalObjectsManagerIF : ManagerIF, IGlobalObjectsManager
    {
        INoahClient noahClient;
        GlobalObjectsManager globalobjectsmanager;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GlobalObjectsManagerIF(INoahClient noahClient, GlobalObjectsManager globalobjectsmanager)
        {
            this.noahClient = noahClient;
            this.globalobjectsmanager = globalobjectsmanager;
        }

        /// <summary>
        /// Always passes true, so the first call clears both references. Calling it again is
        /// harmless because it only assigns null again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        { InternalDispose(true); }

        /// <summary>
        /// Lets go of the manager; the server disposes the manager itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InternalDispose(bool disposing)
        {
            // With false nothing is released; only the true path clears the references.
            if (disposing)
            {
                noahClient = null;
                globalobjectsmanager = null;
            }
        }

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so clients can reach the object until
        /// RemotingServices.Disconnect is called on it, as ServerManagerIF.Dispose does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        { return (null); }

        // Globob
        public int GlobobVersion
        {
            // Reads the manager's current value on every access; nothing is cached in this
            // wrapper, and the list properties below work the same way.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (globalobjectsmanager.GlobobVersion); }
        }

        // ActionCategories
        public List<ActionCategory> ActionCategories
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (globalobjectsmanager.ActionCategories); }
        }

        // DataTypes
        public List<DataType> DataTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (globalobjectsmanager.DataTypes); }
        }

        // Manufacturers
        public List<Manufacturer> Manufacturers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (globalobjectsmanager.Manufacturers); }
        }

        // ModuleCategories
        public List<ModuleCategory> ModuleCategories
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (globalobjectsmanager.ModuleCategories); }
        }

        // Protocols
        public List<Protocol> Protocols
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (globalobjectsmanager.Protocols); }
        }

        /// <summary>
        /// The stream is passed on as is: this wrapper neither reads, rewinds nor closes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PutNewStorage(FileStream stgFileStream)
        { globalobjectsmanager.PutNewStorage(stgFileStream); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCurrentStorageVersion()
        { return (globalobjectsmanager.GetCurrentStorageVersion()); }

        /// <summary>
        /// Takes the same kind of stream as PutNewStorage and, like GetCurrentStorageVersion,
        /// returns the manager's int answer unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetNewStorageVersion(FileStream stgFileStream)
        { return (globalobjectsmanager.GetNewStorageVersion(stgFileStream)); }
    }
}

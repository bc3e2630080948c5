namespace NoahServerCore
{
    using System.IO;
    using System.Runtime.Remoting;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using NoahGlobalObjects;
    using NoahServerLib;
    using NoahSystemCS_SharedLib;

    /// <summary>
    /// Facade that remote clients use to reach the global objects manager. Each member is marked
    /// NoInlining, so the JIT keeps it as a separate method.
    /// </summary>
    public class GlobalObjectsManagerIF : ManagerIF, IGlobalObjectsManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GlobalObjectsManagerIF(INoahClient noahClient, GlobalObjectsManager globalobjectsmanager)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InternalDispose(bool disposing)
        { }

        /// <summary>
        /// A null lease means .NET Remoting never expires this object by lifetime. It stays
        /// reachable until it is explicitly disconnected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        { return (null); }

        // Globob
        public int GlobobVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (0); }
        }

        // ActionCategories
        public List<ActionCategory> ActionCategories
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        // DataTypes
        public List<DataType> DataTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        // Manufacturers
        public List<Manufacturer> Manufacturers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        // ModuleCategories
        public List<ModuleCategory> ModuleCategories
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        // Protocols
        public List<Protocol> Protocols
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return (null); }
        }

        /// <summary>
        /// The storage is passed as an open FileStream, so the caller owns the stream and must keep
        /// it open for the whole call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PutNewStorage(FileStream stgFileStream)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCurrentStorageVersion()
        { return (0); }

        /// <summary>
        /// Reads the version from a supplied storage stream. It can be compared with
        /// GetCurrentStorageVersion before calling PutNewStorage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetNewStorageVersion(FileStream stgFileStream)
        { return (0); }
    }
}

/*
 * Loads the server's global objects from a compound storage file in the database folder, keeps
 * them in memory and exposes them as lists. Read opens the file as a compound storage. For each
 * named sub-storage, GetElements pairs a GOCollection with the matching Create factory to build
 * that kind's list. Initialize must run before the properties are used, since they dereference the
 * loaded object. After every load, the data types are handed to the core utility's action
 * converter. PutNewStorage reads a replacement completely before overwriting the file, and can
 * then notify every client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using NoahGlobalObjects;
using NoahServerLib;

namespace NoahServerCore
{
    public class GlobalObjectsManager : IDisposable
    {
        /// <summary>
        /// The storage file in the server's database folder (StgPath), and the storages in it:
        /// one a kind of global object, each with a GOCollection stream.
        /// </summary>
        internal const string StorageFileName = "GlobalObjects.stg";
        internal const string StgVersionStorage = "StgVersion";
        internal const string ActionCategoriesStorage = "ActionCategories";
        internal const string DataTypesStorage = "DataTypes";
        internal const string ManufacturersStorage = "Manufacturers";
        internal const string ModuleCategoriesStorage = "ModuleCategories";
        internal const string ProtocolsStorage = "Protocols";

        /// <summary>
        /// The event the clients get when a new storage was put in; its parameter is the new
        /// version.
        /// </summary>
        public const int GlobalObjectsUpdatedEvent = 1;

        /// <summary>
        /// Null until Initialize or PutNewStorage completes, and null again after Dispose. Reading
        /// a property at those times throws NullReferenceException.
        /// </summary>
        NoahGlobalObjects.NoahGlobalObjects serverGlobalObjects = null;
        readonly NotificationManager notificationManager;

        /// <summary>
        /// Without a notification manager, PutNewStorage replaces the storage but notifies no
        /// client.
        /// </summary>
        public GlobalObjectsManager(NotificationManager notificationManager = null)
        {
            this.notificationManager = notificationManager;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // INITIALIZE

        public void Initialize()
        {
            // A missing file throws FileNotFoundException before the field is assigned, so the
            // previously loaded objects stay in place. The file is closed before the data types
            // are handed on.
            using (var stgFileStream = new FileStream(StorageFilePath, FileMode.Open, FileAccess.Read))
                serverGlobalObjects = Read(stgFileStream);
            SetDataTypesInCoreUtil();
        }

        void SetDataTypesInCoreUtil()
        {
            // Maps each global data type to a converter data type with the same code and formats,
            // and passes the resulting list to the server action converter.
            CoreHelper.ServerActionConverter.SetDataTypes(serverGlobalObjects.DataTypes.ConvertAll(dataType =>
                new PRIVEVEX.Noah.CommonUtil.CDataType { Code = dataType.Code, Formats = dataType.Formats }));
            // the converters for them: loaded again from the plug-in folder, handed to the host
            CommonUtil.ActionConverterHost.Instance.PlugInFolder = CommonUtil.ActionConverterHost.Instance.PlugInFolder;
        }

        static string StorageFilePath
        {
            // Computed again on every access from the current server settings, so each read or
            // write uses the database folder configured at that moment.
            get { return Path.Combine(CoreUtil.ServerSettings.Instance.GetNoahDatabaseFolder(), StorageFileName); }
        }

        /// <summary>
        /// Reads the global objects of a storage file; a file that is not a compound file, or
        /// lacks a storage, throws.
        /// </summary>
        static NoahGlobalObjects.NoahGlobalObjects Read(Stream stgFileStream)
        {
            // Rewinds the stream so that one a caller has already moved, such as the stream given
            // to GetNewStorageVersion, is read from its first byte.
            stgFileStream.Position = 0;
            // The compound storage is disposed once the object is built, so every collection is
            // read into a list inside this block.
            using (CompoundFileStorage stg = CompoundFileStorage.Open(stgFileStream))
            {
                // Version comes from the first record of the StgVersion collection; if that
                // collection is empty, the indexer throws ArgumentOutOfRangeException. The
                // collections are read in the order listed, each from its own sub-storage.
                return new NoahGlobalObjects.NoahGlobalObjects
                {
                    Version = GetElements(stg, StgVersionStorage, new CreateStgVersion())[0].Version,
                    ActionCategories = GetElements(stg, ActionCategoriesStorage, new CreateActionCategory()),
                    DataTypes = GetElements(stg, DataTypesStorage, new CreateDataType()),
                    Manufacturers = GetElements(stg, ManufacturersStorage, new CreateManufacturer()),
                    ModuleCategories = GetElements(stg, ModuleCategoriesStorage, new CreateModuleCategory()),
                    Protocols = GetElements(stg, ProtocolsStorage, new CreateProtocol())
                };
            }
        }

        /// <summary>
        /// Opens the named sub-storage read-only and exclusive, lets GOCollection read the count
        /// and records, and returns them in stream order. A count of zero gives an empty list.
        /// </summary>
        static List<T> GetElements<T>(IStorage stg, string name, ICreateObjectFromStream<T> factory) where T : new()
        {
            IStorage collectionStg;
            stg.OpenStorage(name, null, CompoundFileStorage.STGM_READ | CompoundFileStorage.STGM_SHARE_EXCLUSIVE, IntPtr.Zero, 0, out collectionStg);
            var collection = new GOCollection();
            collection.Initialize(collectionStg);
            var objs = new List<T>();
            collection.GetElements(objs, factory);
            return objs;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // PROPERTIES

        public int GlobobVersion { get { return serverGlobalObjects.Version; } }
        public List<ActionCategory> ActionCategories { get { return serverGlobalObjects.ActionCategories; } }
        public List<DataType> DataTypes { get { return serverGlobalObjects.DataTypes; } }
        public List<Manufacturer> Manufacturers { get { return serverGlobalObjects.Manufacturers; } }
        public List<ModuleCategory> ModuleCategories { get { return serverGlobalObjects.ModuleCategories; } }
        public List<Protocol> Protocols { get { return serverGlobalObjects.Protocols; } }

        /////////////////////////////////////////////////////////////////////////////////
        // METHODS

        /// <summary>
        /// Reads the new storage (a file that is not one throws and changes nothing), makes it the
        /// server's storage file and its global objects, and tells the clients.
        /// </summary>
        public void PutNewStorage(FileStream stgFileStream, bool SendNotificationIfUpdated = true)
        {
            // Reading comes first, so a storage that cannot be parsed throws before the server's
            // file or its in-memory objects change.
            NoahGlobalObjects.NoahGlobalObjects newGlobalObjects = Read(stgFileStream);

            // Read left the stream at a later position; rewinding makes CopyTo copy the whole file
            // rather than only what follows that position.
            stgFileStream.Position = 0;
            // FileMode.Create truncates an existing file, so the new storage replaces the old one
            // byte for byte.
            using (var stgFile = new FileStream(StorageFilePath, FileMode.Create, FileAccess.Write))
                stgFileStream.CopyTo(stgFile);
            // The in-memory objects are switched only after the file is written. Only then do the
            // converters receive the new data types.
            serverGlobalObjects = newGlobalObjects;
            SetDataTypesInCoreUtil();
            NoahLogger.log.InfoFormat("GlobalObjectsManager.PutNewStorage(): version {0}", newGlobalObjects.Version);

            // Passing false leaves the clients unnotified. The event parameter is the version as
            // decimal text; version 12, for example, is sent as "12".
            if (SendNotificationIfUpdated && notificationManager != null)
                notificationManager.NotifyAllClients(new NotifyEventArgs(GlobalObjectsUpdatedEvent, newGlobalObjects.Version.ToString()));
        }

        public void PutNewStorage(string filename, bool SendNotificationIfUpdated = true)
        {
            // The file stays open through the whole replacement, so the bytes copied are the ones
            // that were read.
            using (var stgFileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                PutNewStorage(stgFileStream, SendNotificationIfUpdated);
        }

        public int GetCurrentStorageVersion()
        {
            // Reads the file on disk instead of the cached Version, so this works even before
            // Initialize has run.
            using (var stgFileStream = new FileStream(StorageFilePath, FileMode.Open, FileAccess.Read))
                return Read(stgFileStream).Version;
        }

        public int GetNewStorageVersion(FileStream stgFileStream)
        {
            // Parses every collection, not just the version, so a storage with an unreadable
            // collection throws here as well. The caller's stream is left open.
            return Read(stgFileStream).Version;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // CLEANUP METHODS

        void InternalDispose(bool disposing)
        {
            // Only the reference to the loaded objects is dropped; afterwards every property
            // throws NullReferenceException.
            if (disposing)
                serverGlobalObjects = null;
        }

        public void Dispose()
        {
            InternalDispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

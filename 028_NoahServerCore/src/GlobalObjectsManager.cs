using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using NoahGlobalObjects;
using NoahServerLib;
using LogManager;

namespace NoahServerCore
{
    /// <summary>
    /// Exposes the shared reference data as lists and implements IDisposable, so owners should
    /// dispose it.
    /// </summary>
    public class GlobalObjectsManager : IDisposable
    {
        NoahGlobalObjects serverGlobalObjects = null;

        /////////////////////////////////////////////////////////////////////////////////
        // INITIALIZE

        public void Initialize()
        {
        }

        void SetDataTypesInCoreUtil()
        {
        }

        /////////////////////////////////////////////////////////////////////////////////
        // PROPERTIES

        public int GlobobVersion { get { return 0; } }
        /// <summary>
        /// Each list getter returns null as shown, so callers must not assume a list.
        /// </summary>
        public List<ActionCategory> ActionCategories { get { return null; } }
        public List<DataType> DataTypes { get { return null; } }
        public List<Manufacturer> Manufacturers { get { return null; } }
        public List<ModuleCategory> ModuleCategories { get { return null; } }
        public List<Protocol> Protocols { get { return null; } }

        /////////////////////////////////////////////////////////////////////////////////
        // METHODS

        public void PutNewStorage(FileStream stgFileStream, bool SendNotificationIfUpdated = true)
        {
        }

        /// <summary>
        /// Same as the FileStream overload but takes a path; both default SendNotificationIfUpdated
        /// to true.
        /// </summary>
        public void PutNewStorage(string filename, bool SendNotificationIfUpdated = true)
        {
        }

        public int GetCurrentStorageVersion()
        {
            return 0;
        }

        /// <summary>
        /// Takes the candidate file's stream, apart from GetCurrentStorageVersion, which takes no
        /// argument.
        /// </summary>
        public int GetNewStorageVersion(FileStream stgFileStream)
        {
            return 0;
        }

        /////////////////////////////////////////////////////////////////////////////////
        // CLEANUP METHODS

        void InternalDispose(bool disposing)
        {
        }

        public void Dispose()
        {
        }
    }
}

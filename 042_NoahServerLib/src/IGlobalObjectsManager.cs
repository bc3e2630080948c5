/*
 * Declares what the server exposes of its global objects: a version number, five lists split by
 * kind, and three storage operations, two of which take the new storage as an open FileStream.
 */
using System.Collections.Generic;
using System.IO;
using NoahGlobalObjects;

namespace NoahServerLib
{
    /// <summary>
    /// The global objects of the server's storage, and the storage's replacement.
    /// </summary>
    public interface IGlobalObjectsManager
    {
        int GlobobVersion { get; }

        List<ActionCategory> ActionCategories { get; }

        List<DataType> DataTypes { get; }

        List<Manufacturer> Manufacturers { get; }

        List<ModuleCategory> ModuleCategories { get; }

        List<Protocol> Protocols { get; }

        void PutNewStorage( FileStream stgFileStream );

        int GetCurrentStorageVersion();

        int GetNewStorageVersion( FileStream stgFileStream );
    }
}

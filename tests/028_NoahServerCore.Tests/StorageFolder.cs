using System;
using System.IO;
using NoahGlobalObjects;
using NoahServerCore;
using Privevex.Utility;

[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace NoahServerCore.Tests
{
    /// <summary>
    /// A fresh working directory with the server's (empty) settings file and, if asked, the
    /// storage file the server ships; the global objects storage is read from there.
    /// </summary>
    public class StorageFolder : IDisposable
    {
        readonly string oldDirectory = Environment.CurrentDirectory;
        public readonly string Dir = Path.Combine( Path.GetTempPath(), "NoahServerCoreTests", Guid.NewGuid().ToString() );

        public StorageFolder( bool withShippedStorage = true )
        {
            Directory.CreateDirectory( Dir );
            File.WriteAllText( Path.Combine( Dir, SettingsCollection.SERVER_9_100_SETTINGS_FILENAME ), "" );
            if( withShippedStorage )
                File.Copy( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "GlobalObjects.stg" ), Path.Combine( Dir, "GlobalObjects.stg" ) );
            Environment.CurrentDirectory = Dir;
        }

        /// <summary>
        /// Writes a storage of the given version with one protocol, and returns its path.
        /// </summary>
        public string WriteStorage( int version, string protocolName )
        {
            var globalObjects = new NoahGlobalObjects.NoahGlobalObjects { Version = version };
            globalObjects.DataTypes.Add( new DataType { Code = 1, Name = "Audiogram", Formats = new short[] { 500, 502 } } );
            globalObjects.Protocols.Add( new Protocol { Code = 9, Name = protocolName } );
            string fileName = Path.Combine( Dir, "new" + version + ".stg" );
            GlobalObjectsStorageWriter.Write( fileName, globalObjects );
            return fileName;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete( Dir, true );
        }
    }
}

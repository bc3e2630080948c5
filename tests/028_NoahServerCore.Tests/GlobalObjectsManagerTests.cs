/*
 * Tests that load the global objects storage from the folder StorageFolder makes current, replace
 * it with a newly written or a malformed file, and check the manager's version, its collections,
 * the data types ServerActionConverter accepts and the notice sent to connected clients. xUnit
 * builds a new class instance for each test, so each test gets its own folder, and Dispose deletes
 * it again. A manager created later in the same test reads whatever storage file that folder holds
 * by then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreHelper;
using NoahServerLib;
using Xunit;

namespace NoahServerCore.Tests
{
    public class GlobalObjectsManagerTests : IDisposable
    {
        readonly StorageFolder folder = new StorageFolder();

        public void Dispose()
        {
            folder.Dispose();
        }

        /// <summary>
        /// Keeps every notification passed to it, so a test can check what the notification manager
        /// sent to this connection.
        /// </summary>
        class Client : INoahClient
        {
            public readonly List<NotifyEventArgs> Events = new List<NotifyEventArgs>();

            public void Notify( NotifyEventArgs args )
            {
                Events.Add( args );
            }
        }

        [Fact]
        public void ShippedStorageGivesTheGlobalObjects()
        {
            var manager = new GlobalObjectsManager();
            manager.Initialize();

            // Both the loaded objects and the storage file itself are expected to be at version 1.
            Assert.Equal( 1, manager.GlobobVersion );
            Assert.Equal( 1, manager.GetCurrentStorageVersion() );
            Assert.Equal( new[] { "Audiometric", "Fitting", "Other" }, manager.ActionCategories.Select( c => c.Name ) );
            Assert.Equal( 3, manager.ModuleCategories.Count );
            Assert.Equal( "Wireless", manager.Protocols.Single( p => p.Code == 3 ).Name );
            Assert.Equal( new short[] { 100, 500, 501 }, manager.DataTypes.Single( d => d.Code == 15 ).Formats );
            Assert.Contains( manager.Manufacturers, m => m.Id == 2 && m.Name == "Acme Hearing" );
            // The data types reach the server's action converter.
            Assert.True( ServerActionConverter.IsLegalDataType( 15, 501 ) );
            // Format 502 is not among the three formats listed for data type 15, so it is refused.
            Assert.False( ServerActionConverter.IsLegalDataType( 15, 502 ) );
        }

        [Fact]
        public void NewStorageReplacesTheFileAndTheClientsAreTold()
        {
            var connections = new ConnectionManager();
            var client = new Client();
            // The client is connected on the same ConnectionManager the notification manager is
            // built over, so the update notice raised by PutNewStorage reaches it.
            connections.Connect( new ConnectedClientInfo { ConnectionGuid = Guid.NewGuid() }, client );
            var manager = new GlobalObjectsManager( new NotificationManager( connections ) );
            manager.Initialize();
            // The version-2 file is written into the same folder with one protocol, named
            // Bluetooth, one data type (code 1, formats 500 and 502) and no action categories.
            string newStorage = folder.WriteStorage( 2, "Bluetooth" );

            // The stream is opened with the default FileShare.Read, which would block writing over
            // the file, so the using block closes it before PutNewStorage runs.
            using( var stgFileStream = new FileStream( newStorage, FileMode.Open, FileAccess.Read ) )
                Assert.Equal( 2, manager.GetNewStorageVersion( stgFileStream ) );
            manager.PutNewStorage( newStorage );

            Assert.Equal( 2, manager.GlobobVersion );
            Assert.Equal( "Bluetooth", manager.Protocols.Single().Name );
            Assert.Empty( manager.ActionCategories );
            // Data type 15 is absent from the new storage, so the converter's legal types were
            // replaced, not merged.
            Assert.False( ServerActionConverter.IsLegalDataType( 15, 501 ) );
            NotifyEventArgs args = client.Events.Single();
            Assert.Equal( GlobalObjectsManager.GlobalObjectsUpdatedEvent, args.EventType );
            // Param4 carries the new version as text.
            Assert.Equal( "2", args.Param4 );

            // The server's storage file is the new one now.
            var restarted = new GlobalObjectsManager();
            restarted.Initialize();
            Assert.Equal( 2, restarted.GlobobVersion );
        }

        [Fact]
        public void FileThatIsNotAStorageIsRefused()
        {
            var manager = new GlobalObjectsManager();
            manager.Initialize();
            string notAStorage = Path.Combine( folder.Dir, "notes.txt" );
            // The text mentions a version, but the file is not a compound storage.
            File.WriteAllText( notAStorage, "global objects, version 2" );

            Assert.ThrowsAny<Exception>( () => manager.PutNewStorage( notAStorage ) );

            // After the refused put, both the objects and the file stay at version 1 with the
            // three shipped protocols.
            Assert.Equal( 1, manager.GlobobVersion );
            Assert.Equal( 1, manager.GetCurrentStorageVersion() );
            Assert.Equal( 3, manager.Protocols.Count );
        }

        [Fact]
        public void StorageWhoseRecordsEndEarlyIsRefused()
        {
            var manager = new GlobalObjectsManager();
            manager.Initialize();
            // A storage whose version stream counts one record but holds none.
            string truncated = Path.Combine( folder.Dir, "truncated.stg" );
            using( CompoundFileStorage stg = CompoundFileStorage.Create( truncated ) )
            {
                IStorage versionStg;
                System.Runtime.InteropServices.ComTypes.IStream stream;
                stg.CreateStorage( GlobalObjectsManager.StgVersionStorage, 0, 0, 0, out versionStg );
                versionStg.CreateStream( GOCollection.StreamName, 0, 0, 0, out stream );
                // Writes only the four bytes of the Int32 value 1, so the stream ends right after
                // the count.
                stream.Write( BitConverter.GetBytes( 1 ), 4, IntPtr.Zero );
            }

            // Reading past the end must surface as EndOfStreamException, and the current storage
            // file must still be at version 1 afterwards.
            Assert.Throws<EndOfStreamException>( () => manager.PutNewStorage( truncated ) );
            Assert.Equal( 1, manager.GetCurrentStorageVersion() );
        }
    }
}

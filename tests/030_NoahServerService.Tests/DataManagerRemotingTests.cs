/*
 * Starts a cloud API server in this process with one registered client and secret, and creates a
 * patient there through a direct cloud client. It then runs the console server in a process of its
 * own, with its resource and authorization addresses and its key set to that cloud server. The
 * test puts a session and an action through the server's data manager over remoting. It checks the
 * data both through that data manager and directly at the cloud, and checks that a cloud error
 * reaches the remoting client.
 */
using System;
using System.Threading.Tasks;
using Noah.Cloud.App.ApiClient.Exceptions;
using NoahCloudAppApi;
using NoahDataObjects;
using NoahServerLib;
using Privevex.Utility;
using Xunit;
using Action = NoahDataObjects.Action;

namespace NoahServerService.Tests
{
    public class DataManagerRemotingTests
    {
        /// <summary>
        /// The same secret registers the client with the cloud server and becomes the console
        /// server's authorization key.
        /// </summary>
        const string Secret = "server-secret";
        const int CloudPort = 18446;

        /// <summary>
        /// The server in a process of its own signs in at the cloud API stand-in that its settings
        /// name; a client here gets its data manager over .NET Remoting and puts a session and an
        /// action with data through it; the cloud's refusal reaches the client.
        /// </summary>
        [Fact]
        public void ARemoteClientPutsASessionAndAnActionThroughTheServersDataManager()
        {
            using( var cloud = new CloudApiServer() )
            {
                cloud.AddClient( "NoahDatabaseCoreCloud", Secret, "server" );
                cloud.Start( "http://127.0.0.1:" + CloudPort + "/" );
                // A direct client with the same secret, used only to create the patient and to
                // check the action at the cloud.
                var local = new NoahDatabaseCoreCloud.NoahDatabaseCoreCloud( "http://127.0.0.1", CloudPort, Secret, "http://127.0.0.1", CloudPort );
                local.ConnectAsync().Wait();
                Patient patient = local.PutPatientAsync( new Patient { FirstName = "Remote", LastName = "Patient" } ).Result;

                ServerFixture.RunConsoleServer( ( server, port ) =>
                {
                    INoahDataManager dataManager = RemotingClient.ServerManager.NoahDataManager;
                    var session = new Session { m_intN_PatientID = patient.m_intN_PatientID };
                    // The session is passed by ref, so the id the server assigns comes back in it
                    // and can be used for the action.
                    dataManager.PutSession( ref session );
                    var action = new Action { SessionID = session.m_intN_SessionID, ModuleID = 301, DataType = 3 };
                    // Public data, private data and a fast view are sent in one call.
                    dataManager.PutAction( ref action, new byte[] { 1, 2 }, new byte[] { 3 }, true, new FastView { Format = FastView.DataFormat.Jpg, Data = new byte[] { 8 } }, false, null );

                    dataManager.GetActionData( action.ActionID, out byte[] publicData, out byte[] privateData );
                    Assert.Equal( new byte[] { 1, 2 }, publicData );
                    Assert.Equal( new byte[] { 3 }, privateData );
                    dataManager.GetFastView( action.ActionID, out FastView fastView );
                    Assert.Equal( new byte[] { 8 }, fastView.Data );
                    Assert.Equal( session.m_intN_SessionID, local.GetActionAsync( action.ActionID ).Result.SessionID );

                    // No patient exists with this id.
                    var ofNoPatient = new Session { m_intN_PatientID = 999999 };
                    var e = Assert.ThrowsAny<Exception>( () => dataManager.PutSession( ref ofNoPatient ) );
                    // The cloud's NotFound comes back as the inner exception of what the remoting
                    // call throws.
                    Assert.Equal( System.Net.HttpStatusCode.NotFound, Assert.IsType<NoahHttpException>( e.InnerException ).StatusCode );

                    server.StandardInput.WriteLine();
                    Assert.True( server.WaitForExit( 20000 ) );
                }, null,
                SettingsCollection.RESOURCESERVERBASEADDRESS, "http://127.0.0.1:" + CloudPort,
                SettingsCollection.AUTHORIZESERVERBASEADDRESS, "http://127.0.0.1:" + CloudPort,
                SettingsCollection.LOCALAUTHORIZESERVERKEY, Secret );
            }
        }
    }
}

using System;
using System.Net;
using System.Net.Http;
using Xunit;

namespace NoahServerService.Tests
{
    public class ConsoleModeTests
    {
        /// <summary>
        /// `mono NoahServerService.exe console` in a folder with the server's settings: it logs and
        /// serves on the port of the settings, and Enter stops it and frees the port.
        /// </summary>
        [Fact]
        public void ConsoleModeServesUntilEnter()
        {
            ServerFixture.RunConsoleServer( ( server, port ) =>
            {
                using( var client = new HttpClient() )
                using( HttpResponseMessage response = client.GetAsync( "http://localhost:" + port + "/api/server/initialized-state" ).Result )
                    Assert.Equal( HttpStatusCode.OK, response.StatusCode );

                server.StandardInput.WriteLine();
                Assert.True( server.WaitForExit( 20000 ) );
                string output = server.StandardOutput.ReadToEnd();
                Assert.Contains( "Starting as console server app.", output );
                // The log, to the console by NoahServerService.exe.config.
                Assert.Contains( "REST API server listening on http://localhost:" + port, output );
                Assert.False( ServerFixture.PortInUse( port ) );
            } );
        }

        /// <summary>
        /// What OnStop does: Dispose stops the REST API, frees the port and releases the mutex, so
        /// a host can start again.
        /// </summary>
        [Fact]
        public void DisposeStopsTheHostAndReleasesTheMutex()
        {
            var first = new ServerFixture();
            first.Dispose();
            Assert.False( ServerFixture.PortInUse( first.Port ) );

            new ServerFixture().Dispose();
            Assert.True( ServerHost.MutexAquired );
        }
    }
}

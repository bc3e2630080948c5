using System;
using System.Diagnostics;
using System.IO;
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
            string dir = Path.Combine( Path.GetTempPath(), "NoahServerServiceTests", Guid.NewGuid().ToString() );
            ushort port = ServerFixture.FreePort();
            ServerFixture.WriteSettings( dir, port );
            ServerFixture.CopyStorage( dir );
            var startInfo = new ProcessStartInfo( "mono", "\"" + Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "NoahServerService.exe" ) + "\" console" )
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            try
            {
                using( Process server = Process.Start( startInfo ) )
                {
                    try
                    {
                        ServerFixture.WaitUntilServing( port );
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
                    }
                    finally
                    {
                        if( !server.HasExited )
                            server.Kill();
                    }
                }
            }
            finally
            {
                Directory.Delete( dir, true );
            }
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

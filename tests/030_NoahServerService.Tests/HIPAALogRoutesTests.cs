/*
 * Starts a console server for each test, with HIPAA log settings that point at a fresh temp
 * folder, and drives the HIPAA log routes over HTTP. RunServer sets the logDir and client fields,
 * which Call, PostRecord and Page read, so these helpers work only inside the callback a test
 * passes to RunServer. The folder is deleted after every run, even when the test fails. The
 * records' days are read back through Days, so each assertion compares lists of day numbers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Privevex.Utility;
using Xunit;

namespace NoahServerService.Tests
{
    /// <summary>
    /// The api/hipaalog(ex) routes of the console server, its HIPAA log in a folder of the test's
    /// own as the settings name it.
    /// </summary>
    public class HIPAALogRoutesTests
    {
        static readonly HttpMethod Delete = HttpMethod.Delete, Get = HttpMethod.Get, Post = HttpMethod.Post;
        string logDir;
        HttpClient client;

        /// <summary>
        /// maxFileSizeKb and sizeCheckCounter are always passed as settings, 0 unless a test sets
        /// them. Only the archive test sets them.
        /// </summary>
        void RunServer( Action test, bool enabled = true, long maxFileSizeKb = 0, int sizeCheckCounter = 0 )
        {
            // A new Guid folder per run keeps one test's log and archive apart from another's.
            logDir = Path.Combine( Path.GetTempPath(), "NoahServerServiceTests", Guid.NewGuid().ToString() );
            try
            {
                ServerFixture.RunConsoleServer( ( server, port ) =>
                {
                    // The field takes the client so the helpers can reach it; it is disposed when
                    // the test returns.
                    using( client = new HttpClient { BaseAddress = new Uri( "http://localhost:" + port + "/" ) } )
                        test();
                }, null,
                SettingsCollection.HIPAALOGENABLED, enabled,
                SettingsCollection.HIPAALOGINTERFACE, Path.Combine( logDir, "HIPAALog.xml" ),
                SettingsCollection.HIPAALOGARCHIVEPATH, Path.Combine( logDir, "Archive" ),
                SettingsCollection.HIPAALOGMAXFILESIZEKB, maxFileSizeKb,
                SettingsCollection.HIPAALOGFILESIZECHECKCOUNTER, sizeCheckCounter );
            }
            finally
            {
                if( Directory.Exists( logDir ) )
                    Directory.Delete( logDir, true );
            }
        }

        JToken Call( HttpMethod method, string route, JToken body = null )
        {
            var request = new HttpRequestMessage( method, route );
            // A GET carries no body. Other methods send the JSON without formatting, or an empty
            // string when there is no body.
            if( method != Get )
                request.Content = new StringContent( body == null ? "" : body.ToString( Newtonsoft.Json.Formatting.None ), Encoding.UTF8, "application/json" );
            using( HttpResponseMessage response = client.SendAsync( request ).Result )
            {
                string text = response.Content.ReadAsStringAsync().Result;
                Assert.True( response.StatusCode == HttpStatusCode.OK, response.StatusCode + " " + text );
                // Every route tested here must answer OK with a JSON body; anything else fails the
                // assertion.
                return JToken.Parse( text );
            }
        }

        static DateTime Day( int day )
        {
            // Only the day varies between records, so Days can tell records apart by day alone.
            return new DateTime( 2026, 3, day, 9, 30, 0 );
        }

        bool PostRecord( int day, int patientId, string route = "api/hipaalog", string ev = "opened" )
        {
            // UserId is always 3, so a filter on user 3 matches every record.
            return (bool)Call( Post, route, new JObject { ["Time"] = Day( day ), ["UserId"] = 3, ["PatientId"] = patientId, ["Event"] = ev } );
        }

        JToken Page( string route, int pageNumber, int pageSize, JObject filter = null )
        {
            var request = new JObject { ["PageNumber"] = pageNumber, ["PageSize"] = pageSize };
            // The filter's fields join PageNumber and PageSize in one request object.
            if( filter != null )
                request.Merge( filter );
            return Call( Post, route, request );
        }

        static int[] Days( JToken page )
        {
            return page["Records"].Select( r => ( (DateTime)r["Time"] ).Day ).ToArray();
        }

        [Fact]
        public void RecordsArePostedReadInPagesAndDeletedBeforeADate()
        {
            RunServer( () =>
            {
                // Days 1 to 4 for patient 7 on the plain route, day 5 through hipaalogex, and day
                // 2 for patient 8.
                for( int day = 1; day <= 4; day++ )
                    Assert.True( PostRecord( day, 7 ) );
                Assert.True( PostRecord( 5, 7, "api/hipaalogex" ) );
                Assert.True( PostRecord( 2, 8 ) );

                var patient7 = new JObject { ["PatientId"] = 7 };
                JToken first = Page( "api/hipaalog/get-paged", 1, 3, patient7 );
                // Patient 7 has 5 records. A page size of 3 gives days 1,2,3 on page 1 and days
                // 4,5 on page 2.
                Assert.Equal( 5, (int)first["TotalCount"] );
                Assert.Equal( new[] { 1, 2, 3 }, Days( first ) );
                Assert.Equal( new[] { 4, 5 }, Days( Page( "api/hipaalog/get-paged", 2, 3, patient7 ) ) );
                // Days 2 to 4 for user 3 match day 2 twice (both patients) and day 3. A record at
                // exactly the ToDate is left out, so Distinct gives {2,3}.
                Assert.Equal( new[] { 2, 3 }, Days( Page( "api/hipaalog/get-paged", 1, 10, new JObject { ["FromDate"] = Day( 2 ), ["ToDate"] = Day( 4 ), ["UserId"] = 3 } ) ).Distinct() );

                // Records before day 3: day 1, and day 2 for both patients, make 3. The record at
                // exactly day 3 is kept.
                Assert.Equal( 3, (int)Call( Delete, "api/hipaalog?priorToDate=" + Day( 3 ).ToString( "s" ) ) );
                Assert.Equal( new[] { 3, 4, 5 }, Days( Page( "api/hipaalog/get-paged", 1, 10 ) ) );
                // The log reports 1 while enabled and 0 when disabled.
                Assert.Equal( 1, (short)Call( Get, "api/hipaalog/capabilities" ) );
            } );
        }

        /// <summary>
        /// Every third record checks the size: past 1 KB the log moves to the archive.
        /// </summary>
        [Fact]
        public void TheLogMovesToTheArchiveAtASizeCheckPastTheMaximumSize()
        {
            // 600 characters each, so two records already pass the 1 KB maximum.
            string longEvent = new string( 'e', 600 );
            RunServer( () =>
            {
                Assert.True( PostRecord( 1, 7, ev: longEvent ) );
                Assert.True( PostRecord( 2, 7, ev: longEvent ) );
                // Two records are past 1 KB, yet there is no archive: with a counter of 3, the
                // size is checked only at the third post.
                Assert.Empty( Call( Get, "api/hipaalog/archived-files" ) );
                Assert.True( PostRecord( 3, 7, ev: longEvent ) );
                // This record goes into the new log after the move.
                Assert.True( PostRecord( 4, 7 ) );

                string file = (string)Call( Get, "api/hipaalog/archived-files" ).Single();
                Assert.StartsWith( "HIPAALog_", file );
                Assert.Equal( new[] { 4 }, Days( Page( "api/hipaalog/get-paged", 1, 10 ) ) );
                // Days 1 and 2 of the archive are before day 3.
                Assert.Equal( 2, (int)Call( Get, "api/hipaalog/archived/count?priorToDate=" + Day( 3 ).ToString( "s" ) ) );
                // Page 2 of size 2 over the 3 archived records holds only the third, day 3.
                JToken archived = Page( "api/hipaalog/archived/get-paged", 2, 2, new JObject { ["FileName"] = file } );
                Assert.Equal( 3, (int)archived["TotalCount"] );
                Assert.Equal( new[] { 3 }, Days( archived ) );
                Assert.Equal( longEvent, (string)archived["Records"][0]["Event"] );

                // Deleting before day 4 removes all 3 archived records, and with them the archive
                // file; day 4 in the current log stays.
                Assert.Equal( 3, (int)Call( Delete, "api/hipaalog?priorToDate=" + Day( 4 ).ToString( "s" ) ) );
                Assert.Empty( Call( Get, "api/hipaalog/archived-files" ) );
            }, maxFileSizeKb: 1, sizeCheckCounter: 3 );
        }

        [Fact]
        public void ABackupRestoresTheLogAsItWas()
        {
            RunServer( () =>
            {
                PostRecord( 1, 7 );
                PostRecord( 2, 7 );
                // The backup folder is posted as a JSON string; the reply is the backup file's
                // path.
                string backup = (string)Call( Post, "api/hipaalog/backup", Path.Combine( logDir, "Backups" ) );
                Assert.True( File.Exists( backup ) );
                // Records of days 1 and 2 are both before day 28, so the log is emptied.
                Assert.Equal( 2, (int)Call( Delete, "api/hipaalog?priorToDate=" + Day( 28 ).ToString( "s" ) ) );
                Assert.Equal( 0, (int)Page( "api/hipaalog/get-paged", 1, 10 )["TotalCount"] );

                // Restoring answers with the log's own path and brings both records back.
                Assert.Equal( Path.Combine( logDir, "HIPAALog.xml" ), (string)Call( Post, "api/hipaalog/restore-from-backup", backup ) );
                Assert.Equal( new[] { 1, 2 }, Days( Page( "api/hipaalog/get-paged", 1, 10 ) ) );

                // A backup that is not there: the error model, and the log stays.
                var request = new HttpRequestMessage( Post, "api/hipaalog/restore-from-backup" ) { Content = new StringContent( "\"" + backup + ".none\"", Encoding.UTF8, "application/json" ) };
                using( HttpResponseMessage response = client.SendAsync( request ).Result )
                    Assert.Equal( HttpStatusCode.BadRequest, response.StatusCode );
                Assert.Equal( 2, (int)Page( "api/hipaalog/get-paged", 1, 10 )["TotalCount"] );
            } );
        }

        /// <summary>
        /// Disabled in the settings: the posts answer false and write nothing, and the log reports
        /// no recording.
        /// </summary>
        [Fact]
        public void ADisabledLogWritesNothing()
        {
            RunServer( () =>
            {
                // Both routes answer false.
                Assert.False( PostRecord( 1, 7 ) );
                Assert.False( PostRecord( 1, 7, "api/hipaalogex" ) );
                Assert.Equal( 0, (short)Call( Get, "api/hipaalog/capabilities" ) );
                Assert.Equal( 0, (int)Page( "api/hipaalog/get-paged", 1, 10 )["TotalCount"] );
                // No log file is created while disabled.
                Assert.False( File.Exists( Path.Combine( logDir, "HIPAALog.xml" ) ) );
            }, enabled: false );
        }
    }
}

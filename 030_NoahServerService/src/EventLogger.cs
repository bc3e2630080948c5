/*
 * Holds two shared EventLog writers under the Application log, one for the "NoahServer" source and
 * one for "NoahClient". A static constructor builds both once, and two read-only properties hand
 * them out.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace NoahServerService
{
    class EventLogger
    {
        static EventLog noahServerEventLog = null;
        static EventLog noahClientEventLog = null;

        /// <summary>
        /// Runs once, before either property is first read. Each source is registered only when it
        /// is absent, and is then bound to its writer.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        static EventLogger()
        {
            if( !EventLog.SourceExists( "NoahServer" ) )
                EventLog.CreateEventSource( "NoahServer", "Application" );

            noahServerEventLog = new EventLog();
            noahServerEventLog.Source = "NoahServer";
            
            if( !EventLog.SourceExists( "NoahClient" ) )
                EventLog.CreateEventSource( "NoahClient", "Application" );

            noahClientEventLog = new EventLog();
            noahClientEventLog.Source = "NoahClient";
        }

        public static EventLog NoahServerEventLog
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return noahServerEventLog;
            }
        }

        public static EventLog NoahClientEventLog
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return noahClientEventLog;
            }
        }
    }
}

using System;
using System.IO;
using CoreUtil;
using Privevex.Utility;

namespace NoahServerLib
{
    /// <summary>
    /// The server's service name, REST API port and protocol, read from the server's settings file
    /// (ServerSettings' file and folder); a key that is not there, or a file that cannot be read,
    /// gives the default. A port set here takes the place of the stored one.
    /// </summary>
    public static class ServerPrefs
    {
        public const string SERVERSERVICENAME = "ServerServiceName";
        public const string SERVERPORTNUMBER = "ServerPortNumber";
        public const string HOSTPROTOCOL = "HostProtocol";

        private static ushort? serverPortNumber;

        public static string ServerServiceName
        {
            get { return (string)Read( SERVERSERVICENAME, "NoahServer" ); }
        }

        public static ushort ServerPortNumber
        {
            get { return serverPortNumber ?? Convert.ToUInt16( Read( SERVERPORTNUMBER, (ushort)8086 ) ); }
            set { serverPortNumber = value; }
        }

        public static string HostProtocol
        {
            get { return (string)Read( HOSTPROTOCOL, "https" ); }
        }

        private static object Read( string key, object defaultValue )
        {
            try
            {
                var settings = new SettingsCollection();
                settings.Load( Path.Combine( ServerSettings.Instance.SettingsPath, ServerSettings.Instance.SettingsFileName ) );
                return settings.Read( key, defaultValue ) ?? defaultValue;
            }
            catch( Exception ex )
            {
                NoahLogger.log.DebugFormat( "ServerPrefs.Read({0}): {1}", key, ex.Message );
                return defaultValue;
            }
        }
    }
}

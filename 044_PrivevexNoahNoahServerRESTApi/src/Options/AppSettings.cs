using System;
using System.IO;
using CoreUtil;
using Privevex.Utility;

namespace Privevex.Noah.NoahServerRESTApi.Options
{
    /// <summary>
    /// Settings of the REST API: the addresses of the services it calls, read from the server's
    /// settings file (ServerSettings' file and folder) on each use; a key that is not there, or a
    /// file that cannot be read, gives the default.
    /// </summary>
    public class AppSettings
    {
        public const string MICROSERVICESADDRESS = "MicroServicesAddress";
        public const string FILESERVICEADDRESS = "FileServiceAddress";

        /// <summary>
        /// The micro services that keep the dashboard's alert rules and their history.
        /// </summary>
        public static Uri MicroServicesAddress
        {
            get { return Read( MICROSERVICESADDRESS, "http://localhost:8087/" ); }
        }

        /// <summary>
        /// The file service that keeps the dashboard groups' actions.
        /// </summary>
        public static Uri FileServiceAddress
        {
            get { return Read( FILESERVICEADDRESS, "http://localhost:8087/" ); }
        }

        private static Uri Read( string key, string defaultValue )
        {
            string address = defaultValue;
            try
            {
                var settings = new SettingsCollection();
                settings.Load( Path.Combine( ServerSettings.Instance.SettingsPath, ServerSettings.Instance.SettingsFileName ) );
                address = settings.Read( key, defaultValue ) as string ?? defaultValue;
            }
            catch( Exception )
            {
            }
            return new Uri( address.EndsWith( "/" ) ? address : address + "/" );
        }
    }
}

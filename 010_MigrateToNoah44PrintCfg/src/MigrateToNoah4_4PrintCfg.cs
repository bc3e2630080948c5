/*
 * Copies each scope's print configuration string out of the configuration store and into every
 * manufacturer's data, going through a business API whose requests are handled in this process
 * rather than by the running server. With the -q switch, Main sets up logging and calls the
 * parameterless Migrate. That call stops the run unless both services are stopped, builds the
 * in-process handler, and then walks the global scope and each integration scope. For each scope
 * it reads the value, removes any old copy held in manufacturer data and writes the value again.
 * Log writes to the console and to log4net, as the Quiet and Logging switches allow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

using Privevex.Noah;
using Privevex.Noah.BusinessAPI;

using log4net;
using log4net.Config;
using System.ServiceProcess;

using System.Windows.Media.Imaging;

using System.Resources;
using Privevex.Noah.InternalComponents;

namespace MigrateToNoah4_4PrintCfg
{
    internal class MigrateToNoah4_4PrintCfg
    {
        static bool Logging = true;
        static bool Quiet = false;

        public static ILog Logger;

        static void InitLogging()
        {
            XmlConfigurator.Configure();
            Logger = LogManager.GetLogger("Migrator");

            Logger.Info("started migrator " + DateTime.Now);
        }

        /// <summary>
        /// Formats with String.Format rules, so Format must not hold stray braces. Any error from
        /// the log4net write is swallowed, so a logging failure never stops the migration.
        /// </summary>
        static void Log(string Format, params object[] oa)
        {
            if (!Quiet)
            {
                Console.WriteLine(Format, oa);
            }
            if (Logging)
            {
                try
                {
                    Logger.Info(String.Format(Format, oa));
                }
                catch { };
            }
        }

        /// <summary>
        /// The global scope is picked by the fixed name "config.default", and any other name is
        /// read as an integration scope. A non-empty value found by name is returned at once.
        /// Otherwise the property is looked up again with the found property's Level. The result is
        /// String.Empty when no property exists.
        /// </summary>
        static string GetConfigurationString(BusinessAPI bs, string scope, string property)
        {
            NoahConfigurationProperty prop;

            NoahConfiguration NConf;
            if (scope == "config.default")
            {
                NConf = bs.GetNoahConfiguration();
            }
            else
            {
                NConf = bs.GetIntegrationConfiguration(scope);
            }

            prop = NConf.GetPropertyByName(property);

            if (prop != null)
            {
                if (prop.Value != String.Empty)
                {
                    return prop.Value;
                }
            }

            // This lookup runs only when the first one found a property with an empty value. A
            // null property stays null, so the method returns String.Empty.
            prop = prop != null ? NConf.GetPropertyByName(property, prop.Level) : null;
            if (prop != null)
            {
                return prop.Value;
            }

            return String.Empty;
        }

        /// <summary>
        /// Does nothing when the scope holds no print configuration. After a removal, Commit is
        /// needed for the change to persist.
        /// </summary>
        public static void DeleteExistingConfiguration(BusinessAPI bs, string scope)
        {
            // Takes the accessor for ID -1 as it stands; nothing here sets out what that ID
            // selects.
            ManufacturerDataAccessor mda = (ManufacturerDataAccessor)bs.VisitBrowser.GetManufacturerDataAccessor(-1);

            if (scope == "config.default")
            {
                if (mda.HasManufacturerConfiguration("MDPRINTCONFIG"))
                {
                    Log("removing old configuration from global scope");
                    PrintManufacturerDataAccess prda = new PrintManufacturerDataAccess(bs);
                    mda.RemoveManufacturerConfiguration("MDPRINTCONFIG", prda);

                    mda.Commit();
                }
            }
            else
            {
                if (mda.HasIntegrationConfiguration("MDPRINTCONFIG", scope))
                {
                    Log("removing old configuration from "+scope+" scope");
                    PrintManufacturerDataAccess prda = new PrintManufacturerDataAccess(bs);
                    mda.RemoveIntegrationConfiguration("MDPRINTCONFIG", scope,prda);
                    mda.Commit();
                }
            }
        }

        /// <summary>
        /// Returns null for a null buffer. With OnLoad caching, the whole stream is read during
        /// EndInit, so the image no longer needs the stream afterwards. Freeze makes the image
        /// read-only, so it can be used from other threads.
        /// </summary>
        public static BitmapImage ImageFromBuffer(byte[] bytes)
        {
            if (bytes != null)
            {
                MemoryStream stream = new MemoryStream(bytes);
                BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
            else
            {
                return null;
            }
        }

        private static void ServicesRunning()
        {
            ServiceController sc1 = new ServiceController("Privevex Business Server 4.4");
            ServiceController sc2 = new ServiceController("Privevex LPS 4.4");

            // Any state other than Stopped counts as running, including pending states. The
            // process then exits with code 0 and migrates nothing.
            if (sc1.Status != ServiceControllerStatus.Stopped || sc2.Status != ServiceControllerStatus.Stopped)
            {
                Console.WriteLine("Stop Privevex Business Server 4.4 and Privevex LPS 4.4 services and try again");
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// The connection the business API's requests travel to the Noah server over.
        /// </summary>
        internal static NoahDataWrapperHandler Server;

        /// <summary>
        /// The order matters: the service check must come first, so the business server isn't
        /// running while this process builds its own handler over the same database.
        /// </summary>
        private static void Migrate()
        {
            ServicesRunning();
            Server = CreateServer();
            Migrate(new BusinessAPI(Server));
        }

        /// <summary>
        /// The business server is stopped, so its handler of the business API's requests runs in
        /// this process, over the database interface that the server's settings (in the working
        /// directory) name: the assembly ManagedDatabaseInterface, its data manager signed in at
        /// the settings' cloud addresses as the server signs in.
        /// </summary>
        internal static NoahDataWrapperHandler CreateServer()
        {
            CoreUtil.ServerSettings settings = CoreUtil.ServerSettings.Instance;
            Assembly dbInterface = Assembly.LoadFrom(settings.ManagedDatabaseInterface);
            Type dataManagerType = dbInterface.GetType(typeof(NoahDatabaseCoreCloud.NoahDatabaseCoreCloud).FullName, true);
            Uri api = new Uri(settings.ResourceServerBaseAddres);
            Uri idp = new Uri(settings.AuthorizeServerBaseAddress);
            NoahDatabaseCoreCloud.NoahDatabaseCoreCloud dataManager = (NoahDatabaseCoreCloud.NoahDatabaseCoreCloud)Activator.CreateInstance(dataManagerType,
                api.GetLeftPart(UriPartial.Scheme) + api.Host, api.Port, settings.LocalAuthorizeServerKey ?? "", idp.GetLeftPart(UriPartial.Scheme) + idp.Host, idp.Port);
            // Blocks until the asynchronous connect finishes, so the handler is only built over a
            // connected data manager.
            dataManager.ConnectAsync().GetAwaiter().GetResult();
            Log("database interface {0}", settings.ManagedDatabaseInterface);

            NoahServerCore.ConnectionManager connections = new NoahServerCore.ConnectionManager();
            NoahServerCore.NoahServerSideManager handler = new NoahServerCore.NoahServerSideManager(dataManager, connections, new NoahServerCore.NotificationManager(connections));
            // Each business API request passes its wrapper by reference to the server-side
            // manager, together with Guid.Empty.
            return (ref object noahDataWrapper) => handler.HandleNoahDataWrapper(ref noahDataWrapper, Guid.Empty);
        }

        /// <summary>
        /// Moves the print configuration of the global scope and of each integration from the
        /// configuration into every manufacturer's data, replacing what that scope held there. A
        /// scope whose configuration has no value is left as it is.
        /// </summary>
        internal static void Migrate(BusinessAPI bs)
        {
            // The global scope is always handled first, then each integration in the order
            // GetIntegrationNames returns them.
            List<string> scopes = new List<string> { "config.default" };
            scopes.AddRange(bs.GetIntegrationNames());

            PrintManufacturerDataAccess prda = new PrintManufacturerDataAccess(bs);
            foreach (string scope in scopes)
            {
                string cfg = GetConfigurationString(bs, scope, "MDPRINTCONFIG");
                if (cfg == String.Empty)
                {
                    Log("no print configuration in {0} scope", scope);
                    continue;
                }

                // The old copy is removed before writing, so a scope that has a value ends up
                // holding only the migrated one.
                DeleteExistingConfiguration(bs, scope);

                // An integration's value is stored under a key that IntegrationKey builds from the
                // property name and the scope. The global value uses the bare property name.
                string key = scope == "config.default" ? "MDPRINTCONFIG" : ManufacturerDataAccessor.IntegrationKey("MDPRINTCONFIG", scope);
                foreach (Manufacturer m in bs.VisitBrowser.GetManufacturers())
                {
                    // Every manufacturer gets the same UTF-8 bytes. Each PutData call saves that
                    // manufacturer separately.
                    prda.PutData(m.ID, key, Encoding.UTF8.GetBytes(cfg));
                }
                Log("migrated print configuration of {0} scope", scope);
            }
        }

        static void Main(string[] args)
        {
            // Switches are matched case-insensitively, and any other argument is ignored.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].ToLower() == "-q")
                {
                    Quiet = true;
                }
                if (args[i].ToLower() == "-nolog")
                {
                    Logging = false;
                }
            }

            // Logging has to be set up before the first Log call, because Log writes to Logger.
            if (Logging)
            {
                InitLogging();
            }

            // Migration runs only when -q is given. Without it, the run just prints the usage
            // lines.
            if (!Quiet)
            {
                Log("example usage:");
                Log("%prog%");
            }
            else
                Migrate();
        }
    }

}

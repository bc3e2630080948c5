/*
 * Answers the business API's commands in memory for the migration tests. Handle receives each
 * request as a NoahDataWrapper and answers by replacing the referenced object. Answers and saved
 * arguments pass through a BinaryFormatter round trip, so no reference is shared between the
 * tests' data and the code under test. SaveManufacturerConfig replaces a manufacturer's dictionary
 * and counts one save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Privevex.Noah;
using Privevex.Noah.BusinessAPI;

namespace MigrateToNoah4_4PrintCfg.Tests
{
    /// <summary>
    /// The server side of the business API's requests, over data the tests give it. Answers and
    /// saved arguments are copied, as they would be on their way over a connection.
    /// </summary>
    internal class TestServer
    {
        public readonly Dictionary<int, Dictionary<string, byte[]>> Manufacturers = new Dictionary<int, Dictionary<string, byte[]>>();
        public readonly Dictionary<string, NoahConfiguration> Integrations = new Dictionary<string, NoahConfiguration>();
        public NoahConfiguration Global = new NoahConfiguration();
        /// <summary>
        /// Counts SaveManufacturerConfig requests; tests use it to show when nothing was written.
        /// </summary>
        public int Saves;

        public BusinessAPI Api()
        {
            return new BusinessAPI(Handle);
        }

        /// <summary>
        /// The request comes in through `o` and the answer goes back by overwriting it.
        /// </summary>
        private void Handle(ref object o)
        {
            NoahDataWrapper w = (NoahDataWrapper)o;
            switch (w.Command)
            {
                case "GetNoahConfiguration": o = Copy(Global); break;
                // An integration name that was never added throws KeyNotFoundException.
                case "GetIntegrationConfiguration": o = Copy(Integrations[(string)w.Arguments[0]]); break;
                case "GetIntegrationNames": o = Integrations.Keys.ToArray(); break;
                case "GetUserName": o = "JD"; break;
                case "GetManufacturer":
                    int id = (int)w.Arguments[0];
                    // An unknown manufacturer is answered with null. The tests show that
                    // PrintManufacturerDataAccess then fails with "Could not locate Manufacturer
                    // #99".
                    o = Manufacturers.ContainsKey(id) ? Copy(Manufacturer(id)) : null;
                    break;
                case "GetManufacturers": o = Copy(Manufacturers.Keys.Select(Manufacturer).ToArray()); break;
                case "SaveManufacturerConfig":
                    // The argument is copied, so changes the caller makes after saving do not
                    // reach the stored data.
                    Manufacturers[(int)w.Arguments[0]] = Copy((ManufacturerConfiguration)w.Arguments[1]).Configurations;
                    Saves++;
                    o = null;
                    break;
            }
        }

        private Manufacturer Manufacturer(int id)
        {
            // A manufacturer set to null here produces a configuration whose Configurations is
            // null.
            return new Manufacturer { ID = id, Configuration = new ManufacturerConfiguration { Configurations = Manufacturers[id] } };
        }

        /// <summary>
        /// Makes a deep copy by serializing and deserializing, so every type passed in must be
        /// serializable.
        /// </summary>
        private static T Copy<T>(T o)
        {
            BinaryFormatter f = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            f.Serialize(ms, o);
            ms.Position = 0;
            return (T)f.Deserialize(ms);
        }

        /// <summary>
        /// Adds one MDPRINTCONFIG property per argument, with the argument's position as its level.
        /// ("&lt;acme/&gt;", "&lt;global/&gt;") gives level 0 "&lt;acme/&gt;" and level 1
        /// "&lt;global/&gt;"; no arguments gives no property.
        /// </summary>
        public static NoahConfiguration Configuration(params string[] valuesByLevel)
        {
            NoahConfiguration c = new NoahConfiguration();
            for (int level = 0; level < valuesByLevel.Length; level++)
            {
                c.Properties.Add(new NoahConfigurationProperty { Name = "MDPRINTCONFIG", Value = valuesByLevel[level], Level = level });
            }
            return c;
        }
    }
}

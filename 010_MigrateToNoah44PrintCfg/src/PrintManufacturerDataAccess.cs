/*
 * Implements IManufacturerDataAccess over the business API by editing each manufacturer's
 * configuration dictionary, which maps a key to a byte array. Each method looks up the
 * manufacturer by ID, changes or reads one key, and saves the manufacturer's configuration itself.
 * An unknown manufacturer ID raises a NoahException.
 */
using System.Collections.Generic;
using Privevex.Noah.InternalComponents;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah;


namespace MigrateToNoah4_4PrintCfg
{
    public class PrintManufacturerDataAccess : IManufacturerDataAccess
    {
        BusinessAPI _businessApi;

        public PrintManufacturerDataAccess(BusinessAPI businessApi)
        {
            _businessApi = businessApi;
        }

        /// <summary>
        /// Creates the dictionary when the manufacturer has none, overwrites any existing value
        /// under the key, then saves.
        /// </summary>
        public void PutData(int ManufacturerID, string Key, byte[] Configuration)
        {
            Manufacturer m = _businessApi.VisitBrowser.GetManufacturer(ManufacturerID);
            if (m != null)
            {
                ManufacturerConfiguration mc = m.GetManufacturerConfig();

                if (mc.Configurations == null)
                {
                    mc.Configurations = new Dictionary<string, byte[]>();
                    mc.Configurations[Key] = Configuration;
                }
                else
                {
                    mc.Configurations[Key] = Configuration;
                }

                m.SaveManufacturerConfig();

                return;
            }

            throw new NoahException("Could not locate Manufacturer #" + ManufacturerID);
        }

        /// <summary>
        /// Reads only; nothing is saved. There is no check that the key or the dictionary is
        /// present.
        /// </summary>
        public byte[] GetData(int ManufacturerID, string Key)
        {
            Manufacturer m = _businessApi.VisitBrowser.GetManufacturer(ManufacturerID);
            if (m != null)
            {
                return m.GetManufacturerConfig().Configurations[Key];
            }

            throw new NoahException("Could not locate Manufacturer #" + ManufacturerID);
        }

        /// <summary>
        /// Saves even when the key was missing. A manufacturer that had no dictionary is saved with
        /// an empty one.
        /// </summary>
        public void DeleteData(int ManufacturerID, string Key)
        {
            Manufacturer m = _businessApi.VisitBrowser.GetManufacturer(ManufacturerID);
            if (m != null)
            {
                ManufacturerConfiguration mc = m.GetManufacturerConfig();

                if (mc.Configurations == null)
                {
                    mc.Configurations = new Dictionary<string, byte[]>();
                }
                if (mc.Configurations.ContainsKey(Key))
                {
                    mc.Configurations.Remove(Key);
                }

                m.SaveManufacturerConfig();
                return;
            }

            throw new NoahException("Could not locate Manufacturer #" + ManufacturerID);
        }

        /// <summary>
        /// Hands back the business API's user name as the initials.
        /// </summary>
        string IManufacturerDataAccess.GetCurrentUserInitials()
        {
            return _businessApi.GetUserName();
        }
    }
}

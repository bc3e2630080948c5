using System.Collections.Generic;
using System.Linq;
using Privevex.Noah.InternalComponents;

namespace Privevex.Noah
{
    /// <summary>
    /// The named configurations in the data of one manufacturer, or of every manufacturer (ID -1),
    /// global or of one integration. Removals are collected and carried out by Commit, through the
    /// data access given with each.
    /// </summary>
    public class ManufacturerDataAccessor
    {
        private readonly VisitBrowser _visitBrowser;
        private readonly int _manufacturerID;
        private readonly List<KeyValuePair<string, IManufacturerDataAccess>> _removals = new List<KeyValuePair<string, IManufacturerDataAccess>>();

        public ManufacturerDataAccessor(VisitBrowser visitBrowser, int manufacturerID)
        {
            _visitBrowser = visitBrowser;
            _manufacturerID = manufacturerID;
        }

        /// <summary>
        /// The key an integration's configuration is stored under in the manufacturer data.
        /// </summary>
        public static string IntegrationKey(string key, string integrationName)
        {
            return key + "." + integrationName;
        }

        public bool HasManufacturerConfiguration(string key)
        {
            return Manufacturers().Any(m => m.GetManufacturerConfig().Configurations != null && m.GetManufacturerConfig().Configurations.ContainsKey(key));
        }

        public bool HasIntegrationConfiguration(string key, string integrationName)
        {
            return HasManufacturerConfiguration(IntegrationKey(key, integrationName));
        }

        public void RemoveManufacturerConfiguration(string key, IManufacturerDataAccess dataAccess)
        {
            _removals.Add(new KeyValuePair<string, IManufacturerDataAccess>(key, dataAccess));
        }

        public void RemoveIntegrationConfiguration(string key, string integrationName, IManufacturerDataAccess dataAccess)
        {
            RemoveManufacturerConfiguration(IntegrationKey(key, integrationName), dataAccess);
        }

        public void Commit()
        {
            foreach (Manufacturer m in Manufacturers())
            {
                foreach (KeyValuePair<string, IManufacturerDataAccess> removal in _removals)
                {
                    removal.Value.DeleteData(m.ID, removal.Key);
                }
            }
            _removals.Clear();
        }

        private IEnumerable<Manufacturer> Manufacturers()
        {
            if (_manufacturerID == -1)
            {
                return _visitBrowser.GetManufacturers();
            }
            Manufacturer m = _visitBrowser.GetManufacturer(_manufacturerID);
            return m == null ? new Manufacturer[0] : new[] { m };
        }
    }
}

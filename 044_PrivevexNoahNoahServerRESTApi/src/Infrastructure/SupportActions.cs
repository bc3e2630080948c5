using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using NoahServerLib;
using Privevex.Noah.NoahServerRESTApi.Mappers;
using Privevex.Noah.NoahServerRESTApi.Options;
using Privevex.Noah.NoahServerRESTModel;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    // The REST model, not 039's Privevex.Noah.Manufacturer of the enclosing namespace.
    using Manufacturer = Privevex.Noah.NoahServerRESTModel.Manufacturer;

    /// <summary>
    /// Manufacturers, their setups and the micro service rules behind the dashboard alerts.
    /// </summary>
    public class SupportActions
    {
        /// <summary>
        /// The data manager of the server core that the server started.
        /// </summary>
        internal static INoahDataManager DataManager
        {
            get
            {
                NoahServerCore.ServerCore core = NoahServerCore.ServerCore.Current;
                INoahDataManager dataManager = core == null ? null : core.ServerManager.NoahDataManager;
                if (dataManager == null)
                    throw new InvalidOperationException("The server has no data manager.");
                return dataManager;
            }
        }

        public List<Manufacturer> GetManufactures()
        {
            return ModelMapper.Map<List<NoahGlobalObjects.Manufacturer>, List<Manufacturer>>(DataManager.GetManufacturersAsync().GetAwaiter().GetResult());
        }

        /// <summary>
        /// The data manager stores the setups for every connection alike.
        /// </summary>
        public void SetupManufacturers(ManufacturerSetup[] setups, Guid connectionGuid)
        {
            DataManager.PutManufacturerSetupAsync(ModelMapper.Map<ManufacturerSetup[], NoahDataObjects.ManufacturerSetup[]>(setups)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// No keys (an empty key counts as none) answer all the manufacturer's setups.
        /// </summary>
        public List<ManufacturerSetup> GetManufacturerSetup(int manufacturerId, string[] keys)
        {
            keys = keys?.Where(k => !string.IsNullOrEmpty(k)).ToArray();
            return ModelMapper.Map<NoahDataObjects.ManufacturerSetup[], List<ManufacturerSetup>>(
                DataManager.GetManufacturerSetupAsync(manufacturerId, keys != null && keys.Length > 0 ? keys : null).GetAwaiter().GetResult());
        }

        public string[] GetManufacturerSettingsKeys(int manufacturerId)
        {
            return DataManager.GetManufacturerSetupKeysAsync(manufacturerId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Stores a rule row (the rule and one subscriber) in the micro services; a rule without
        /// an id gets a new one.
        /// </summary>
        public void CreateMicroServiceRule(NoahMicroServiceRule rule)
        {
            if (rule.Task.Guid == Guid.Empty)
                rule.Task.Guid = Guid.NewGuid();
            using (var service = new ServiceClient(AppSettings.MicroServicesAddress))
                service.Send(HttpMethod.Post, "rules", rule);
        }

        /// <summary>
        /// Changes the rule in every row of its id; the service refuses an id it does not know.
        /// </summary>
        public void UpdateMicroServiceRule(NoahMicroServiceRule rule)
        {
            using (var service = new ServiceClient(AppSettings.MicroServicesAddress))
                service.Send(HttpMethod.Put, "rules", rule);
        }

        /// <summary>
        /// A rule with history records is kept and marked outdated; one without is removed.
        /// </summary>
        public void RemoveMicroServiceRule(Guid alertGuid)
        {
            var history = new NoahMicroServiceRulesManager().GetDashboardAlertHistory(new List<Guid> { alertGuid });
            using (var service = new ServiceClient(AppSettings.MicroServicesAddress))
            {
                if (history.Count == 0)
                {
                    service.Send(HttpMethod.Delete, "rules/" + alertGuid, null);
                    return;
                }
                NoahMicroServiceRule rule = service.Get<List<NoahMicroServiceRule>>("rules").FirstOrDefault(r => r.Task.Guid == alertGuid);
                if (rule == null)
                    throw new InvalidOperationException("No dashboard alert " + alertGuid);
                rule.Task.Outdated = true;
                service.Send(HttpMethod.Put, "rules", rule);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Privevex.Noah.NoahServerRESTApi.Options;
using Privevex.Noah.NoahServerRESTModel;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// Manufacturers, their setups and the micro service rules behind the dashboard alerts.
    /// </summary>
    public class SupportActions
    {
        public List<Manufacturer> GetManufactures()
        {
            throw new NotImplementedException();
        }

        public void SetupManufacturers(ManufacturerSetup[] setups, Guid connectionGuid)
        {
            throw new NotImplementedException();
        }

        public List<ManufacturerSetup> GetManufacturerSetup(int manufacturerId, string[] keys)
        {
            throw new NotImplementedException();
        }

        public string[] GetManufacturerSettingsKeys(int manufacturerId)
        {
            throw new NotImplementedException();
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

using System;
using System.Collections.Generic;
using System.Linq;
using Privevex.Noah.NoahServerRESTApi.Options;
using Privevex.Noah.NoahServerRESTModel;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// Searches the micro service rules and the history of the dashboard alerts, kept by the
    /// micro services at AppSettings.MicroServicesAddress.
    /// </summary>
    public class NoahMicroServiceRulesManager
    {
        /// <summary>
        /// The rule rows (one per rule and subscriber) that match any of the searches, read from
        /// the service in one call.
        /// </summary>
        public List<NoahMicroServiceRule> SearchMicroServiceRules(List<MicroServiceRuleSearch> ruleSearches)
        {
            if (ruleSearches.Count == 0)
                return new List<NoahMicroServiceRule>();
            using (var service = new ServiceClient(AppSettings.MicroServicesAddress))
                return service.Get<List<NoahMicroServiceRule>>("rules").Where(rule => ruleSearches.Any(search => search.Matches(rule))).ToList();
        }

        public List<DashboardAlertHistoryRecord> GetDashboardAlertHistory(List<Guid> alertIds)
        {
            if (alertIds.Count == 0)
                return new List<DashboardAlertHistoryRecord>();
            using (var service = new ServiceClient(AppSettings.MicroServicesAddress))
                return service.Get<List<DashboardAlertHistoryRecord>>("history").Where(record => alertIds.Contains(record.AlertId)).ToList();
        }
    }
}

using System;
using System.Collections.Generic;
using Privevex.Noah.NoahServerRESTModel;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// Searches the micro service rules and the history of the dashboard alerts.
    /// </summary>
    public class NoahMicroServiceRulesManager
    {
        public List<NoahMicroServiceRule> SearchMicroServiceRules(List<MicroServiceRuleSearch> ruleSearches)
        {
            throw new NotImplementedException();
        }

        public List<DashboardAlertHistoryRecord> GetDashboardAlertHistory(List<Guid> alertIds)
        {
            throw new NotImplementedException();
        }
    }
}

using System;
using System.Collections.Generic;
using Privevex.Noah.NoahServerRESTModel;

namespace Privevex.Noah.NoahServerRESTApi.Mappers
{
    /// <summary>
    /// Maps the dashboard alert searches of a request to rule searches, and joins alerts with
    /// their history.
    /// </summary>
    public static class RequestToSearchOptionsMapper
    {
        public static RequestToSearchOptionsMapperResult MapMicroServiceRuleSearch(DashboardAlertRuleSearch search)
        {
            throw new NotImplementedException();
        }

        public static List<DashboardAlert> MergeAlertHistoryRecords(List<DashboardAlert> alerts, List<DashboardAlertHistoryRecord> histories)
        {
            throw new NotImplementedException();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Privevex.Noah.NoahServerRESTApi.Infrastructure;
using Privevex.Noah.NoahServerRESTModel;

namespace Privevex.Noah.NoahServerRESTApi.Mappers
{
    /// <summary>
    /// Maps the dashboard alert searches of a request to rule searches, and joins alerts with
    /// their history.
    /// </summary>
    public static class RequestToSearchOptionsMapper
    {
        /// <summary>
        /// One rule search per alert id, or one without an id; each takes the search's other
        /// criteria. A search with no criterion, or with an empty alert id, is not valid.
        /// </summary>
        public static RequestToSearchOptionsMapperResult MapMicroServiceRuleSearch(DashboardAlertRuleSearch search)
        {
            var result = new RequestToSearchOptionsMapperResult();
            if (search == null)
                return result;
            var alertIds = search.AlertIds ?? new List<Guid>();
            if (alertIds.Contains(Guid.Empty)
                || (alertIds.Count == 0 && string.IsNullOrEmpty(search.Category) && string.IsNullOrEmpty(search.SubscriberUrl)))
                return result;

            var ids = alertIds.Count > 0 ? alertIds.Select(id => (Guid?)id) : new Guid?[] { null };
            foreach (Guid? id in ids)
            {
                result.RuleSearches.Add(new MicroServiceRuleSearch
                {
                    TaskGuid = id,
                    Category = string.IsNullOrEmpty(search.Category) ? null : search.Category,
                    SubscriberUrl = string.IsNullOrEmpty(search.SubscriberUrl) ? null : search.SubscriberUrl,
                    IncludeOutdated = search.IncludeOutdated
                });
            }
            result.IsValid = true;
            return result;
        }

        /// <summary>
        /// Gives each alert its history records, oldest first.
        /// </summary>
        public static List<DashboardAlert> MergeAlertHistoryRecords(List<DashboardAlert> alerts, List<DashboardAlertHistoryRecord> histories)
        {
            foreach (var alert in alerts)
                alert.History = histories.Where(h => h.AlertId == alert.AlertId).OrderBy(h => h.RaisedUtc).ToList();
            return alerts;
        }
    }
}

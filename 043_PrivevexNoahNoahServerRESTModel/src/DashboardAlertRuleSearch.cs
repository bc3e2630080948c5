using System;
using System.Collections.Generic;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// One set of search options for dashboard alerts.
    /// </summary>
    public class DashboardAlertRuleSearch
    {
        public List<Guid> AlertIds { get; set; }

        public string Category { get; set; }

        public string SubscriberUrl { get; set; }

        public bool IncludeOutdated { get; set; }
    }
}

using System.Collections.Generic;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// The searches of a dashboard alert query; each is mapped and checked on its own.
    /// </summary>
    public class DashboardAlertSearchOptions
    {
        public List<DashboardAlertRuleSearch> RuleSearches { get; set; }
    }
}

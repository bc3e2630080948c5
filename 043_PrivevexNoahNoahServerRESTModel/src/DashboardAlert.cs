using System;
using System.Collections.Generic;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A dashboard alert: one micro service rule with the URLs of all its subscribers.
    /// </summary>
    public class DashboardAlert
    {
        public DashboardAlert()
        {
        }

        public DashboardAlert(NoahMicroServiceRule rule)
        {
            AlertId = rule.Task.Guid;
            Name = rule.Task.Name;
            Category = rule.Task.Category;
            Outdated = rule.Task.Outdated;
        }

        public Guid AlertId { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        public bool Outdated { get; set; }

        public List<DashboardAlertHistoryRecord> History { get; set; }

        public List<string> SubscriberUrls { get; set; }
    }
}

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
        }

        public Guid AlertId { get; set; }

        public List<string> SubscriberUrls { get; set; }
    }
}

using System;
using Privevex.Noah.NoahServerRESTModel;

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// A checked search over the micro service rules: a rule row matches when it meets every
    /// criterion that is set. Outdated rules match only when IncludeOutdated is set.
    /// </summary>
    public class MicroServiceRuleSearch
    {
        public Guid? TaskGuid { get; set; }

        public string Category { get; set; }

        public string SubscriberUrl { get; set; }

        public bool IncludeOutdated { get; set; }

        public bool Matches(NoahMicroServiceRule rule)
        {
            return (TaskGuid == null || rule.Task.Guid == TaskGuid.Value)
                && (Category == null || string.Equals(rule.Task.Category, Category, StringComparison.OrdinalIgnoreCase))
                && (SubscriberUrl == null || (rule.Subscriber != null && string.Equals(rule.Subscriber.SubscribeUrl, SubscriberUrl, StringComparison.OrdinalIgnoreCase)))
                && (IncludeOutdated || !rule.Task.Outdated);
        }
    }
}

using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A row of the micro service rules: the task and one of its subscribers.
    /// </summary>
    public class NoahMicroServiceRule
    {
        public NoahMicroServiceTask Task { get; set; }

        public NoahMicroServiceSubscriber Subscriber { get; set; }
    }

    public class NoahMicroServiceTask
    {
        public Guid Guid { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// Set instead of removing a rule that already has history records.
        /// </summary>
        public bool Outdated { get; set; }
    }

    public class NoahMicroServiceSubscriber
    {
        public string SubscribeUrl { get; set; }
    }
}

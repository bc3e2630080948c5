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
    }

    public class NoahMicroServiceSubscriber
    {
        public string SubscribeUrl { get; set; }
    }
}

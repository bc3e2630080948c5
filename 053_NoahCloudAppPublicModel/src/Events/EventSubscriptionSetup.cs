using System;
using System.Collections.Generic;

namespace Noah.Cloud.App.Public.Model.Events
{
    /// <summary>
    /// A subscription of the client to the tenant's events, by name.
    /// </summary>
    public class EventSubscription
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ICollection<EventSubscriptionItem> Items { get; set; } = new List<EventSubscriptionItem>();
    }

    public class CreateEventSubscriptionRequest
    {
        public string Name { get; set; }
        public ICollection<EventSubscriptionItem> Items { get; set; }
    }
}

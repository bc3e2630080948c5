/*
 * Event types by Guid and name, and the subscription item that names a type by Guid alone.
 */
using System;

namespace Noah.Cloud.App.Public.Model.Events
{
    public class EventSubscriptionType
    {
        public Guid EventTypeGuid { get; set; }
        public string Name { get; set; }
    }

    public class EventSubscriptionItem
    {
        public Guid EventTypeGuid { get; set; }
    }
}

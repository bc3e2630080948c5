/*
 * Exposes a default list of event subscription types and a generator for default subscription
 * items. The property getter and GenerateDefaultItems return null, and the setter discards its
 * value.
 */
using Noah.Cloud.App.Public.Model.Events;

namespace NoahDatabaseCoreCloud.Helpers
{
    internal class EventTypeListGenerator
    {
        static EventSubscriptionType[] _defaultEventTypes = null;

        internal static EventSubscriptionItem[] GenerateDefaultItems()
        {
            return null;
        }

        public static EventSubscriptionType[] DefaultEventTypes
        {
            get { return null; }
            set { }
        }
    }
}

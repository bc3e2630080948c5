/*
 * A remote host's id and name; RemoteHostConfiguration adds its Service Bus names and keys.
 */
using System;

namespace Privevex.Noah.Public.Model
{
    public class RemoteHostConfig
    {
        public Guid RemoteHostID { get; set; }

        public string Name { get; set; }
    }
}

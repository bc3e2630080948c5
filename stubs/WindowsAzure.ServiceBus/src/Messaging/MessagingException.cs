// Stands in for WindowsAzure.ServiceBus (Microsoft.ServiceBus.Messaging): the errors of the
// messaging calls (namespace not reached, entity missing or already there).
using System;

namespace Microsoft.ServiceBus.Messaging
{
    public class MessagingException : Exception
    {
        public MessagingException(string message) : base(message) { }
        public MessagingException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MessagingCommunicationException : MessagingException
    {
        public MessagingCommunicationException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MessagingEntityNotFoundException : MessagingException
    {
        public MessagingEntityNotFoundException(string message) : base(message) { }
    }

    public class MessagingEntityAlreadyExistsException : MessagingException
    {
        public MessagingEntityAlreadyExistsException(string message) : base(message) { }
    }
}

/*
 * Static helper with one method taking an event handler type, a method to invoke and its invoker,
 * returning a Delegate.
 */
using System;
using System.Reflection;

namespace Privevex.Noah.ExternalComponents
{
    public static class EventHandlerGenerator
    {
        public static Delegate CreateDelegate(Type eventHandlerType, MethodInfo methodToInvoke, object methodInvoker)
        {
            return null;
        }
    }
}

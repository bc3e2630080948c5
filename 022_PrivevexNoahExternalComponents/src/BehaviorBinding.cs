using System.Windows;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// One event-to-command binding declared in XAML; kept in a BehaviorBindingCollection.
    /// </summary>
    public class BehaviorBinding : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorBinding();
        }
    }

    /// <summary>
    /// The binding between an event of an element and the command it runs; an IExecutionStrategy
    /// executes it.
    /// </summary>
    public class CommandBehaviorBinding
    {
    }
}

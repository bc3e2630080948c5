using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BusinessSystemExternalControlsLibrary
{
    /// <summary>
    /// Provides extension methods for interacting with WPF controls in a threaded environment.
    /// </summary>
    public static class WPFControlThreadingExtensions
    {
        /// <summary>
        /// Executes the specified delegate using the provided dispatcher at the specified priority if the current thread
        /// is not the dispatcher's thread; otherwise, invokes the delegate directly.
        /// </summary>
        /// <remarks>Use this method to safely update UI elements from background threads without
        /// explicitly managing thread context. If called from the dispatcher thread, the delegate is invoked
        /// synchronously; otherwise, it is marshaled to the dispatcher thread.</remarks>
        /// <param name="disp">The dispatcher to use for marshaling the delegate execution to the UI thread. Cannot be null.</param>
        /// <param name="dotIt">The delegate to execute. Cannot be null.</param>
        /// <param name="priority">The priority at which the delegate should be invoked if the dispatcher's thread differs from the current
        /// thread.</param>
        public static void InvokeIfRequired(this System.Windows.Threading.Dispatcher disp, System.Action dotIt, DispatcherPriority priority)
        {
            // Can pass any action delegate like this: delegate () { this.MyControl.Property = "Foo"; }
            if (disp.Thread != System.Threading.Thread.CurrentThread)
                disp.Invoke(priority, dotIt);
            else
                dotIt.Invoke();
        }
    }
}

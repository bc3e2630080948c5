/*
 * Extends the WPF Dispatcher so callers on any thread can run an action on that dispatcher's
 * thread.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace Privevex.Noah.ExternalComponents
{
    public static class WPFControlThreadingExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeIfRequired(this Dispatcher disp, Action dotIt, DispatcherPriority priority)
        {
            // Runs at once on the dispatcher's thread, else is marshalled to it.
            if (disp.Thread != System.Threading.Thread.CurrentThread)
                disp.Invoke(priority, dotIt);
            else
                dotIt.Invoke();
        }
    }
}

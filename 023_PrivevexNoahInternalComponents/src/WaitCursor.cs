/*
 * Shows the WPF wait cursor for the lifetime of an instance. The constructor remembers
 * Mouse.OverrideCursor and sets Cursors.Wait, and Dispose puts the remembered value back. Nested
 * instances disposed in reverse order restore each earlier cursor in turn.
 */
using Privevex.Noah.Common.Service.Logging;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Privevex.Noah.InternalComponents
{
    public class WaitCursor : IDisposable
    {
        private Cursor _previousCursor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WaitCursor()
        {
            using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                _previousCursor = Mouse.OverrideCursor;

                Mouse.OverrideCursor = Cursors.Wait;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            using (PerformanceLogging logger = new PerformanceLogging(MethodBase.GetCurrentMethod()))
            {
                // A null saved value clears the override, because null means no override cursor is
                // active.
                Mouse.OverrideCursor = _previousCursor;
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Reflection;
using log4net;

namespace Privevex.Noah.Common.Service.Logging
{
    /// <summary>
    /// Times the block of a using statement and logs, at debug level, how long the method took.
    /// </summary>
    public sealed class PerformanceLogging : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(PerformanceLogging));

        private readonly MethodBase _method;
        private readonly Stopwatch _stopwatch;

        public PerformanceLogging(MethodBase method)
        {
            _method = method;
            if (log.IsDebugEnabled)
                _stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            if (_stopwatch == null)
                return;
            _stopwatch.Stop();
            log.DebugFormat("{0}.{1}: {2} ms", _method.DeclaringType == null ? string.Empty : _method.DeclaringType.Name, _method.Name, _stopwatch.ElapsedMilliseconds);
        }
    }
}

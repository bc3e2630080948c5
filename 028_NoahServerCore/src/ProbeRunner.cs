using System.Collections.Generic;
using NoahServerCore.Mobile;

namespace NoahServerCore
{
    /// <summary>
    /// Collects probes of one result type T and runs them together.
    /// </summary>
    class ProbeRunner<T>
    {
        private readonly List<IProbe<T>> _probes;

        public void AddProbe(IProbe<T> probe)
        {
        }

        /// <summary>
        /// Runs the probes held in _probes, which AddProbe fills.
        /// </summary>
        public List<T> RunProbes()
        {
            return null;
        }
    }
}

/*
 * Collects probes and runs each one in the order added, returning one result per probe. An
 * exception from any probe ends the run, and the results gathered so far are lost.
 */
using System.Collections.Generic;
using NoahServerCore.Mobile;

namespace NoahServerCore
{
    class ProbeRunner<T>
    {
        private readonly List<IProbe<T>> _probes = new List<IProbe<T>>();

        public void AddProbe(IProbe<T> probe)
        {
            _probes.Add(probe);
        }

        public List<T> RunProbes()
        {
            var results = new List<T>();
            foreach (IProbe<T> probe in _probes)
                results.Add(probe.Run());
            return results;
        }
    }
}

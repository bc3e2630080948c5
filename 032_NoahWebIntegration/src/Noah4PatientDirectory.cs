/*
 * Extends Noah4Patient with four settable properties; each starts at its type's default until a
 * caller assigns it.
 */
using NoahSystemCS_SharedLib;
using log4net;
using log4net.Config;
using System.ServiceModel;
using NOAHBSIntegServerDBCore;
using System.Runtime.CompilerServices;

namespace NoahWebIntegration
{
    public class Noah4PatientDirectory : Noah4Patient
    {
        /// <summary>
        /// NoInlining stops this constructor from being inlined into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Noah4PatientDirectory() : base() { }

        public long offset {get; set;}
        public NativeImportOptions ImportOption {get; set; }
        public int forcedid { get; set; }
        public bool ForceUseThisPatientNo { get; set; }
    }
}

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using NoahDataInterfaces;
using NoahServerLib;
using log4net;

namespace NoahServerCore
{
    /// <summary>
    /// The server's HIPAA log: records go to its log (where the server settings say) while that
    /// log is recording, and on to the data manager, which hands them to the cloud while the
    /// cloud records them.
    /// </summary>
    public class HIPAALogManager
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(HIPAALogManager));

        private readonly INoahDataManager dataManager;

        /// <summary>
        /// dataManager may be null: the server then has its own log only.
        /// </summary>
        public HIPAALogManager(INoahDataManager dataManager)
        {
            this.dataManager = dataManager;
            Log = new HIPAALogFile();
        }

        public INoah4HIPAALog Log { get; private set; }

        /// <summary>
        /// False, and nothing written, while the log is not recording (disabled in the settings,
        /// or no log file named).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddRecord(HIPAALogRec hlr)
        {
            if ((HIPAALogCapabilities.HIPAALOG_NOAH_RECORDING_IS_ON & Log.HIPAALogGetCapabilties()) == HIPAALogCapabilities.HIPAALOG_NONE)
            {
                log.DebugFormat("AddRecord(): the HIPAA log is not recording, {0} not written", hlr.Event);
                return false;
            }
            Log.HIPAALogAddRec(hlr);
            if (dataManager != null)
                dataManager.HIPAALogAddRecAsync(hlr).GetAwaiter().GetResult();
            return true;
        }

        /// <summary>
        /// The log's capabilities, with the data manager's while the log records.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HIPAALogCapabilities GetCapabilities()
        {
            HIPAALogCapabilities capabilities = Log.HIPAALogGetCapabilties();
            if (capabilities != HIPAALogCapabilities.HIPAALOG_NONE && dataManager != null)
                capabilities |= dataManager.HIPAALogGetCapabiltiesAsync().GetAwaiter().GetResult();
            return capabilities;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetArchivedCount(DateTime priorToDate)
        {
            return Log.HIPAALogGetArchivedRecords(null).Count(r => r.Time < priorToDate);
        }
    }
}

using System.Collections.Generic;
using NOAHBSIntegServerDBCore;

namespace NoahWebIntegration
{
    /// <summary>
    /// The integration's main object that the service creates at its start. It answers the
    /// business systems' job requests from the inbox: a job is an inbox entry, its id the inbox id
    /// that ImportPatientData returned, and it is open while it waits to be resolved.
    /// </summary>
    public class NOAHBSIntegMain
    {
        private readonly NOAHBSIntegHost _host;

        public NOAHBSIntegMain(NOAHBSIntegHost host)
        {
            _host = host;
            _host.doStatusJob += StatusJob;
            _host.doCancelJob += CancelJob;
            _host.doResendJob += ResendJob;
        }

        /// <summary>
        /// The open jobs, all of them when no job id is given; a job that no longer waits has no
        /// status.
        /// </summary>
        private JobStatus[] StatusJob(string jobid)
        {
            List<JobStatus> status = new List<JobStatus>();
            foreach (int id in OpenJobs())
            {
                if (string.IsNullOrEmpty(jobid) || id.ToString() == jobid)
                    status.Add(new JobStatus { JobId = id.ToString(), Status = "Open" });
            }
            return status.ToArray();
        }

        /// <summary>
        /// An open job is taken out of the waiting entries (its trigger flag set).
        /// </summary>
        private bool CancelJob(string jobid)
        {
            int id;
            if (!int.TryParse(jobid, out id) || !OpenJobs().Contains(id))
                return false;
            _host.UpdateTriggerFlag(id, true);
            return true;
        }

        /// <summary>
        /// The job waits to be resolved again (its trigger flag cleared).
        /// </summary>
        private bool ResendJob(string jobid)
        {
            int id;
            if (!int.TryParse(jobid, out id))
                return false;
            _host.UpdateTriggerFlag(id, false);
            return OpenJobs().Contains(id);
        }

        private List<int> OpenJobs()
        {
            List<string> dataList;
            List<int> ids;
            List<string> importTypes;
            _host.GetPatientsToResolve(out dataList, out ids, out importTypes);
            return ids;
        }
    }
}

/*
 * Implements the integration web service as one shared instance. ImportPatientData validates
 * incoming data, stores the validated result in the inbox, and raises PatientDataImported with the
 * new inbox id. The query and job-control calls only forward to whichever handler is attached to
 * the matching event. With no handler attached, those methods answer null or false, or do nothing.
 */
using System;
using System.ServiceModel;
using System.Text;
using NOAHBSIntegServerDBCore;

namespace NoahWebIntegration
{
    /// <summary>
    /// The business-system integration web service. Received patient data is validated, put
    /// into the inbox and announced; queries and job control are handed to the host's
    /// subscribers.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class NOAHBSWeb : INoahBusinessIntegrationWebInterface
    {
        public event NOAHBSIntegHost.delBesQuery doBesQuery;

        public event NOAHBSIntegHost.delHaltTransmitter doHaltTransmitter;

        public event NOAHBSIntegHost.delCancelJob doCancelJob;

        public event NOAHBSIntegHost.delResendJob doResendJob;

        public event NOAHBSIntegHost.delStatusJob doStatusJob;

        public event NOAHBSIntegHost.PatientDataReceived PatientDataImported;

        public int ImportPatientData(string noahLocation, string businessSystemUser, string besPid, string data)
        {
            String methodInParams = "ImportPatientData: ";
            try
            {
                String result = null;
                // The result string filled by reference is logged as the reason when the data is
                // refused; when the data is accepted, that result, not the raw data, is what gets
                // stored and announced.
                if (!WebEngine.Instance.ValidateImportData(data, ref result))
                {
                    LogUtility.logWARN(methodInParams + "data of patient " + besPid + " refused " + result);
                    return -1;
                }
                PatientDataReceivedArg e = new PatientDataReceivedArg
                {
                    NoahLocation = noahLocation,
                    BusinessSystemUser = businessSystemUser,
                    BesPid = besPid,
                    Data = result,
                    WebInputEnum = WebInputEnum.PatientImport
                };
                // The entry is stored before PatientDataImported fires, so subscribers already
                // find the inbox id in e.InboxId.
                e.InboxId = new NoahBSIntegServerDblayer().PutINBOXData(businessSystemUser, 1, e.WebInputEnum.ToString(), Encoding.UTF8.GetBytes(result));
                if (PatientDataImported != null)
                    PatientDataImported(this, e);
                return e.InboxId;
            }
            catch (Exception ex)
            {
                // Any exception, from validation, storage or a subscriber, is logged and answered
                // with -1, the same answer as refused data, so callers cannot tell the two apart.
                LogUtility.logERROR(methodInParams + ex);
                return -1;
            }
        }

        public string BesQuery(string businessSystemUser, string data)
        {
            return doBesQuery != null ? doBesQuery(businessSystemUser, data) : null;
        }

        public void HaltTransmitter(bool halt)
        {
            if (doHaltTransmitter != null)
                doHaltTransmitter(halt);
        }

        public bool CancelJob(string jobId)
        {
            // With no subscriber the && short-circuits and the job is reported as not cancelled.
            return doCancelJob != null && doCancelJob(jobId);
        }

        public bool ResendJob(string jobId)
        {
            return doResendJob != null && doResendJob(jobId);
        }

        public JobStatus[] StatusJob(string jobId)
        {
            return doStatusJob != null ? doStatusJob(jobId) : null;
        }
    }
}

/*
 * Implements the web database callback interface and IDisposable over a CloudDataManager. The
 * constructor body is empty, so neither the manager nor the client credentials are kept. Each
 * query returns null or 0, and each Put, Delete or notification method returns without action.
 * IsAutoNumberingEnabled returns true.
 */
using System;
using System.Collections.Generic;
using NoahWebIntegration;
using NoahSystemCS_SharedLib;
using NoahDataObjects;

#pragma warning disable 1591 // disable the missing xml doc comments warning

namespace NoahDatabaseCoreCloud
{
    public class WebDbWrapper: IWebDatabaseCallback, IDisposable
    {


        /// <summary>
        /// Not assigned by the constructor, so it keeps its default of null.
        /// </summary>
        private CloudDataManager m_DataManager;
        /// <summary>
        /// Readonly and not assigned anywhere shown, so it stays false for every instance.
        /// </summary>
        readonly bool _hasBeenDisposed;

        #region Constructors / Destructors
        /// <summary>
        /// The dbm, clientId and clientSecret arguments are not read.
        /// </summary>
        public WebDbWrapper(CloudDataManager dbm, string clientId, string clientSecret)
        {
            
        }

        /// <summary>
        /// Empty body, so repeated calls have no effect.
        /// </summary>
        public void Dispose()
        {
            
        }
        #endregion
        #region HippaLog
        /// <summary>
        /// The HIPAA log record is accepted and not stored.
        /// </summary>
        public void HIPAALogAddRec(HIPAALogRec hlr)
        {
            
        }
        #endregion
        /// <summary>
        /// Takes an inbox id, patient, action list and raw data, and does nothing with them.
        /// </summary>
        public void InformNoahCloudOnChangeInBackendSystem(int inboxId, Noah4Patient noah4Patient, List<Noah4Action> actions, byte[] data)
        {
            
        }


        /// <summary>
        /// Returns null for any PatientID, so callers get null instead of a patient object.
        /// </summary>
        public Noah4Patient GetNoah4Patient(int PatientID)
        {
            return null;
        }

        public Noah4Session[] GetNoah4SessionsForPatient(int PatientID)
        {
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty array, so callers that enumerate the result without a
        /// null check will throw.
        /// </summary>
        public Noah4Action[] GetNoah4ActionsForSession(int SessionID)
        {
            
            return null;
        }

        public Noah4Action GetNoah4ActionFromID(int actionid)
        {
            
            return null;
        }

        /// <summary>
        /// Returns null for any action id.
        /// </summary>
        public int[] GetActionRefsForAction(int actionid)
        {
            
            return null;
        }


        public Noah4PatientModuleSetupData[] GetPatientModuleSetupData(int PatientID)
        {
            
            return null;
        }

        public Noah4PatientIdentification[] GetPatientIdentifications(int PatientID)
        {
            
            return null;
        }

        public Noah4PatientComment[] GetPatientComments(int PatientID)
        {
            
            return null;
        }

        public Noah4User GetUser(int userID)
        {
            
            return null;
        }

        public Noah4User[] GetUsers()
        {
            
            return null;
        }

        /// <summary>
        /// Empty body: the user is not persisted.
        /// </summary>
        public void PutUser(Noah4User user)
        {
            
        }

        public void PutActionRefsForAction(int actionId, int[] refActionIds)
        {
            
        }

        public void DeletePatient(int patientId)
        {
            
        }

        public void PutPatientModuleSetupData(Noah4PatientModuleSetupData noah4PatientModuleSetupData)
        {
            
        }

        public void PutPatientComment(Noah4PatientComment noah4PatientComment)
        {
            
        }

        public void PutPatientIdentification(Noah4PatientIdentification noah4PatientIdentification)
        {
            
        }

        /// <summary>
        /// Returns null for every date range, type code list and patient id list, including null
        /// arguments.
        /// </summary>
        public Dictionary<int, List<int>> WSIBesQuery(DateTime? startDate, DateTime? endDate, int[] dataTypeCodes, string[] backendSystemPatientId)
        {
            return null;
        }

        /// <summary>
        /// Returns 0 for any pair of old and new ids.
        /// </summary>
        public int UpdatePatientId(string oldBesPid, string besPid)
        {
            

            return 0;
        }

        public int UpdatePatientIdBackEndSystemPatientId(int patientId, string besPid)
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 and assigns no id to the patient.
        /// </summary>
        public int PutNoah4Patient(Noah4Patient patient)
        {
            
            return 0;
        }

        public int GetUserIdFromUserInitials(string initials)
        {
            
            return 0;
        }

        /// <summary>
        /// Returns null rather than the stored action.
        /// </summary>
        public Noah4Action PutNoah4Action(Noah4Action action)
        {
            
            return null;
        }

        /// <summary>
        /// Returns null for any session passed in.
        /// </summary>
        public Noah4Session GetPutNoah4Session(Noah4Session session)
        {
            
            return null;
        }

        /// <summary>
        /// Returns 0 for any back-end system patient id.
        /// </summary>
        public int GetPatientIdByBackEndSystemPatientId(string bespid)
        {
            
            return 0;
        }

        public int[] GetPatientIdsByPatientFirstLastName(string firstname, string lastname)
        {
            
            return null;
        }



        /// <summary>
        /// Constant true.
        /// </summary>
        public bool IsAutoNumberingEnabled
        {
            get { return true;}
        }

        /// <summary>
        /// Returns 0 for any patient number, including null or empty.
        /// </summary>
        public int GetPatientIDByPatientNo(string patientno)
        {
            return 0;
        }

        /// <summary>
        /// Returns null and does not fill in the patientData argument.
        /// </summary>
        public Noah4PatientData GetPatientData(Noah4PatientData patientData)
        {
            return null;
        }

        public void PutPatientData(Noah4PatientData patientData)
        {
        }

        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public List<Noah4CategoryReference> GetCategoryReferencesBypatientId(int patientId)
        {
            return null;
        }

        public Noah4Category GetCategoryByID(int categoryId)
        {
            return null;
        }

        public Noah4Category[] GetCategories()
        {
            return null;
        }

        /// <summary>
        /// Returns 0 for any category.
        /// </summary>
        public int PutCategory(Noah4Category noah4Category)
        {
            return 0;
        }

        public void PutCategoryReference(Noah4CategoryReference noah4CategoryReference)
        {
        }


        /// <summary>
        /// Returns null for any back-end system id.
        /// </summary>
        public string GetPatientNoFromBespid(string bespId)
        {
            return null;
        }
        /// <summary>
        /// The notification event is accepted and not forwarded.
        /// </summary>
        public void FireGPDPEvent(DatabaseNotification Event)
        {
        }
    }
}

/*
 * Gives remoting callers one facade over a cloud back end, made of a configuration interface and a
 * CloudDataManager that the constructor creates from the same host, port, token and
 * identity-server settings. Most public methods share one shape. They throw NOT_CONNECTED when the
 * data manager is null, ask PermissionsHelper whether the current user may act on other users'
 * data, and pass that flag to PatientHelpersCloud to test the specific patient. They then forward
 * to CloudDataManager, often logging a failure and rethrowing it as a read or write error.
 * ConnectAsync connects the configuration manager before the data manager; Dispose releases both
 * and nulls them, so later guarded calls report NOT_CONNECTED. A separate group turns incoming
 * NoahDataObjectWrapper objects into DatabaseNotification values, and a static table tracks
 * delegates started with BeginInvoke under a job id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;
using System.Runtime.CompilerServices;
using System.Diagnostics;

using log4net;
using CommonUtil;
using CoreUtil;
using NoahDataObjects;
using NoahServerLib;
using NoahSystemCS_SharedLib;
using NoahGlobalObjects;

using interop.NoahErrorDef;
using NoahDataInterfaces;

using NoahServerProxy;

using Newtonsoft.Json;

using NoahDatabaseCoreCloud.Helpers;
using NoahDatabaseCoreCloud.Helpers.Caches;
using NoahDatabaseCoreCloud.Helpers.CloudLog;
using NoahDatabaseCoreCloud.Helpers.Extensions;

namespace NoahDatabaseCoreCloud
{
    /// <summary>
    /// The class is wrapper around the new Noah 4 cloud enabled interfaces.
    /// </summary>
    public class NoahDatabaseCoreCloud : MarshalByRefObject, INoahDataManager, IDisposable
    {
       
        /// <summary>
        /// Configuration interface created in the constructor. ConnectAsync,
        /// InvalidateAuthenticationAsync, LogOffOnThisDeviceAsync and the capability test in
        /// HIPAALogAddRecAsync use this field. CfgDatabaseInterface and the configuration getters
        /// further down read m_DataManager.DataCfgManager instead. Dispose disposes it and sets it
        /// to null.
        /// </summary>
        private NoahCloudCfgDatabaseInterface m_DataCfgManager = null;
        /// <summary>
        /// The CloudDataManager that the data calls forward to. The constructor always sets it, so
        /// it is null only after Dispose, and that null state is what the repeated NOT_CONNECTED
        /// guards test. A guarded method called after disposal therefore throws NoahException
        /// instead of reaching a disposed manager.
        /// </summary>
        CloudDataManager m_DataManager = null;


        /// <summary>
        /// Set once by Dispose(bool), so a second Dispose call does nothing.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// File version of the executing assembly, parsed into System.Version by SetNoahVersion
        /// during construction.
        /// </summary>
        private System.Version _noah4Version;


        /// <param name="apiHostname">The hostname for the API.</param> 
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NoahDatabaseCoreCloud(string apiHostname, int apiPort, string bpiToken, string idpServerName, int idpPortNo)
        {
            // Only the three string settings are tested for null. Each failure throws
            // ArgumentNullException naming its parameter before any manager is built. The two port
            // numbers are handed on as given.
            if (apiHostname is null)
            {
                throw new ArgumentNullException(nameof(apiHostname));
            }

            if (bpiToken is null)
            {
                throw new ArgumentNullException(nameof(bpiToken));
            }

            if (idpServerName is null)
            {
                throw new ArgumentNullException(nameof(idpServerName));
            }

            if (!SetNoahVersion())
            {
            }

            // The process-wide CloudLogSession.ServerInstance is fetched here and handed only to
            // the data manager; the configuration interface is built without it.
            var cloudLogSession = CloudLogSession.ServerInstance;

            // Both managers receive the same five connection settings. This class connects them
            // later, in ConnectAsync, in the same order: configuration first, then data.
            m_DataCfgManager = new NoahCloudCfgDatabaseInterface(apiHostname, apiPort, bpiToken, idpServerName, idpPortNo);
            m_DataManager = new CloudDataManager(apiHostname, apiPort, bpiToken, idpServerName, idpPortNo, cloudLogSession);
        }

        /// <summary>
        /// The server hands the manager out over remoting for as long as it runs: no lease expiry.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        {
            return null;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool SetNoahVersion()
        {
            string sDLLPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            FileVersionInfo DLLInfo = FileVersionInfo.GetVersionInfo(sDLLPath);

            string currentDLLVersion = "Error";
            currentDLLVersion = DLLInfo.FileVersion;
            _noah4Version = new System.Version(currentDLLVersion);

            return true;
        }


        #region patientshandling

        #region public get methods

        /// <summary>
        /// Gets patient from the patient object database. I dentifies patient by his key values
        /// </summary>
        /// <param name="patientID">PatientID</param>
        /// <returns>Returns the patient data object filled.</returns>
        /// <exception cref="NoahDatabaseReadErrorException">
        /// NoahDatabaseReadErrorException Read error on patient data object file blocked.
        /// </exception>
        /// 
        public async Task<Patient> GetPatientAsync(int patientID)
        {
            // This null guard is the connection test shared by most methods. It reports
            // NOT_CONNECTED after Dispose instead of letting the call fail with a
            // NullReferenceException.
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            Patient p;
            // Any failure of the lookup is logged with its full text, including the stack trace.
            // It is then replaced by a NoahDatabaseReadErrorException that carries none of that
            // text, so the caller learns only that the read failed.
            try
            {
                p = await m_DataManager.GetPatientAsync(patientID);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return p;
        }


        /// <summary>
        /// Gets patient object identified by guid value.
        /// </summary>
        /// <param name="patientguid">patientguid identifies the patient</param>
        /// <returns>Returns the patient data object filled.</returns>
        /// <exception cref="NoahDatabaseReadErrorException">
        /// NoahDatabaseReadErrorException Read error on patient data object file blocked.
        /// </exception>
        public async Task<Patient> GetPatientAsync(Guid patientguid)
        {
            // Same guard and error translation as the integer overload; the patient is looked up
            // by its GUID instead of its numeric id.
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            Patient p;
            try
            {
                p = await m_DataManager.GetPatientAsync(patientguid);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return p;
        }

        #endregion

        #region public getsetup methods

        /// <summary>
        /// Get the patient setup list for patient patientId, optionally for a specifec module, moduleid.
        /// </summary>
        /// <param name="patientId">The patient may indicate to use default setup data by
        /// using a patient ID less than zero. Default is the "template" used for all
        /// users data setup.</param>
        /// <exception cref="NoahDatabaseReadErrorException">NoahDatabaseWriteErrorException</exception>"
        public async Task<PatientSetup[]> GetPatientsSetupAsync(int patientId, int moduleId)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Access is decided in two steps. First, PermissionsHelper says whether this user may
            // read patients belonging to other users. Then PatientHelpersCloud combines that flag
            // with the given patient id. The read methods pass false as the final argument; the
            // write methods pass true. A negative patient id, described above as the default
            // template, goes through the same check.
            bool bIsAllowedToReadOtherUsersPatients = await PermissionsHelper.IsAllowedToReadOtherPatientsAsync(m_DataManager);
            bool bHasAccessToPatient = await PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, patientId, bIsAllowedToReadOtherUsersPatients, false);
            if (false == bHasAccessToPatient)
            {
                // A refusal is a NoahException with NO_ACCESSRIGHTS_FOR_USER, raised before any
                // setup data is requested. Because it is outside the try block, it is not
                // converted into a read error.
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            PatientSetup[] stp;
            try
            {
                // This call waits on Result instead of awaiting, so a failure arrives wrapped in
                // an AggregateException. The catch below accepts any Exception, so the caller
                // still sees NoahDatabaseReadErrorException and the log holds the wrapped text.
                stp = m_DataManager.GetPatientsSetupAsyncPrivate(patientId, moduleId).Result;
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return stp;
        }

        /// <summary>
        /// Gets a patient setup depicted by the patient ID.
        /// </summary>
        /// <param name="patientID">patientID key of the patient setup data object.</param>
        /// <param name="moduleID">Module</param>
        /// <exception cref="NoahDatabaseReadErrorException"></exception>
        public async Task<byte[]> GetPatientSetupAsync(int patientID, int moduleID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Returns the raw setup bytes for one patient and module after the same read-access
            // check as GetPatientsSetupAsync. Lookup failures become
            // NoahDatabaseReadErrorException, while access refusals stay NoahException.
            bool bIsAllowedToReadOtherUsersPatients = await PermissionsHelper.IsAllowedToReadOtherPatientsAsync(m_DataManager);
            bool bHasAccessToPatient = await PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, patientID, bIsAllowedToReadOtherUsersPatients, false);
            if (false == bHasAccessToPatient)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            byte[] b8;
            try
            {
                b8 = await m_DataManager.GetPatientSetupAsync(patientID, moduleID);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return b8;
        }


        public async Task DeletePatientSetupAsync(int patientID, int moduleID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Deletion is gated by the permission to delete other users' patients, and the access
            // test gets false as its last argument, as in the read methods. There is no try block
            // here, so failures from the data manager reach the caller unchanged instead of as
            // read or write errors.
            bool bIsAllowedToDeleteOtherUsersPatients = await PermissionsHelper.IsAllowedToDeleteOtherUsersPatientsAsync(m_DataManager);
            bool bHasAccessToPatient = await PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, patientID, bIsAllowedToDeleteOtherUsersPatients, false);
            if (false == bHasAccessToPatient)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            await m_DataManager.DeletePatientSetupAsync(patientID, moduleID);
        }


        /// <summary>
        /// Puts the data into a Patient Setup data object.
        /// </summary>
        /// <param name="patientID">PatientID key of the Patient Setup object. This ensures the permissions granted to the current user.</param>
        /// <param name="setupData">The Data neended to been stored in the patient setup object.</param>
        /// <exception cref="NoahDatabaseReadErrorException">NoahDatabaseWriteErrorException</exception>"
        public async Task PutPatientSetupAsync(int patientID, int moduleID, byte[] setupData)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Writes use the write permission and pass true as the last argument of the access
            // test, unlike the read and delete paths.
            bool bIsAllowedWriteOtherUsersPatients = await PermissionsHelper.IsAllowedToWriteOtherUsersPatientsAsync(m_DataManager);
            bool bHasAccessToPatient = await PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, patientID, bIsAllowedWriteOtherUsersPatients, true);
            if (false == bHasAccessToPatient)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            // A failed store is logged and reported as NoahDatabaseWriteErrorException. The access
            // refusal above stays a NoahException because it is raised before the try block.
            try
            {
                await m_DataManager.PutPatientSetupAsync(patientID, moduleID, setupData);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseWriteErrorException();
            }
        }

        /// <summary>
        /// Get the patient setup list for all patients of this company, optionally for a specifec module, moduleid.
        /// </summary>
        /// <exception cref="NoahDatabaseReadErrorException">NoahDatabaseWriteErrorException</exception>"
        public async Task<PatientSetup[]> GetPatientSetupForCompanyModulesAsync(int moduleId)
        {
            // This query spans the company's patients for one module, so there is no single
            // patient to test. Only the connection guard runs before the request, and failures
            // become NoahDatabaseReadErrorException.
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            PatientSetup[] stp;
            try
            {
                stp = await m_DataManager.GetPatientSetupForCompanyModulesAsyncPrivate(moduleId);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return stp;
        }


        #endregion

        #endregion

        #region Users

        /// <summary>
        /// Gets a user with the key is UserID.
        /// </summary>
        /// <param name="id">id key of the user to be fetched.</param>
        public async Task<User> GetUserAsync(int id)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // The logged-in user is answered from CheckLogin without a server round trip, because
            // the third item of its result is the current User. For example, when user 7 is logged
            // in, GetUserAsync(7) returns that object and GetUserAsync(8) asks CloudDataManager.
            // CheckLogin runs outside the try block, so its failures are not turned into read
            // errors.
            if (id == (m_DataManager.CheckLogin()).Item3.UserId)
            {
                return (m_DataManager.CheckLogin()).Item3;
            }

            User p;
            try
            {
                p = await m_DataManager.GetUserAsync(id);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return p;
        }

        /// <summary>
        /// Lookup by GUID goes straight to the data manager; the logged-in-user shortcut of the
        /// integer overload is not applied here.
        /// </summary>
        public async Task<User> GetUserAsync(Guid userGuid)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            User p;
            try
            {
                p = await m_DataManager.GetUserAsync(userGuid);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return p;
        }

        /// <summary>
        /// Same as the GUID overload, but the user is found by user name.
        /// </summary>
        public async Task<User> GetUserAsync(string UserName)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            User p;
            try
            {
                p = await m_DataManager.GetUserAsync(UserName);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return p;
        }

        #endregion

        #region UserSetup

        public async Task<byte[]> GetUserSetupAsync(int userID, int moduleID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Reading a user setup is allowed when the user may read other users' setups, or when
            // userID is the logged-in user's own id. For example, without that permission, user 7
            // may read setup (7, m), but asking for (8, m) throws NO_ACCESSRIGHTS_FOR_USER; with
            // the permission, both succeed. The permission is tested first, so by short-circuit
            // CheckLogin is consulted only when the permission is false.
            bool bIsAllowedToReadSetupsOfOtherUsers = await PermissionsHelper.IsAllowedToReadSetupsOfOtherUsersAsync(m_DataManager);
            if (false == bIsAllowedToReadSetupsOfOtherUsers && userID != (m_DataManager.CheckLogin()).Item3.UserId)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            byte[] b8;
            try
            {
                b8 = await m_DataManager.GetUserSetupAsync(userID, moduleID);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return b8;
        }

        public async Task DeleteUserSetupAsync(int userID, int moduleID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Deleting a setup follows the same own-or-permitted rule as reading, but with the
            // permission to write other users' setups. There is no try block, so data manager
            // failures reach the caller unchanged.
            bool bIsAllowedToWriteSetupsOfOtherUsers = await PermissionsHelper.IsAllowedToWriteSetupsOfOtherUsersAsync(m_DataManager);
            if (false == bIsAllowedToWriteSetupsOfOtherUsers && userID != (m_DataManager.CheckLogin()).Item3.UserId)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            await m_DataManager.DeleteUserSetupAsync(userID, moduleID);
        }


        public async Task PutUserSetupAsync(int userID, int moduleID, byte[] setupData)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Storing follows the delete rule exactly (own setup, or the write-setups permission),
            // and the bytes are forwarded as given.
            bool bIsAllowedToWriteSetupsOfOtherUsers = await PermissionsHelper.IsAllowedToWriteSetupsOfOtherUsersAsync(m_DataManager);
            if (false == bIsAllowedToWriteSetupsOfOtherUsers && userID != (m_DataManager.CheckLogin()).Item3.UserId)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            await m_DataManager.PutUserSetupAsync(userID, moduleID, setupData);
        }
        #endregion

        #region ActionsHandling

        #region public put methods

        /// <summary>
        /// Put an action data object.
        /// </summary>
        /// <param name="action">A reference to the complete action object.</param>
        /// <param name="publicData">The Data stored in the non encrypted part of the action data.
        /// Not available on public databses in free versions.</param>
        /// <param name="privateData">The Data stored in the encrypted part of the action data.</param>
        /// <param name="modifyFastView">Updates the fast views object.</param>
        /// <param name="fastView">If modifyFastView is true updates the fast view for this action.</param>
        /// <param name="modifyActionRefs">Updates the action reference data object.</param>
        /// <param name="actionReferenceIds">If modifyActionRefs is true updates the action reference object</param>
        public void PutAction(ref NoahDataObjects.Action action, byte[] publicData, byte[] privateData, bool modifyFastView, FastView fastView, bool modifyActionRefs, int[] actionReferenceIds)
        {
            // Only the connection is checked here. The action is passed by reference so that
            // CloudDataManager.PutAction can hand the caller back a changed Action.
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }          

            m_DataManager.PutAction(ref action, publicData, privateData, modifyFastView, fastView, modifyActionRefs, actionReferenceIds);
        }

        /// <summary>
        /// Delete an action and also delete the fastview related. Only Admin or owner with delete (test) action permission.
        /// </summary>
        /// <param name="actionID">ActionID</param>
        public async Task DeleteActionAsync(int actionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }      

            // The action, its session and that session's patient are loaded in turn, each waited
            // on synchronously. A failure in any of them surfaces as an AggregateException around
            // NoahDatabaseReadErrorException, and nothing is deleted.
            var action = this.GetActionAsync(actionID).Result;
            var session = this.GetSessionAsync(action.SessionID).Result;
            var patient = this.GetPatientAsync(session.m_intN_PatientID).Result;
            // The delete-test-action right is read from PermissionsHelper.CurrentUser, not through
            // m_DataManager as the other permission checks are.
            var bCanDeleteTestAction = PermissionsHelper.CurrentUser.CanDeleteTestAction();
            var bIsRootPatient = await PatientHelpersCloud.IsPatientInRootPatientsAsync(this, session.m_intN_PatientID);
            // Deletion is allowed when the patient is a root patient or the user may delete test
            // actions. Failing both, it is still allowed for an action with a non-zero BoundTo on
            // a patient whose TestPatient is non-zero. For example, with no permission and a
            // non-root patient, BoundTo 3 and TestPatient 1 give true, while BoundTo 0 gives
            // false.
            var bAllowed = bIsRootPatient || bCanDeleteTestAction;
            if (bAllowed == false && action.BoundTo != 0 && patient.TestPatient != 0)
            {
                bAllowed = true;
            }

            // When deletion is not allowed, the method returns normally, without deleting and
            // without raising an error, so callers cannot tell a refusal from success.
            if (bAllowed)
            {
                await m_DataManager.DeleteActionAsync(actionID);
            }
        }
        #endregion

        #region public session methods

        /// <summary>
        /// Puts a session object into the database.
        /// </summary>
        public void PutSession(ref Session session)
        {
            // The ref parameter is passed on by value, so this method never reassigns the caller's
            // variable; any change reaches the caller only through the Session object itself. Only
            // the connection is checked.
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }      

            m_DataManager.PutSessionPrivate(session);
        }


        #endregion

        #region public get methods

        /// <summary>
        /// Fills fastView from the data manager for the given action. Apart from the connection
        /// guard, nothing is checked or translated here.
        /// </summary>
        public void GetFastView(int actionID, out FastView fastView)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }      

            m_DataManager.GetFastView(actionID, out fastView);
        }

        /// <summary>
        /// Both out arrays are filled by CloudDataManager.GetActionData: the first for the public
        /// part of the action and the second for the private part.
        /// </summary>
        public void GetActionData(int actionID, out byte[] publicData, out byte[] privateData)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }      

            m_DataManager.GetActionData(actionID, out publicData, out privateData);
        }


        #endregion

        /// <summary>
        /// Removes the fast view of one action; only the connection is checked.
        /// </summary>
        public async Task DeleteFastViewAsync(int actionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }      

            await m_DataManager.DeleteFastViewAsync(actionID);
        }

        #endregion

        #region SessionHandling

        public async Task<Session[]> GetSessionsAsync(int patientID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // The sessions of a patient are listed only after the same read-access check as
            // patient setups, and lookup failures become NoahDatabaseReadErrorException.
            bool bIsAllowedToReadOtherUsersPatients = await PermissionsHelper.IsAllowedToReadOtherPatientsAsync(m_DataManager);
            bool bHasAccessToPatient = await PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, patientID, bIsAllowedToReadOtherUsersPatients, false);
            if (false == bHasAccessToPatient)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            Session[] b8;

            try
            {
                b8 = await m_DataManager.GetSessionsForPatientAsync(patientID);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return b8;
        }

        /// <summary>
        /// Gets a session depicted by the session ID.
        /// </summary>
        /// <param name="sessionID">SessionID key of the session data object.</param>
        /// <exception cref="NoahDatabaseReadErrorException"></exception>
        public async Task<Session> GetSessionAsync(int sessionID)
        {
            // Reads a single session by id and translates failures into
            // NoahDatabaseReadErrorException. DeleteSessionAsync, GetActionsAsync,
            // DeleteActionAsync and GetActionReferencesAsync use it to find the patient behind a
            // session.
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            Session b8;
            try
            {
                b8 = await m_DataManager.GetSessionAsync(sessionID);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return b8;
        }

        /// <summary>
        /// GUID overload with the same error translation.
        /// </summary>
        public async Task<Session> GetSessionAsync(System.Guid sessionGuid)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            Session b8;
            try
            {
                b8 = await m_DataManager.GetSessionAsync(sessionGuid);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return b8;
        }

        public async Task DeleteSessionAsync(int sessionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // The session and its patient are loaded synchronously before the decision. Deletion
            // is allowed when the patient has a positive NTestOfPatient count, is a root patient,
            // or the user may delete other users' patients. Because of short-circuiting, the
            // root-patient query runs only when the test count is zero or less.
            bool bIsAllowedDeleteOtherUsersPatient = await PermissionsHelper.IsAllowedToDeleteOtherUsersPatientsAsync(m_DataManager);

            var o = this.GetSessionAsync(sessionID).Result;
            var p = this.GetPatientAsync(o.m_intN_PatientID).Result;
            var bIsRootOrTestPatient = PatientHelpersCloud.NTestOfPatient(p) > 0 || await PatientHelpersCloud.IsPatientInRootPatientsAsync(this, p.m_intN_PatientID);
            var bAllowed = bIsRootOrTestPatient || bIsAllowedDeleteOtherUsersPatient;
            // A refused deletion returns quietly, as in DeleteActionAsync, with nothing removed.
            if (bAllowed)
            {
                await m_DataManager.DeleteSessionAsync(sessionID);
            }
        }
        


        #endregion

        #region actions

        public async Task<NoahDataObjects.Action[]> GetActionsAsync(int sessionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Actions belong to a session, so the access test is made against the patient of that
            // session, which is loaded first. The session lookup itself is waited on
            // synchronously.
            bool bIsAllowedToReadOtherUsersPatients = await PermissionsHelper.IsAllowedToReadOtherPatientsAsync(m_DataManager);

            var session = this.GetSessionAsync(sessionID).Result;
            bool bHasAccessToPatient = await PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, session.m_intN_PatientID, bIsAllowedToReadOtherUsersPatients, false);
            if (false == bHasAccessToPatient)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            NoahDataObjects.Action[] actions;

            try
            {
                actions = await m_DataManager.GetActionsForSessionAsync(sessionID);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }
            return actions;
        }

        public async Task<int[]> GetActionReferencesAsync(int actionId)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Same chain as DeleteActionAsync (action, then session, then patient), but every step
            // is waited on synchronously and only the final reference list is awaited. A refusal
            // throws NO_ACCESSRIGHTS_FOR_USER; the list is returned as the data manager gives it.
            bool bIsAllowedToReadOtherUsersPatients = PermissionsHelper.IsAllowedToReadOtherPatientsAsync(m_DataManager).Result;

            var action = this.GetActionAsync(actionId).Result;

            var session = this.GetSessionAsync(action.SessionID).Result;
            bool bHasAccessToPatient = PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, session.m_intN_PatientID, bIsAllowedToReadOtherUsersPatients, false).Result;
            if (false == bHasAccessToPatient)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            return await m_DataManager.GetActionReferencesAsync(actionId);
        }

        /// <summary>
        /// Private pass-through that removes the reference list of one action after the connection
        /// guard.
        /// </summary>
        private async Task DeleteActionReferencesAsync(int actionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            await m_DataManager.DeleteActionReferencesAsync(actionID);
        }

        /// <summary>
        /// Stores the reference ids for an action. Only the connection is checked, and the array is
        /// forwarded as given.
        /// </summary>
        public async Task PutActionReferencesAsync(int actionID, int[] actionReferences)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            await m_DataManager.PutActionReferencesAsync(actionID, actionReferences);
        }


        #endregion

        #region ActionCollections

        /// <summary>
        /// Returns the actions collected for one module; failures become
        /// NoahDatabaseReadErrorException.
        /// </summary>
        public async Task<NoahDataObjects.Action[]> GetActionCollectionAsync(int moduleID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            NoahDataObjects.Action[] actions;

            try
            {
                actions = await m_DataManager.GetActionCollectionAsync(moduleID);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }
            return actions;
        }



        #endregion




        /// <summary>
        /// Updates the DatabaseUpdateNotifier with notifications of data object changes.
        /// </summary>
        /// <returns>returns null in case of error. Otherwise the Exception need to be stored inside the DatabaseNotification</returns>
        public DatabaseNotification HandleNoahDataObjectWrapper(ref object noahDataObjectWrapper)
        {
            // Null also comes back when the inner method finds no mapping for the wrapper. A null
            // result therefore does not by itself mean an exception happened; the log entry is the
            // only difference.
            DatabaseNotification databaseNotification;
            try
            {
                databaseNotification = HandleNoahDataObjectWrapperInner(ref noahDataObjectWrapper);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError("Error in HandleNoahDataObjectWrapper: " + e.ToString());
                databaseNotification = null;
            }
            return databaseNotification;
        }

        /// <summary>
        /// This one must be private (directly or indirectly) so that it isn't called directly.  Otherwise nice dubs exception handler to be called by any exceptions not handled here.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private DatabaseNotification HandleNoahDataObjectWrapperInner(ref object noahDataObjectWrapper)
        {
            // Translates a wrapper into a notification in two steps: the wrapper kind picks the
            // case, and for the two general notification cases m_Type picks the DataObjectTypes
            // value. Among the suffixed kinds, "0" mostly yields RequestCompleted and "1" yields
            // ResultsReceived. UserPermissions0 is the exception and yields ResultsReceived. Every
            // notification built here has origin CloudDB.
            cLogManager.DefaultLogManager.LogInfo("NoahDatabaseCoreCloud.HandleNoahDataObjectWrapper started.");
            DatabaseNotification databaseNotification = null;

            // The parameter is a ref object but is only read here; anything that is not a
            // NoahDataObjectWrapper goes to the else branch.
            if (noahDataObjectWrapper is NoahDataObjectWrapper noahDataObjectWrapperCast)
            {
                Type noahDataObjectWrapperCasted_DataType = noahDataObjectWrapperCast.m_Type;
                DatabaseNotification.Origins origin = DatabaseNotification.Origins.CloudDB;
                Guid guid = noahDataObjectWrapperCast.m_objGuid;
                // m_intIDList is attached only to the notifications built in the
                // DatabaseNotification0 case; all other notifications are built without an id
                // list.
                int[] integerList = noahDataObjectWrapperCast.m_intIDList;
                switch (noahDataObjectWrapperCast.m_NoahDataObjectWrapperType)
                {
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeDatabaseNotification:
                        // Types are compared with ==, so only the exact listed types match. A
                        // derived type, or an array where a single object is listed, gets no
                        // branch and the result stays null. Preference[] is recognised only in
                        // this case, and Patient[] only in the next.
                        if (noahDataObjectWrapperCasted_DataType == typeof(NoahDataObjects.Action))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.Actions, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(Patient))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.Patients, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(User))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.Users, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(Session))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.Sessions, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(UnBoundAction))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.UnBoundActions, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(Preference[]))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.Preferences, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        }
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeDatabaseNotification0:
                        if (noahDataObjectWrapperCasted_DataType == typeof(NoahDataObjects.Action))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.Actions, guid, DatabaseNotification.Reasons.RequestCompleted, origin, integerList);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(Patient[]))
                        {
                            // A Patient[] payload is handed to
                            // HandleNoahDataObjectWrapperInnerPatientGroups with the same wrapper.
                            databaseNotification = HandleNoahDataObjectWrapperInnerPatientGroups(ref noahDataObjectWrapper);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(Patient))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.Patients, guid, DatabaseNotification.Reasons.RequestCompleted, origin, integerList);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(User))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.Users, guid, DatabaseNotification.Reasons.RequestCompleted, origin, integerList);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(Session))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.Sessions, guid, DatabaseNotification.Reasons.RequestCompleted, origin, integerList);
                        }
                        else if (noahDataObjectWrapperCasted_DataType == typeof(UnBoundAction))
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.UnBoundActions, guid, DatabaseNotification.Reasons.RequestCompleted, origin, integerList);
                        }
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeDatabaseNotificationError:
                        {
                            // Error wrappers return at once with reason SqlCmdError. The
                            // notification is built from m_guidDataObjectType rather than from a
                            // DataObjectTypes value.
                            return new DatabaseNotification(noahDataObjectWrapperCast.m_guidDataObjectType, guid, DatabaseNotification.Reasons.SqlCmdError, origin);
                        }
                    // These wrapper kinds produce no notification, so the method returns null for
                    // them.
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeResultRecords:
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypePatientSetupData:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.PatientSetup, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypePatientSetupData0:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.PatientSetup, guid, DatabaseNotification.Reasons.RequestCompleted, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypePatientSetupDataError:
                        // Same error shape as the general notification error, for patient setup
                        // data.
                        return new DatabaseNotification(noahDataObjectWrapperCast.m_guidDataObjectType, guid, DatabaseNotification.Reasons.SqlCmdError, origin);
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeActions:
                        break;
                    // Filtered session and action results share their DataObjectTypes values. The
                    // ActionsAll cases further down produce exactly the same notifications as
                    // Actions0 and Actions1, so a receiver cannot tell them apart.
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeSessions0:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.SessionsFiltered, guid, DatabaseNotification.Reasons.RequestCompleted, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeSessions1:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.SessionsFiltered, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeActions0:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.ActionsFiltered, guid, DatabaseNotification.Reasons.RequestCompleted, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeActions1:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.ActionsFiltered, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeActionsAll0:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.ActionsFiltered, guid, DatabaseNotification.Reasons.RequestCompleted, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeActionsAll1:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.ActionsFiltered, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        break;
                    // These three error kinds all become InternalError notifications and differ
                    // only in their Reasons value.
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeMDIOpenError:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.InternalError, guid, DatabaseNotification.Reasons.FileAccessError, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeMDIAttachToProcessError:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.InternalError, guid, DatabaseNotification.Reasons.MDIAttachToProcessError, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeMDIReleaseError:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.InternalError, guid, DatabaseNotification.Reasons.MDIReleaseError, origin);
                        break;
                    // Connection problems get their own DataObjectTypes value, with reason
                    // ServerRequestError.
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeServerConnectionError:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.ServerConnectionError, guid, DatabaseNotification.Reasons.ServerRequestError, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeActionRefList:
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.PatientIdentifications:
                        break;
                    // For manufacturer setup, a single setup and a setup string report
                    // ResultsReceived, while ManufacturerSetupString0 reports completion of the
                    // ManufacturerSetupStringAll request.
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeManufacturerSetup:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.ManufacturerSetup, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeManufacturerSetupString:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.ManufacturerSetupString, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        break;
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeManufacturerSetupString0:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.ManufacturerSetupStringAll, guid, DatabaseNotification.Reasons.RequestCompleted, origin);
                        break;                    
                    // Unlike the other suffix-0 cases, this one reports ResultsReceived.
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeUserPermissions0:
                        databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.UserPermissionLevels, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        break;
                    // Any wrapper kind not listed above leaves the result null.
                    default:
                        break;
                }
            }
            else
            {
                // Debug.Assert is compiled only into debug builds. In a release build, a wrong
                // argument type just yields null with no log entry.
                Debug.Assert(false, "NoahDataObjectWrapper object expected, but it not what we thought it was, so no notification can be returned.");
                databaseNotification = null;
            }
            return databaseNotification;
        }

        /// <summary>
        /// This one must be private (directly or indirectly) so that it isn't called directly.  Otherwise nice dubs exception handler to be called by any exceptions not handled here.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private DatabaseNotification HandleNoahDataObjectWrapperInnerPatientGroups(ref object noahDataObjectWrapper)
        {
            // Builds a PatientsFiltered notification with reason ResultsReceived for exactly one
            // combination: wrapper kind DatabaseNotification, m_Type equal to Patient, and
            // m_iParam, read as a DatabaseNotification.Actions value, equal to AddChildren. Every
            // other input, including a non-wrapper object, returns null.
            DatabaseNotification databaseNotification = null;

            if (noahDataObjectWrapper is NoahDataObjectWrapper noahDataObjectWrapperCast)
            {
                DatabaseNotification.Origins origin = DatabaseNotification.Origins.CloudDB;
                Guid guid = noahDataObjectWrapperCast.m_objGuid;
                int[] integerList = noahDataObjectWrapperCast.m_intIDList;

                switch (noahDataObjectWrapperCast.m_NoahDataObjectWrapperType)
                {
                    case NoahDataObjectWrapper.NoahDataObjectWrapperTypes.NoahDataObjectWrapperTypeDatabaseNotification:
                        if (noahDataObjectWrapperCast.m_Type == typeof(Patient) && (DatabaseNotification.Actions)noahDataObjectWrapperCast.m_iParam == DatabaseNotification.Actions.AddChildren)
                        {
                            databaseNotification = new DatabaseNotification(DatabaseNotification.DataObjectTypes.PatientsFiltered, guid, DatabaseNotification.Reasons.ResultsReceived, origin);
                        }
                        break;
                    default:
                        break;
                }
            }
            return databaseNotification;
        }




        /// <exception cref="NoahDatabaseWriteErrorException"></exception>       
        public async Task DeletePatientIdentificationAsync(int patientID, int manufactureID, string identification)
        {
            // Two gates run in order: access to the patient under the delete permission, then
            // HasAccessToManIDAsync for the manufacturer id. A caller failing both sees
            // NO_ACCESSRIGHTS_FOR_USER, because the patient test comes first. A manufacturer
            // refusal has its own code, NO_ACCESSRIGHTS_FOR_MANID.
            bool bIsAllowedToDeleteOtherUsersPatients = await PermissionsHelper.IsAllowedToDeleteOtherUsersPatientsAsync(m_DataManager);
            bool bHasAccessToPatientID = await PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, patientID, bIsAllowedToDeleteOtherUsersPatients, false);
            if (false == bHasAccessToPatientID)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }
            bool bHasAccessToManufactureID = await m_DataManager.HasAccessToManIDAsync(manufactureID);

            if (false == bHasAccessToManufactureID)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_MANID);
            }

            await m_DataManager.DeletePatientIdentificationAsync(patientID, manufactureID, identification);
        }

        public async Task<int[]> GetPatientFromIdentificationAsync(string identification, int manufactureID)
        {
            // Looks up the patients carrying the identification for the manufacturer, then filters
            // that list by what the current user may read. The filter uses the read-others
            // permission fetched synchronously here.
            bool bIsAllowedToReadOtherUsersPatients = PermissionsHelper.IsAllowedToReadOtherPatientsAsync(m_DataManager).Result;
            int[] patientList;

            patientList = await m_DataManager.GetPatientFromIdentificationAsync(identification, manufactureID);

            int[] allowedPatientsList;
            try
            {
                allowedPatientsList = await m_DataManager.RemoveDeniedPatientsFromArrayAsync(patientList, bIsAllowedToReadOtherUsersPatients);
            }
            catch (NoahException e)
            {
                // When the filter raises NO_PATIENTS, the caller receives an empty array instead
                // of an exception. Any other NoahException is rethrown, and other exception types
                // are not caught here.
                if (e.ErrorCode == ENOAHErrorCode.NOAH_ERROR_NO_PATIENTS)
                {
                    allowedPatientsList = new int[] { };
                }
                else
                {
                    throw e;
                }
            }

            return allowedPatientsList;
        }

        public async Task PutPatientIdentificationAsync(int patientID, int manufactureID, string identification)
        {
            // Mirror of DeletePatientIdentificationAsync, using the write permission and true as
            // the access test's last argument. The same two gates run in the same order before the
            // identification is stored.
            bool bIsAllowedToWriteOtherUsersPatients = await PermissionsHelper.IsAllowedToWriteOtherUsersPatientsAsync(m_DataManager);
            bool bHasAccessToPatientID = await PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, patientID, bIsAllowedToWriteOtherUsersPatients, true);
            if (false == bHasAccessToPatientID)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }
            bool bHasAccessToManufactureID = await m_DataManager.HasAccessToManIDAsync(manufactureID);

            if (false == bHasAccessToManufactureID)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_MANID);
            }

            await m_DataManager.PutPatientIdentificationAsync(patientID, manufactureID, identification);            
        }

        public async Task<ManufacturerSetup[]> GetManufacturerSetupAsync(int manufacturerid, string[] keys)
        {
            // Manufacturer setup is configuration data, so the gate is the read-configuration
            // permission rather than a patient test. The keys array is forwarded unchanged. Read
            // failures become NoahDatabaseReadErrorException, while a refusal stays NoahException.
            bool bIsAllowedToReadConfiguration = await PermissionsHelper.IsAllowedToReadConfigurationAsync(m_DataManager);
            if (bIsAllowedToReadConfiguration == false)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            ManufacturerSetup[] setup;
            try
            {
                setup = await m_DataManager.GetManufacturerSetupAsyncPrivate(manufacturerid, keys);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return setup;
        }


        public async Task<string[]> GetManufacturerSetupKeysAsync(int manufacturerid)
        {
            // Same gate as GetManufacturerSetupAsync, fetched synchronously. Returns the key names
            // stored for the manufacturer, with read failures translated the same way.
            bool bIsAllowedToReadConfiguration = PermissionsHelper.IsAllowedToReadConfigurationAsync(m_DataManager).Result;
            if (bIsAllowedToReadConfiguration == false)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            string[] keys;
            try
            {
                keys = await m_DataManager.GetManufacturerSetupKeysAsyncPrivate(manufacturerid);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError(e.ToString());
                throw new NoahDatabaseReadErrorException();
            }

            return keys;
        }

        public async Task PutManufacturerSetupAsync(ManufacturerSetup[] setupdata)
        {
            // Writing manufacturer setup needs the write-configuration permission; the array is
            // passed on and failures are not translated.
            bool bIsAllowedWriteConfiguration = await PermissionsHelper.IsAllowedToWriteConfigurationAsync(m_DataManager);
            if (bIsAllowedWriteConfiguration == false)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            await m_DataManager.PutManufacturerSetupAsyncPrivate(setupdata);
        }

        public async Task PutAppPermissionsAsync(AppPermission[] appPermissions)
        {
            // App permissions are changed only with the write-configuration permission, which is
            // read synchronously before the awaited store.
            bool bIsAllowedToWriteConfiguration = PermissionsHelper.IsAllowedToWriteConfigurationAsync(m_DataManager).Result;
            if (false == bIsAllowedToWriteConfiguration)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            await m_DataManager.PutAppPermissionsAsyncPrivate(appPermissions);
        }

        /// <summary>
        /// Forwards directly to the data manager.
        /// </summary>
        public async Task<AppPermission[]> GetAppPermissionsAsync()
        {
            return await m_DataManager.GetAppPermissionsAsyncPrivate();
        }

        public async Task DelAppPermissionsAsync(AppPermission[] appPermissions)
        {
            // Removal uses the same write-configuration gate as PutAppPermissionsAsync.
            bool bIsAllowedToWriteConfiguration = PermissionsHelper.IsAllowedToWriteConfigurationAsync(m_DataManager).Result;
            if (false == bIsAllowedToWriteConfiguration)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            await m_DataManager.DelAppPermissionsAsyncPrivate(appPermissions);
        }


        #region public methods
        public async Task<Patient> PutPatientAsync(Patient patient)
        {
            // The access test uses the id inside the patient object, the write permission and true
            // as the last argument; both steps are waited on synchronously. The method returns the
            // Patient that PutPatientPrivate hands back, not the argument.
            bool bIsAllowedToWriteOtherUsersPatients = PermissionsHelper.IsAllowedToWriteOtherUsersPatientsAsync(m_DataManager).Result;
            bool bHasAccessToPatientID = PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, patient.m_intN_PatientID, bIsAllowedToWriteOtherUsersPatients, true).Result;
            if (false == bHasAccessToPatientID)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            return await m_DataManager.PutPatientPrivate(patient);
        }

        public async Task DeletePatientAsync(int patientID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Unlike DeleteSessionAsync and DeleteActionAsync, which return quietly, a refused
            // patient deletion throws NO_ACCESSRIGHTS_FOR_USER. The test runs under the delete
            // permission with false as its last argument.
            bool bIsAllowedToDeleteOtherUsersPatients = await PermissionsHelper.IsAllowedToDeleteOtherUsersPatientsAsync(m_DataManager);
            if (false == await PatientHelpersCloud.HasAccessToPatientAsync(m_DataManager, patientID, bIsAllowedToDeleteOtherUsersPatients, false))
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NO_ACCESSRIGHTS_FOR_USER);
            }

            await m_DataManager.DeletePatientAsync(patientID);
        }

        /// <summary>
        /// Creates the user, or updates the one of that id; answers the user's id.
        /// </summary>
        public async Task<int> PutUserAsync(NoahSystemCS_SharedLib.Noah4User user)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            return await m_DataManager.PutUserAsync(user);
        }

        public async Task<NoahDataObjects.Action[]> GetActionsAsync(int PatientID, ActionFilter ActionFilter)
        {
            // A patient-wide action query with a filter, forwarded straight to
            // GetActionsAsyncPrivate.
            return await m_DataManager.GetActionsAsyncPrivate(PatientID, ActionFilter);
        }

        /// <summary>
        /// Validates that the user login data is a valid login combination.
        /// </summary>
        /// <param name="username">The user login name a.k.a <paramref name="username"/>.</param>
        /// <param name="password">The password field can be either string or UserPasswordToken. The string must be the plain-text password and the token the hash of the password. While the plain text password is normally used when going through login, the hash is also supported for implmentations (e.g. desktop app) that handle password while internally they keep the token.</param>
        ///  <param name="userid">The user id, set only if the login credentials were correct</param>
        public bool ValidateLogin(Guid tenantId, string username, object password, out int userid)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Both branches turn the password into bytes and validate them with
            // UserPasswordTypes.eSet. A UserPasswordToken contributes its stored bytes, while any
            // other value is cast to string and converted by StaticEvaluateStringAsBytes. A value
            // that is neither a token nor a string makes the cast throw InvalidCastException.
            // userid is set by ValidateLogin_.
            if (password is UserPasswordToken token)
            {
                byte[] passwordbytes = token.GetValueBytes();
                return m_DataManager.ValidateLogin_(tenantId, username, passwordbytes, NoahDataObjectWrapper.UserPasswordTypes.eSet, out userid);
            }
            else
            {
                byte[] passwordbytes = UserPasswordToken.StaticEvaluateStringAsBytes((string)password);
                return m_DataManager.ValidateLogin_(tenantId, username, passwordbytes, NoahDataObjectWrapper.UserPasswordTypes.eSet, out userid);
            }
        }

        public async Task<object> DataAccessNoLoginAsync(object obj)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Passes the object through to DataAccessNoLogin after the connection guard.
            return await m_DataManager.DataAccessNoLogin(obj);
        }

        /// <summary>
        /// The patients of a query page (search text, columns, skip, take); the total of the query
        /// comes back in QueryTotalNoOfPatients.
        /// </summary>
        public Noah4Patient[] GetNoah4Patients(Noah4GetPatients noah4getpatients, ref int? QueryTotalNoOfPatients)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            return m_DataManager.GetNoah4Patients(noah4getpatients, ref QueryTotalNoOfPatients);
        }

        public async Task<int> GetNoah4PatientsCountAsync(Noah4GetPatients noah4getpatients)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            // Returns only the number of patients matching the query, without fetching a page.
            return await m_DataManager.GetNoah4PatientsCountAsync(noah4getpatients);
        }

        public async Task<int[]> GetUnBoundActionIDsAsync(DateTime startDate, DateTime endDate)
        {
            // The unbound-action members from here to GetUnBoundActionReferencesAsync are direct
            // pass-throughs; here, the date range selects which action ids come back.
            return await m_DataManager.GetUnboundActionIDsAsync(startDate, endDate);
        }

        public async Task<UnBoundAction> GetUnBoundActionAsync(int ActionID)
        {
            return await m_DataManager.GetUnboundActionAsync(ActionID);
        }

        public void PutUnBoundAction(ref UnBoundAction action, byte[] publicData, byte[] privateData)
        {
            // The action is passed by reference so that the data manager can hand back a changed
            // UnBoundAction; the public and private byte arrays are stored with it.
            m_DataManager.PutUnBoundAction(ref action, publicData, privateData);
        }
        public void GetUnBoundActionData(int actionID, out byte[] publicData, out byte[] privateData)
        {
            // Fills the two out arrays with the public and private parts of the unbound action.
            m_DataManager.GetUnBoundActionData(actionID, out publicData, out privateData);
        }

        public async Task<int[]> GetUnBoundActionReferencesAsync(int actionID)
        {
            return await m_DataManager.GetUnBoundActionReferencesAsync(actionID);
        }


        #endregion


        public async Task DeleteUnBoundActionAsync(int actionID)
        {
            try
            {
                // A failed delete is logged, then retried once if the logged-in user is an
                // administrator (IsAdmin non-zero); an exception from that second attempt reaches
                // the caller. A non-administrator gets the first exception rethrown with throw;,
                // which keeps its original stack trace.
                await m_DataManager.DeleteUnBoundActionAsync(actionID);
            }
            catch (Exception e)
            {
                cLogManager.DefaultLogManager.LogError("exception trying to delete unbound action: " + e.ToString());
                // CheckLogin runs inside the catch, so if it fails, its exception replaces the
                // original one.
                bool bIsAdmin = (this.m_DataManager.CheckLogin()).Item3.IsAdmin != 0;
                if (bIsAdmin)
                {
                    await m_DataManager.DeleteUnBoundActionAsync(actionID);
                }
                else
                {
                    throw;
                }
            }
        }

        public async Task DeleteUnBoundActionReferencesAsync(int actionID)
        {
            // Removes the reference list of an unbound action.
            await m_DataManager.DeleteUnBoundActionReferencesAsync(actionID);
        }

        public async Task PutUnBoundActionReferencesAsync(int actionID, int[] actionReferences)
        {
            // Stores the reference ids of an unbound action as given.
            await m_DataManager.PutUnBoundActionReferencesAsync(actionID, actionReferences);
        }

        #region archived actions

        /// <summary>
        /// Archives the action as it is now: the copy gets an id of its own and is listed among the
        /// action's archived actions, not among the actions.
        /// </summary>
        public async Task<NoahDataObjects.Action> ArchiveActionAsync(int actionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            return await m_DataManager.ArchiveActionAsync(actionID);
        }

        /// <summary>
        /// Lists the archived copies made from one action by ArchiveActionAsync.
        /// </summary>
        public async Task<NoahDataObjects.Action[]> GetArchivedActionsAsync(int actionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            return await m_DataManager.GetArchivedActionsAsync(actionID);
        }

        /// <summary>
        /// Deletes the archived copies belonging to the given action id, after the connection
        /// guard.
        /// </summary>
        public async Task DeleteArchivedActionsAsync(int actionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            await m_DataManager.DeleteArchivedActionsAsync(actionID);
        }

        /// <summary>
        /// Unbound counterpart of ArchiveActionAsync, returning the archived UnBoundAction.
        /// </summary>
        public async Task<UnBoundAction> ArchiveUnBoundActionAsync(int actionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            return await m_DataManager.ArchiveUnBoundActionAsync(actionID);
        }

        /// <summary>
        /// Lists the archived copies of an unbound action.
        /// </summary>
        public async Task<UnBoundAction[]> GetArchivedUnBoundActionsAsync(int actionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            return await m_DataManager.GetArchivedUnBoundActionsAsync(actionID);
        }

        /// <summary>
        /// Deletes the archived copies belonging to an unbound action id.
        /// </summary>
        public async Task DeleteArchivedUnBoundActionsAsync(int actionID)
        {
            if (null == m_DataManager)
            {
                throw new NoahException(ENOAHErrorCode.NOAH_ERROR_NOT_CONNECTED);
            }

            await m_DataManager.DeleteArchivedUnBoundActionsAsync(actionID);
        }

        #endregion

        public async Task SetPreferenceAsync(int id, byte[] preference, bool bAllowUpdate)
        {
            // Stores preference bytes under an integer id; bAllowUpdate is forwarded unchanged.
            await m_DataManager.SetPreferenceAsync(id, preference, bAllowUpdate);
        }

        public async Task<byte[]> GetPreferenceAsync(int id)
        {
            // Returns the preference bytes stored under the id.
            return await m_DataManager.GetPreferenceAsync(id);
        }

        /// <summary>
        /// Queries the database server about the login system used.
        /// </summary>
        private async Task<LoginSystemInf> GetLoginSystemInfAsync()
        {
            // LoginSystemInf is a struct: it is declared without new and its fields are set one by
            // one, which C# allows only for value types. Every field must be assigned before the
            // value can be returned.
            LoginSystemInf loginSysInfo;
            loginSysInfo.nLoginSystemType = (LoginSystemInf.Noah3LoginType)(await m_DataManager.GetLoginSystemAsync());
            int nBuildIn = await m_DataManager.GetLoginSystemBuiltInUsersAsync();
            // Each flag tests its own mask against the built-in-users bit set, so several flags
            // can be true at once. For example, if nBuildIn has the LoginUserNoah bit and no
            // other, only bUserNoah is true, unless another mask shares that bit.
            loginSysInfo.bUserRapreg = (nBuildIn & m_DataManager.LoginBulittInUserAll) != 0;
            loginSysInfo.bUserNoah = (nBuildIn & m_DataManager.LoginUserNoah) != 0;
            loginSysInfo.bUserGalsaza = (nBuildIn & m_DataManager.LoginUserGalsaza) != 0;

            return (loginSysInfo);
        }

        public async Task<NoahDataObjects.Action> GetActionAsync(int actionid)
        {
            // Action reads go straight to the data manager; DeleteActionAsync and
            // GetActionReferencesAsync use this integer overload.
            return await m_DataManager.GetActionAsync(actionid);
        }

        public async Task<NoahDataObjects.Action> GetActionAsync(Guid actionGuid)
        {
            // GUID overload of the action read.
            return await m_DataManager.GetActionAsync(actionGuid);
        }


        public async Task<UnBoundAction[]> GetUnBoundActionsAsync(int[] actionIDs)
        {
            // Fetches the actions one after another, awaiting each before the next, so the results
            // keep the order of actionIDs. An empty array yields an empty result, and a failure
            // stops the loop with its exception.
            UnBoundAction[] unboundActions = new UnBoundAction[actionIDs.Length];
            int index = 0;

            foreach (var id in actionIDs)
            {
                unboundActions[index++] = await this.GetUnBoundActionAsync(id);
            }
            return unboundActions;
        }



        /// <summary>
        /// Starts del through the delegate BeginInvoke pattern and files it under a new GUID
        /// string, which is returned as the job id. The table entry holds the IAsyncResult and the
        /// delegate, which FinishJob needs to call EndInvoke, plus the start time as LastPingTime.
        /// </summary>
        private string StartJob(AsyncMethodCaller del, object a)
        {
            string ret;
            lock (lockJobs)
            {
                Guid guid = Guid.NewGuid();
                ret = guid.ToString();

                var iasyncresult = del.BeginInvoke(a, null, null);

                JobInfo j = new JobInfo();
                j.iasyncresult = iasyncresult;
                j.del = del;
                j.LastPingTime = DateTime.Now;
                jobs.Add(ret, j);
            }
            return ret;
        }
        /// <summary>
        /// Removes only the table entry. An invocation already running is not stopped, and
        /// afterwards FinishJob treats the id as unknown.
        /// </summary>
        private void CancelJob(string jobid)
        {
            lock (lockJobs)
            {
                jobs.Remove(jobid);
            }
            return;
        }
        /// <summary>
        /// For a known id, EndInvoke waits for the delegate to finish and returns its result, and
        /// the entry is removed. An unknown or cancelled id returns the boxed value false, which
        /// callers cannot tell apart from a delegate that itself returned false.
        /// </summary>
        private object FinishJob(string jobid)
        {
            object ret;
            lock (lockJobs)
            {
                if (jobs.ContainsKey(jobid))
                {
                    var job = jobs[jobid];
                    ret = job.del.EndInvoke(job.iasyncresult);
                    jobs.Remove(jobid);
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// The signature every job delegate must have: one object in, one object out.
        /// </summary>
        internal delegate object AsyncMethodCaller(object objectFromServer);
        /// <summary>
        /// One entry of the job table per started job.
        /// </summary>
        internal class JobInfo
        {
            internal IAsyncResult iasyncresult;
            internal AsyncMethodCaller del;
            internal DateTime LastPingTime;
        };

        /// <summary>
        /// Both the lock and the table are static, so job ids are shared by every instance of this
        /// class in the process rather than kept per instance.
        /// </summary>
        static object lockJobs = new object();
        static Dictionary<string, JobInfo> jobs = new Dictionary<string, JobInfo>();

        static Thread watchJobs = null;


        /// <summary>
        /// Returns 1 when the id is known and its invocation has completed, and 0 when it is still
        /// running, unknown or already finished. For example, right after StartJob the status is
        /// usually 0; once the delegate returns it is 1 until FinishJob removes the entry, after
        /// which it is 0 again.
        /// </summary>
        private int JobStatus(string jobid)
        {
            int ret = 0;

            if (jobs.ContainsKey(jobid))
            {
                var job = jobs[jobid];

                if (job.iasyncresult.IsCompleted) ret = 1;
            }
            return ret;
        }
        /// <summary>
        /// Connects the configuration and data managers to the server.
        /// </summary>
        public async Task ConnectAsync()
        {
            // log4net is configured from Noah3.config in the process's current directory, not the
            // assembly's folder, so the working directory at call time decides which file is read.
            log4net.Config.XmlConfigurator.Configure(new Uri(Directory.GetCurrentDirectory() + "/Noah3.config"));

            // The two managers connect one after the other, configuration first, each ConnectAsync
            // starting on a thread-pool thread through Task.Run. If the first fails, the exception
            // ends this method before the data manager tries to connect.
            await Task.Run(async () => await m_DataCfgManager.ConnectAsync().ConfigureAwait(true));
            await Task.Run(async () => await m_DataManager.ConnectAsync().ConfigureAwait(true));           
        }

        /// <summary>
        /// Starts the event based sync process and this function will do it from now on every day, in case of error try again in 1 minute.
        /// </summary>
        public async Task <Guid> EnsureEventSubscrSetUpAsync()
        {
            return await m_DataManager.EnsureEventSubscrSetUpAsync();
        }

        public async Task InvalidateAuthenticationAsync()
        {
            // Authentication is invalidated in the configuration interface first, when it exists,
            // and then in the data manager.
            if (null != m_DataCfgManager)
            {
                await (m_DataCfgManager as NoahCloudCfgDatabaseInterface).InvalidateAuthentication();
            }

            await m_DataManager.InvalidateAuthentication();
        }
        public async Task LogOffOnThisDeviceAsync()
        {
            if (null != m_DataCfgManager)
            {
                // Logs off the configuration interface first, then the data manager. The bare
                // braces below only scope the second task variable so that its name can be reused.
                var task = (m_DataCfgManager as NoahCloudCfgDatabaseInterface).LogOffOnThisDevice();
                await task;
            }

            {
                var task = m_DataManager.LogOffOnThisDevice();
                await task;
            }
        }

        #region cfg data access handling

        /// <summary>
        /// Reads DataCfgManager from the data manager rather than returning the m_DataCfgManager
        /// field.
        /// </summary>
        public NoahCloudCfgDatabaseInterface CfgDatabaseInterface
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return m_DataManager.DataCfgManager; }
        }

        /// <summary>
        /// The configuration lists below all go through m_DataManager.DataCfgManager, cast with as.
        /// If that property held some other type, the cast would give null and the call would throw
        /// NullReferenceException.
        /// </summary>
        public async Task<List<ActionCategory>> GetActionCategoriesAsync()
        {
            return await (m_DataManager.DataCfgManager as NoahCloudCfgDatabaseInterface).GetActionCategories();
        }

        public async Task<List<NoahGlobalObjects.DataType>> GetDataTypesAsync()
        {
            return await (m_DataManager.DataCfgManager as NoahCloudCfgDatabaseInterface).GetDataTypes();
        }

        public async Task<List<Manufacturer>> GetManufacturersAsync()
        {
            return await (m_DataManager.DataCfgManager as NoahCloudCfgDatabaseInterface).GetManufacturers();
        }

        public async Task<List<ModuleCategory>> GetModuleCategoriesAsync()
        {
            return await (m_DataManager.DataCfgManager as NoahCloudCfgDatabaseInterface).GetModuleCategories();
        }

        public async Task<List<Protocol>> GetProtocolsAsync()
        {
            return await (m_DataManager.DataCfgManager as NoahCloudCfgDatabaseInterface).GetProtocols();
        }

        public async Task<NoahGlobalFiles> GetLatestNoahGlobalFileAsync(NoahGlobalFilesType fileType)
        {
            // Returns the newest global file of the requested type.
            return await (m_DataManager.DataCfgManager as NoahCloudCfgDatabaseInterface).GetLatestNoahGlobalFileAsync(fileType);

        }
        #endregion

        #region hippa log

        public async Task HIPAALogAddRecAsync(HIPAALogRec hlr)
        {
            // A record is sent only when the capabilities include HIPAALOG_NOAH_RECORDING_IS_ON;
            // otherwise it is dropped without error. The capabilities come synchronously from the
            // m_DataCfgManager field, while the record is written through
            // m_DataManager.DataCfgManager.
            if ((NoahDataInterfaces.HIPAALogCapabilities.HIPAALOG_NOAH_RECORDING_IS_ON & m_DataCfgManager.HIPAALogGetCapabiltiesAsync().Result) != NoahDataInterfaces.HIPAALogCapabilities.HIPAALOG_NONE)
            {
                await (m_DataManager.DataCfgManager as NoahCloudCfgDatabaseInterface).HIPAALogAddRecAsync(hlr);
            }
        }

        public async Task<NoahDataInterfaces.HIPAALogCapabilities> HIPAALogGetCapabiltiesAsync()
        {
            // Returns the capabilities as reported through the data manager's configuration
            // interface; the add method above reads them from the field instead.
            return (await (m_DataManager.DataCfgManager as NoahCloudCfgDatabaseInterface).HIPAALogGetCapabiltiesAsync());
        }
        #endregion


        #region commands
        #region cache handling

        //needs to be on instance level since cache classes were stablished per instance to facilitate parallel tests
        #region FastViews

        public void FastViewsEnabledCacheClear()
        {
            // The cache helpers check m_DataManager and, after disposal, do nothing or return null
            // instead of throwing NOT_CONNECTED like the data methods. This one empties the cache
            // of enabled fast views.
            if (null != m_DataManager)
            {
                m_DataManager.FastViewsEnabledCache.Clear();
            }
        }

        #endregion FastViews
        #region Events

        public object GetFromEventOriginCache(EventOriginsCacheKey context, Guid name)
        {
            if (null != m_DataManager)
            {
                // Looks up the event-origin cache by context and GUID name. Null comes back both
                // after disposal and whenever the cache itself returns null.
                return m_DataManager.EventOriginsCache.Get(context, name);
            }
            return null;
        }
        #endregion Events

        #region PatientLegacyIds

        public void PatientLegacyIdsCacheRemove(int patientId)
        {
            if (null != m_DataManager)
            {
                // Drops the patient's legacy-id entry; does nothing once disposed.
                m_DataManager.PatientLegacyIdsCacheRemove(patientId);
            }
        }

        public void UpdateCachedPatient(int patientId)
        {
            if (null != m_DataManager)
            {
                // Passes the patient id to UpdateCachedPatient on the data manager; does nothing
                // once disposed.
                m_DataManager.UpdateCachedPatient(patientId);
            }
        }

        #endregion PatientLegacyIds
        #region SessionLegacyIds

        public void SessionLegacyIdsCacheRemove(int sessionId)
        {
            if (null != m_DataManager)
            {
                // Drops the session's legacy-id entry; does nothing once disposed.
                m_DataManager.SessionLegacyIdsCacheRemove(sessionId);
            }
        }

        #endregion SessionLegacyIds

        #region ActionLegacyIds

        public void ActionLegacyIdsCacheRemove(int actionId)
        {
            if (null != m_DataManager)
            {
                // Drops the action's legacy-id entry; does nothing once disposed.
                m_DataManager.ActionLegacyIdsCacheRemove(actionId);
            }
         }

        public void UpdateCachedAction(int actionId)
        {
            if (null != m_DataManager)
            {
                // Passes the action id to UpdateCachedAction on the data manager; does nothing
                // once disposed.
                m_DataManager.UpdateCachedAction(actionId);
            }
        }



        #endregion ActionLegacyIds

        /// <summary>
        /// Generally Get calls on users, there must be a generic busines rule which explicitly excludes getting users from the cache
        /// but needs to be shown properly if any such calls are made to users wanting to explicitly ensure receiving an up-to-date version
        /// from the server
        /// </summary>
        public void UsersCacheAddExpired(Guid userGuid)
        {
            // Marks the user's entry expired with SetExpired rather than removing it; removal is
            // what UsersCacheRemove below does through the data manager. The cast to
            // CloudDataManager repeats the field's own type.
            if (null != m_DataManager)
            {
                (m_DataManager as CloudDataManager).UsersCache.SetExpired(userGuid);
            }
        }

        public void UsersCacheRemove(Guid userGuid)
        {
            if (null != m_DataManager)
            {
                m_DataManager.UsersCacheRemove(userGuid);
            }
        }
        #endregion cache handling
        public async Task<Noah.Cloud.App.Public.Model.Metadata> GetTenantMetadataAsync(Guid metadataGuid)
        {
            // Reads tenant metadata by GUID through the data manager.
            return await (m_DataManager as CloudDataManager).GetTenantMetadataAsync(metadataGuid);
        }

        public async Task<Manufacturer> GetManufacturerAsync(Guid manufacturerGuid)
        {
            // Reads a manufacturer by GUID, directly from the data manager.
            return await m_DataManager.GetManufacturerAsync(manufacturerGuid);
        }


        public async Task SetGlobalClientSettingsAsync(string key, object o)
        {
            // Global client settings form a key-value store with object values, set, read and
            // removed by key through the data manager.
            await m_DataManager.SetGlobalClientSettingsAsync(key, o);
        }

        public async Task<object> GetGlobalClientSettingsAsync(string key)
        {
            return await m_DataManager.GetGlobalClientSettingsAsync(key);
        }

        public async Task RemoveGlobalClientSettingsAsync(string key)
        {
            await m_DataManager.RemoveGlobalClientSettingsAsync(key);
        }

        public async Task<int> GetGlobobVersionAsync()
        {
            // Returns the integer that the data manager's GetGlobobVersionAsync reports.
            return await m_DataManager.GetGlobobVersionAsync();
        }




        public async Task<CloudVersionInfo> GetCloudVersionInfoAsync()
        {
            // Server-side version information and the maximum blob sizes below are forwarded
            // without checks.
            return await m_DataManager.GetCloudVersionInfoAsync();
        }


        public async Task<DatabaseBlobs> GetMaxBlobSizesAsync()
        {
            return await m_DataManager.GetMaxBlobSizesAsync();
        }

        #region PortalInfo

        public async Task<List<PortalInfo>> GetPortalInfosAsync()
        {
            // Returns the list of portal infos as the data manager gives it.
            return await m_DataManager.GetPortalInfosAsync();
        }

        #endregion
        #endregion
        #region IDispose

        public void Dispose()
        {
            // Standard dispose pattern: the managed cleanup runs with disposing true, and
            // SuppressFinalize tells the runtime that no finalizer call is needed for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

		protected virtual void Dispose(bool disposing)
        {
            // The data manager is disposed before the configuration interface, and both fields are
            // set to null so guarded methods report NOT_CONNECTED afterwards. The disposed flag
            // turns any later Dispose call into a no-op.
            if (!disposed)
            {
                if (disposing)
                {
                    // free other managed objects that implement
                    // IDisposable only

                    if (null != m_DataManager)
                    {
                        m_DataManager.Dispose();
                        m_DataManager = null;
                    }

                    if (null != m_DataCfgManager)
                    {
                        m_DataCfgManager.Dispose();
                        m_DataCfgManager = null;
                    }
                }

                // release any unmanaged objects
                // set the object references to null
                disposed = true;
            }
        }
        #endregion
    }
}

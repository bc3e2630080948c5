using System;

namespace NoahSystemCS_SharedLib
{
    /// <summary>
    /// The database commands a client sends through the business API; Data holds the argument
    /// and the server answers with the command's result in the command's place.
    /// </summary>
    public enum Noah4SystemCommandEnum
    {
        CreateNewActionWithGUID,
        CreateNewSession,
        CreateUpdateCategory,
        GetAction,
        GetActionReferenceId,
        GetActions,
        GetCategories,
        GetCategoryById,
        GetCrossMachineAction,
        GetPatient,
        GetPatientCategoryReferences,
        GetPatientComments,
        GetPatientData,
        GetPatientExportData,
        GetPatientIdentifiers,
        GetPatientModuleSetupDatas,
        GetSessionActionsId,
        GetSessionsXml,
        GetUser,
        GetUserByID,
        GetUsers,
        ImportPatientActionsES,
        ReferenceCategory,
        RemovePatient,
        SaveModuleSetupData,
        SendImportEvent,
        UpdateComment,
        UpdateMultipleActionRefs,
        UpdatePatient,
        UpdatePatientData,
        UpdatePatientGroupForPatient,
        UpdatePatientIdentification,
        UpdateUser
    }

    [Serializable]
    public class Noah4SystemCommand
    {
        public Noah4SystemCommandEnum Command { get; set; }
        public object Data { get; set; }
        /// <summary>
        /// The server sends no change notification for this command.
        /// </summary>
        public bool SkipSendEvent { get; set; }

        public override string ToString()
        {
            return Command.ToString();
        }
    }
}

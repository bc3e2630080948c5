using System;

namespace NoahServerProxy
{
    /// <summary>
    /// Carries a request or a result about data objects between the clients, the server and the
    /// database layer: what kind of wrapper it is, the type of the data objects, the object's Guid
    /// and the ids it concerns. Serializable, as it travels in the binary wire form.
    /// </summary>
    [Serializable]
    public class NoahDataObjectWrapper
    {
        public enum NoahDataObjectWrapperTypes
        {
            NoahDataObjectWrapperTypeDatabaseNotification,
            NoahDataObjectWrapperTypeDatabaseNotification0,
            NoahDataObjectWrapperTypeDatabaseNotificationError,
            NoahDataObjectWrapperTypeResultRecords,
            NoahDataObjectWrapperTypePatientSetupData,
            NoahDataObjectWrapperTypePatientSetupData0,
            NoahDataObjectWrapperTypePatientSetupDataError,
            NoahDataObjectWrapperTypeActions,
            NoahDataObjectWrapperTypeSessions0,
            NoahDataObjectWrapperTypeSessions1,
            NoahDataObjectWrapperTypeActions0,
            NoahDataObjectWrapperTypeActions1,
            NoahDataObjectWrapperTypeActionsAll0,
            NoahDataObjectWrapperTypeActionsAll1,
            NoahDataObjectWrapperTypeMDIOpenError,
            NoahDataObjectWrapperTypeMDIAttachToProcessError,
            NoahDataObjectWrapperTypeMDIReleaseError,
            NoahDataObjectWrapperTypeServerConnectionError,
            NoahDataObjectWrapperTypeActionRefList,
            PatientIdentifications,
            NoahDataObjectWrapperTypeManufacturerSetup,
            NoahDataObjectWrapperTypeManufacturerSetupString,
            NoahDataObjectWrapperTypeManufacturerSetupString0,
            NoahDataObjectWrapperTypeUserPermissions0
        }

        /// <summary>
        /// How the password of a login is given: eSet is the hash of the password as it is set.
        /// </summary>
        public enum UserPasswordTypes
        {
            eSet
        }

        public NoahDataObjectWrapperTypes m_NoahDataObjectWrapperType;

        /// <summary>
        /// The type of the data objects the wrapper is about (e.g. typeof(Patient)).
        /// </summary>
        public Type m_Type;

        /// <summary>
        /// The data object type as a notification names it (DatabaseNotification.DataObjectTypes).
        /// </summary>
        public Guid m_guidDataObjectType;

        public Guid m_objGuid;

        public int[] m_intIDList;

        public int m_iParam;
    }
}

using System;

namespace NoahServerProxy
{
    /// <summary>
    /// Tells the clients that data objects of a type changed or that a request about them ended:
    /// which type, the request's Guid, why, where it came from and the ids concerned.
    /// </summary>
    [Serializable]
    public class DatabaseNotification
    {
        /// <summary>
        /// The data object types a notification names; each is a Guid so that a wrapper can carry it.
        /// </summary>
        public static class DataObjectTypes
        {
            public static readonly Guid Patients = new Guid("5a3f1c20-0001-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid PatientsFiltered = new Guid("5a3f1c20-0002-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid Sessions = new Guid("5a3f1c20-0003-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid SessionsFiltered = new Guid("5a3f1c20-0004-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid Actions = new Guid("5a3f1c20-0005-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid ActionsFiltered = new Guid("5a3f1c20-0006-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid UnBoundActions = new Guid("5a3f1c20-0007-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid Users = new Guid("5a3f1c20-0008-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid Preferences = new Guid("5a3f1c20-0009-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid PatientSetup = new Guid("5a3f1c20-000a-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid ManufacturerSetup = new Guid("5a3f1c20-000b-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid ManufacturerSetupString = new Guid("5a3f1c20-000c-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid ManufacturerSetupStringAll = new Guid("5a3f1c20-000d-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid UserPermissionLevels = new Guid("5a3f1c20-000e-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid InternalError = new Guid("5a3f1c20-000f-4d6e-9b1a-2f0c7e3d4a01");
            public static readonly Guid ServerConnectionError = new Guid("5a3f1c20-0010-4d6e-9b1a-2f0c7e3d4a01");
        }

        public enum Reasons
        {
            ResultsReceived,
            RequestCompleted,
            SqlCmdError,
            FileAccessError,
            MDIAttachToProcessError,
            MDIReleaseError,
            ServerRequestError
        }

        public enum Origins
        {
            LocalDB,
            CloudDB,
            Server
        }

        /// <summary>
        /// What a change did to the data objects (a wrapper's m_iParam).
        /// </summary>
        public enum Actions
        {
            None,
            Add,
            Update,
            Delete,
            AddChildren
        }

        public Guid DataObjectType { get; }

        public Guid RequestGuid { get; }

        public Reasons Reason { get; }

        public Origins Origin { get; }

        public int[] IDs { get; }

        public DatabaseNotification(Guid dataObjectType, Guid requestGuid, Reasons reason, Origins origin, int[] ids = null)
        {
            DataObjectType = dataObjectType;
            RequestGuid = requestGuid;
            Reason = reason;
            Origin = origin;
            IDs = ids;
        }
    }
}

/*
 * Serializable carriers for a session's actions and the links between them. Noah4ActionEx pairs
 * one action with the IDs it references, and PatientImportActionsDataES sends a list of these for
 * a patient import. Noah4ActionRefs states one action's references, and Noah4BundledActionRefs
 * groups several such sets into one object.
 */
using System;
using NoahDataObjects;

namespace NoahSystemCS_SharedLib
{
    /// <summary>
    /// One action (measurement, fitting, document) of a session.
    /// </summary>
    [Serializable]
    public class Noah4Action
    {
        public int ID { get; set; }
        public Guid ActionGUID { get; set; }
        public int SessionID { get; set; }
        public int UserID { get; set; }
        public Guid UserGUID { get; set; }
        public string UserInitials { get; set; }
        public int ModuleID { get; set; }
        public string Description { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        /// <summary>
        /// The data type code and both format numbers are shorts, the same kind of codes
        /// ConverterMethods passes to ActionConvert.
        /// </summary>
        public short DataTypeCode { get; set; }
        public short DataFmtStd { get; set; }
        public short DataFmtExt { get; set; }
        public short DeviceType { get; set; }
        public DateTime ActionGroup { get; set; }
        public Guid? ActionGroupGUID { get; set; }
        public bool Hidden { get; set; }
        public bool Removed { get; set; }
        public bool IsArchived { get; set; }
        public byte[] PublicBlob { get; set; }
        public byte[] PrivateBlob { get; set; }
        public FastView FastView { get; set; }
    }

    /// <summary>
    /// An action with the IDs of the actions it references.
    /// </summary>
    [Serializable]
    public class Noah4ActionEx
    {
        public Noah4Action Noah4Action { get; set; }
        public int[] Actionrefs { get; set; }
    }

    /// <summary>
    /// The references of one action; DeleteExisting replaces the ones it has.
    /// </summary>
    [Serializable]
    public class Noah4ActionRefs
    {
        public int ActionID { get; set; }
        public int[] ActionRefs { get; set; }
        public bool DeleteExisting { get; set; }
    }

    /// <summary>
    /// Each entry in Refs keeps its own DeleteExisting flag, so a single bundle can both replace
    /// the references of some actions and not of others.
    /// </summary>
    [Serializable]
    public class Noah4BundledActionRefs
    {
        public Noah4ActionRefs[] Refs { get; set; }
    }
}

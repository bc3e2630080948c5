using System;

namespace NoahSystemCS_SharedLib
{
    /// <summary>
    /// A module's setup data for one patient.
    /// </summary>
    [Serializable]
    public class Noah4PatientModuleSetupData
    {
        public int PatientID { get; set; }
        public int ModuleID { get; set; }
        public byte[] SetupData { get; set; }
    }

    [Serializable]
    public class Noah4PatientComment
    {
        public int PatientID { get; set; }
        public int Format { get; set; }
        public byte[] Comment { get; set; }
    }

    /// <summary>
    /// Extra patient data of one type.
    /// </summary>
    [Serializable]
    public class Noah4PatientData
    {
        public int PatientID { get; set; }
        public int DataType { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// A manufacturer's identification of the patient.
    /// </summary>
    [Serializable]
    public class Noah4PatientIdentification
    {
        public int PatientID { get; set; }
        public int ManufactureID { get; set; }
        public string IdentificationData { get; set; }
    }

    [Serializable]
    public class Noah4Category
    {
        public int id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public int Order { get; set; }
    }

    /// <summary>
    /// A patient's membership of a category.
    /// </summary>
    [Serializable]
    public class Noah4CategoryReference
    {
        public int CategoryId { get; set; }
        public int PatientId { get; set; }
    }

    /// <summary>
    /// The patient groups a patient belongs to.
    /// </summary>
    [Serializable]
    public class Noah4PatientPatientGroups
    {
        public Guid PatientId { get; set; }
        public Guid[] PatientGroupIds { get; set; }
    }

    /// <summary>
    /// Everything of one patient that an export writes, fetched in one request.
    /// </summary>
    [Serializable]
    public class PatientExportData
    {
        public Noah4Patient Noah4Patient { get; set; }
        public Noah4SessionEx[] Noah4Session { get; set; }
        public Noah4PatientModuleSetupData[] Noah4PatientModuleSetupDatas { get; set; }
        public Noah4PatientComment[] Noah4PatientComments { get; set; }
        public Noah4Category[] Noah4CategoryReferences { get; set; }
        public Noah4PatientData Noah4PatientData { get; set; }
        public Noah4PatientIdentification[] Noah4PatientIdentifications { get; set; }
    }

    /// <summary>
    /// All sessions and actions of one patient for a NoahES server to import in one request.
    /// Session and action IDs are the archive's unique ids.
    /// </summary>
    [Serializable]
    public class PatientImportActionsDataES
    {
        public Guid PatientId { get; set; }
        public Guid CurrentSelectedUserId { get; set; }
        public System.Collections.Generic.List<Noah4ActionEx> PatientSessionsAndActions { get; set; }
    }
}

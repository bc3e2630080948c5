/*
 * Converts between the server's release-4 data objects (patient, user, session, action, fast view)
 * and the mobile model contracts, in both directions. Dates travel as invariant round-trip ("o")
 * strings and are parsed back with RoundtripKind, and byte data is cloned. The patient conversions
 * copy only the demographic fields that the permission list allows, and a null list allows every
 * field. Each method returns null for null input.
 */
using System;
using System.Collections.Generic;
using NoahServerPublic.Model;

namespace NoahServerCore.Mobile
{
  internal static class DataContractSupport
  {
    /// <summary>
    /// A null list means no restriction, so every field passes. An empty list lets no field
    /// through. Names match without regard to case, so an entry "first_name" allows colFIRST_NAME
    /// if that constant has the same letters.
    /// </summary>
    private static bool IsFieldInList(List<PatientDemographicFielsPermission> fields, string fieldname)
    {
      if (fields == null)
        return true;
      return fields.Exists(f => string.Equals(f.FieldName, fieldname, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// create a noah mobile patient model from a noah4 patient
    /// </summary>
    /// <param name="p">release 4 patient</param>
    internal static NoahPatientModel CreateFromNoah4Patient(NoahDataObjects.Patient p, List<PatientDemographicFielsPermission> fields)
    {
      if (p == null)
        return null;
      // Id and PatientGuid are copied whatever the list says, so even a fully restricted model
      // still identifies its patient.
      var model = new NoahPatientModel { Id = p.m_intN_PatientID, PatientGuid = p.PatientGuid };
      if (IsFieldInList(fields, NoahDataObjects.Patient.colUSER_DEFINED_ID))
        model.PatientNo = MobileUtility.HandleEmptyValue(p.PatientNo);
      if (IsFieldInList(fields, NoahDataObjects.Patient.colFIRST_NAME))
        model.FirstName = MobileUtility.HandleEmptyValue(p.FirstName);
      if (IsFieldInList(fields, NoahDataObjects.Patient.colLAST_NAME))
        model.LastName = MobileUtility.HandleEmptyValue(p.LastName);
      // A null DateOfBirth leaves BirthDate unset, even when the field is permitted.
      if (IsFieldInList(fields, NoahDataObjects.Patient.colDATE_OF_BIRTH) && p.DateOfBirth != null)
        model.BirthDate = MobileUtility.NoahMobileDateTime2String(p.DateOfBirth.Value);
      if (IsFieldInList(fields, NoahDataObjects.Patient.colSEX))
        model.Sex = p.Sex;
      if (IsFieldInList(fields, NoahDataObjects.Patient.colCREATION_DATE_TIME))
        model.CreateDate = MobileUtility.NoahMobileDateTime2String(p.CreateDate);
      return model;
    }

    /// <summary>
    /// create a noah4 patient from a noah mobile patient model
    /// </summary>
    /// <param name="p">noah mobile patient</param>
    /// <param name="updatesrc">optional noah4 source patient</param>
    internal static NoahDataObjects.Patient CreateFromNoahPatientModel(NoahPatientModel p, NoahDataObjects.Patient updatesrc, List<PatientDemographicFielsPermission> fields)
    {
      if (p == null)
        return null;
      // When updatesrc is given it is changed in place and returned. Fields that the list does not
      // permit keep their stored values instead of being cleared.
      NoahDataObjects.Patient patient = updatesrc ?? new NoahDataObjects.Patient();
      // Id is always taken from the model, even over the source patient's own id.
      patient.m_intN_PatientID = p.Id;
      // An empty Guid in the model keeps the existing PatientGuid of updatesrc, or the default of
      // a new patient.
      if (p.PatientGuid != Guid.Empty)
        patient.PatientGuid = p.PatientGuid;
      if (IsFieldInList(fields, NoahDataObjects.Patient.colUSER_DEFINED_ID))
        patient.PatientNo = p.PatientNo;
      if (IsFieldInList(fields, NoahDataObjects.Patient.colFIRST_NAME))
        patient.FirstName = p.FirstName;
      if (IsFieldInList(fields, NoahDataObjects.Patient.colLAST_NAME))
        patient.LastName = p.LastName;
      // A null or empty BirthDate sets DateOfBirth to null. A string that DateTime.Parse cannot
      // read throws FormatException to the caller.
      if (IsFieldInList(fields, NoahDataObjects.Patient.colDATE_OF_BIRTH))
        patient.DateOfBirth = MobileUtility.NoahMobileParse2DateTimeNullable(p.BirthDate);
      if (IsFieldInList(fields, NoahDataObjects.Patient.colSEX))
        patient.Sex = p.Sex;
      // CreateDate is not nullable, so it is set only from a non-empty string. The parse then
      // yields a value and .Value holds; otherwise the existing date stays.
      if (IsFieldInList(fields, NoahDataObjects.Patient.colCREATION_DATE_TIME) && !string.IsNullOrEmpty(p.CreateDate))
        patient.CreateDate = MobileUtility.NoahMobileParse2DateTimeNullable(p.CreateDate).Value;
      return patient;
    }

    /// <summary>
    /// create a noah mobile user model from a noah 4 user
    /// </summary>
    static internal NoahUserModel CreateFromNoah4User(NoahDataObjects.User src)
    {
      if (src == null)
        return null;
      // IsAdmin is numeric in the source: any non-zero value, such as 1 or -1, counts as admin.
      return new NoahUserModel { Id = src.UserId, IsAdmin = src.IsAdmin != 0 };
    }

    /// <summary>
    /// create a noah mobile session model from a noah 4 session
    /// </summary>
    static internal NoahSessionModel CreateFromNoah4Session(NoahDataObjects.Session src)
    {
      if (src == null)
        return null;
      return new NoahSessionModel { Id = src.m_intN_SessionID, PatientId = src.m_intN_PatientID, CreateDate = MobileUtility.NoahMobileDateTime2String(src.CreateDate) };
    }

    /// <summary>
    /// create a noah mobile action model from a noah 4 action
    /// </summary>
    static internal NoahActionModel CreateFromNoah4Action(NoahDataObjects.Action src, PatientIdentifierModel pim)
    {
      if (src == null)
        return null;
      var model = new NoahActionModel
      {
        Id = src.ActionID,
        ActionGuid = src.ActionGuid,
        SessionId = src.SessionID,
        DataTypeCode = src.DataType,
        DataFormat = src.DataFmtStd,
        Description = MobileUtility.HandleEmptyValue(src.Description),
        CreateDate = MobileUtility.NoahMobileDateTime2String(src.ActionDate),
        LastModifiedDate = MobileUtility.NoahMobileDateTime2String(src.LastModifiedDate)
      };
      // The action carries no patient, so PatientId and PatientGuid are filled only from pim and
      // stay at their defaults without it.
      if (pim != null)
      {
        model.PatientId = pim.PatientId;
        model.PatientGuid = pim.PatientGuid;
      }
      return model;
    }

    /// <summary>
    /// create a noah mobile fast view model from a noah 4 fast view
    /// </summary>
    static internal NoahFastViewModel CreateFromNoah4FastView(NoahDataObjects.FastView src)
    {
      if (src == null)
        return null;
      return new NoahFastViewModel
      {
        CreateDate = MobileUtility.NoahMobileDateTime2String(src.CreateDate),
        LastModifiedDate = MobileUtility.NoahMobileDateTime2String(src.LastModifiedDate),
        Format = (int)src.Format,
        Version = src.Version,
        Data = MobileUtility.CopyBytes(src.Data)
      };
    }

    /// <summary>
    /// creates a noah4 action from a noah mobile action
    /// </summary>
    static internal NoahDataObjects.Action CreateFromNoahActionModel(NoahActionModel src)
    {
      if (src == null)
        return null;
      // LastModifiedDate is not carried back, and a missing CreateDate gives an action dated
      // DateTime.Now.
      return new NoahDataObjects.Action
      {
        ActionID = src.Id,
        ActionGuid = src.ActionGuid,
        SessionID = src.SessionId,
        DataType = src.DataTypeCode,
        DataFmtStd = src.DataFormat,
        Description = src.Description,
        ActionDate = MobileUtility.NoahMobileParse2DateTimeNullable(src.CreateDate) ?? DateTime.Now
      };
    }

    /// <summary>
    /// creates a noah4 fast view from a noah mobile fast view
    /// </summary>
    static internal NoahDataObjects.FastView CreateFromNoahFastViewModel(NoahFastViewModel src)
    {
      if (src == null)
        return null;
      // Missing or empty dates become DateTime.MinValue rather than null.
      return new NoahDataObjects.FastView
      {
        CreateDate = MobileUtility.NoahMobileParse2DateTimeNullable(src.CreateDate) ?? DateTime.MinValue,
        LastModifiedDate = MobileUtility.NoahMobileParse2DateTimeNullable(src.LastModifiedDate) ?? DateTime.MinValue,
        Format = (NoahDataObjects.FastView.DataFormat)src.Format,
        Version = src.Version,
        Data = MobileUtility.CopyBytes(src.Data)
      };
    }
  }
}

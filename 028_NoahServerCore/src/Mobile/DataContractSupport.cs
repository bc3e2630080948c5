using System;
using System.Collections.Generic;
using NoahServerPublic.Model;

namespace NoahServerCore.Mobile
{
  internal static class DataContractSupport
  {
    private static bool IsFieldInList(List<PatientDemographicFielsPermission> fields, string fieldname)
    {
	    return true;
    }

    /// <summary>
    /// create a noah mobile patient model from a noah4 patient
    /// </summary>
    /// <param name="p">release 4 patient</param>
    internal static NoahPatientModel CreateFromNoah4Patient(NoahDataObjects.Patient p, List<PatientDemographicFielsPermission> fields)
    {
	    return null;
    }

    /// <summary>
    /// create a noah4 patient from a noah mobile patient model
    /// </summary>
    /// <param name="p">noah mobile patient</param>
    /// <param name="updatesrc">optional noah4 source patient</param>
    internal static NoahDataObjects.Patient CreateFromNoahPatientModel(NoahPatientModel p, NoahDataObjects.Patient updatesrc, List<PatientDemographicFielsPermission> fields)
    {
	    return null;
    }

    /// <summary>
    /// create a noah mobile user model from a noah 4 user
    /// </summary>
    static internal NoahUserModel CreateFromNoah4User(NoahDataObjects.User src)
    {
	    return null;
    }

    /// <summary>
    /// create a noah mobile session model from a noah 4 session
    /// </summary>
    static internal NoahSessionModel CreateFromNoah4Session(NoahDataObjects.Session src)
    {
	    return null;
    }

    /// <summary>
    /// create a noah mobile action model from a noah 4 action
    /// </summary>
    static internal NoahActionModel CreateFromNoah4Action(NoahDataObjects.Action src, PatientIdentifierModel pim)
    {
	    return null;
    }

    /// <summary>
    /// create a noah mobile fast view model from a noah 4 fast view
    /// </summary>
    static internal NoahFastViewModel CreateFromNoah4FastView(NoahDataObjects.FastView src)
    {
	    return null;
    }

    /// <summary>
    /// creates a noah4 action from a noah mobile action
    /// </summary>
    static internal NoahDataObjects.Action CreateFromNoahActionModel(NoahActionModel src)
    {
	    return null;
    }

    /// <summary>
    /// creates a noah4 fast view from a noah mobile fast view
    /// </summary>
    static internal NoahDataObjects.FastView CreateFromNoahFastViewModel(NoahFastViewModel src)
    {
	    return null;
    }
  }
}

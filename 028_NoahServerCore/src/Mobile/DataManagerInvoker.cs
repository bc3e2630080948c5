using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NoahServerLib;

namespace NoahServerCore.Mobile
{
  /// <summary>
  /// Made in the server's domain and handed to the mobile services host's child domain: invokes a
  /// member of the server's data manager here, where its tasks and data objects are, and answers
  /// with the result's JSON.
  /// </summary>
  internal class DataManagerInvoker : MarshalByRefObject
  {
    public override object InitializeLifetimeService()
    {
      return null;
    }

    /// <summary>
    /// The JSON of the member's result; null and the error when it failed.
    /// </summary>
    public string Invoke(string typeName, string memberName, string argumentsJson, out string error)
    {
      object[] arguments = JArray.Parse(argumentsJson).Cast<object>().ToArray();
      object result = MobileServicesHost.InvokeOnDataManager(typeof(INoahDataManager).Assembly, typeName, memberName, arguments, out error);
      return error != null ? null : JsonConvert.SerializeObject(result);
    }
  }
}

/*
 * Reads Windows Management Instrumentation data: it reports the status of the Winmgmt service
 * through a ServiceController and runs WQL queries through a ManagementObjectSearcher. The stored
 * searcher comes from the query constructor or SetWMIQuery and must be set before the indexer is
 * used, or before GetWMIProperty or GetWMIProperties is called without its own query, since
 * otherwise _ms is null. Matches are returned as dictionaries of trimmed strings keyed by property
 * name. Dispose releases the controller and stored searcher once.
 */
using System.Collections.Generic;
using System.Management;
using System.ServiceProcess;

namespace CommonUtil
{
    public class WMIHelper : System.IDisposable
    {
        private readonly ServiceController _sc;
        /// <summary>
        /// Stays null after the parameterless constructor until SetWMIQuery assigns it.
        /// </summary>
        private ManagementObjectSearcher _ms;
        /// <summary>
        /// Set by the first Dispose so later calls do nothing.
        /// </summary>
        private bool _disposed;

        public WMIHelper()
        {
            _sc = new ServiceController("Winmgmt");
        }

        public WMIHelper(string wmiQuery)
        {
            _sc = new ServiceController("Winmgmt");
            _ms = new ManagementObjectSearcher(wmiQuery);
        }
        public bool IsWMIServiceRunnning()
        {
            return _sc.Status == ServiceControllerStatus.Running;
        }

        public ServiceControllerStatus GetWMIServiceStatus()
        {
            return _sc.Status;
        }
        /// <summary>
        /// Sets WMI Query e.g. "Select * from Win32_ComputerSystem
        /// </summary>
        public void SetWMIQuery(string wmiQuery)
        {
            // The previous searcher is replaced, not disposed; only the latest one is released by
            // Dispose.
            _ms = new ManagementObjectSearcher(wmiQuery);
        }

        /// <summary>
        /// Returns Value of WMI property.
        /// </summary>
        /// <param name="propertyName">WMI property. E.g.
        /// IPAddress - For Adapter
        /// Manufacturer - For Computer Model and Description
        /// </param>
        #region PropertyValues
        public object this[string propertyName]
        {
            get
            {
                // Each read runs the query again; names are compared with ==, so matching is exact
                // and case-sensitive.
                ManagementObjectCollection objManagementObjectCollection = _ms.Get();
                foreach (ManagementObject objManagementObject in objManagementObjectCollection)
                {
                    foreach (PropertyData objPropertyData in objManagementObject.Properties)
                    {
                        // Null values are skipped, so the first non-null match across all objects
                        // wins: if the first adapter has no IPAddress, the second adapter's value
                        // is returned.
                        if (objPropertyData.Value != null && objPropertyData.Name == propertyName)
                        {
                            return objPropertyData.Value;
                        }
                    }
                }
                // Reached when no object has a non-null value under that name, including when the
                // query returns nothing.
                return null;
            }
        }
        public List<Dictionary<string, object>> GetWMIProperty(string propertyName, string wmiQuery = null)
        {
            List<Dictionary<string, object>> resultsList = new List<Dictionary<string, object>>();
            ManagementObjectCollection objManagementObjectCollection;
            // A given wmiQuery is used for this call only and does not replace _ms.
            if (wmiQuery == null)
            {
                objManagementObjectCollection = _ms.Get();
            }
            else
            {
                var objManagementObjectSearcher = new ManagementObjectSearcher(wmiQuery);
                objManagementObjectCollection = objManagementObjectSearcher.Get();
            }
            foreach (ManagementObject objManagementObject in objManagementObjectCollection)
            {
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                foreach (PropertyData objPropertyData in objManagementObject.Properties)
                {
                    if (objPropertyData.Value != null && objPropertyData.Name == propertyName)
                    {
                        keyValuePairs.Add(objPropertyData.Name, objPropertyData.Value.ToString().Trim());
                        // A new dictionary is added for each match, so every entry holds exactly
                        // one pair; a value such as " 42 " is stored as "42".
                        resultsList.Add(keyValuePairs);
                    }
                }
            }
            return resultsList;
        }

        public List<Dictionary<string, object>> GetWMIProperties(string[] properties, string wmiQuery = null)
        {
            List<Dictionary<string, object>> resultsList = new List<Dictionary<string, object>>();
            ManagementObjectCollection objManagementObjectCollection;
            if (wmiQuery == null)
            {
                objManagementObjectCollection = _ms.Get();
            }
            else
            {
                var objManagementObjectSearcher = new ManagementObjectSearcher(wmiQuery);
                objManagementObjectCollection = objManagementObjectSearcher.Get();
            }
            foreach (ManagementObject objManagementObject in objManagementObjectCollection)
            {
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
                foreach (PropertyData objPropertyData in objManagementObject.Properties)
                {
                    // Every requested name is checked against every property; a name repeated in
                    // properties makes Dictionary.Add throw ArgumentException on the duplicate
                    // key.
                    foreach (var property in properties)
                    {
                        if (objPropertyData.Value != null && objPropertyData.Name == property)
                        {
                            keyValuePairs.Add(objPropertyData.Name, objPropertyData.Value.ToString().Trim());
                        }
                    }
                }
                // One dictionary is added per object that has at least one matched property.
                if (keyValuePairs.Count > 0)
                {
                    resultsList.Add(keyValuePairs);
                }
            }
            return resultsList;
        }

        #endregion
        /// <summary>
        /// There is no finalizer, so the controller and searcher are released only when callers
        /// invoke Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// With disposing true the managed members are released; _disposed keeps them from being
        /// released twice.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_sc != null) _sc.Dispose();
                    if (_ms != null) _ms.Dispose();
                }
                _disposed = true;
            }
        }

    }
}

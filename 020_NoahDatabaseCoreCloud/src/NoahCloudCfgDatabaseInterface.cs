/*
 * Public face of the cloud configuration store. It forwards connection, sign-off, HIPAA log and
 * global-list calls to the cloud data manager, and configuration reads and writes to
 * NoahCloudCfgDatabaseAccesslayer. The data manager used is always the one held by the access
 * layer, whether that layer was passed in or built by the second constructor. Writes and deletes
 * are offered as tasks by running the layer's blocking methods on the thread pool, while several
 * reads block the caller directly. Engine objects that carry configuration data persist themselves
 * by calling back into this class.
 */
using NoahDataInterfacesExt;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using NoahGlobalObjects;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using NoahDataInterfaces;

namespace NoahDatabaseCoreCloud
{
    public class NoahCloudCfgDatabaseInterface : IDisposable
    {
        #region private members

        /// <summary>
        /// Every configuration call goes through this layer, which also supplies the data manager.
        /// </summary>
        private NoahCloudCfgDatabaseAccesslayer _NoahCfgDatabaseAccesslayer;


        #endregion private members

        #region public methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NoahCloudCfgDatabaseInterface(NoahCloudCfgDatabaseAccesslayer cfgDatabaseAccesslayer)
        {
            this._NoahCfgDatabaseAccesslayer = cfgDatabaseAccesslayer;
        }

        /// <summary>
        /// A configuration database with a data manager of its own, signed in with the same
        /// business partner token.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NoahCloudCfgDatabaseInterface(string apiHostname, int apiPort, string bpiToken, string idpServerName, int idpPortNo)
        {
            // Kept in _ownDataManager so that Dispose releases it. The first constructor leaves
            // that field null.
            this._ownDataManager = new CloudDataManager(apiHostname, apiPort, bpiToken, idpServerName, idpPortNo);
            this._NoahCfgDatabaseAccesslayer = new NoahCloudCfgDatabaseAccesslayer(_ownDataManager);
        }

        private CloudDataManager _ownDataManager;

        /// <summary>
        /// Reads through the layer, so with either constructor these calls reach the manager the
        /// layer uses.
        /// </summary>
        private CloudDataManager DataManager => _NoahCfgDatabaseAccesslayer.DataManager;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task ConnectAsync()
        {
            await DataManager.ConnectAsync();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task InvalidateAuthentication()
        {
            await DataManager.InvalidateAuthentication();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task LogOffOnThisDevice()
        {
            await DataManager.LogOffOnThisDevice();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<List<ActionCategory>> GetActionCategories()
        {
            // Each code is narrowed to short with an unchecked cast, which keeps only its low 16
            // bits.
            return (await DataManager.GetGlobalListAsync("actionCategories")).Select(c => new ActionCategory { Code = (short)c.Code, Name = c.Name }).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<List<DataType>> GetDataTypes()
        {
            // A null Formats list becomes an empty array, so DataType.Formats is never null here.
            return (await DataManager.GetGlobalListAsync("dataTypes")).Select(c => new DataType { Code = (short)c.Code, Name = c.Name, Formats = (c.Formats ?? new List<int>()).Select(f => (short)f).ToArray() }).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<List<Manufacturer>> GetManufacturers()
        {
            return await DataManager.GetManufacturersAsync();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<List<ModuleCategory>> GetModuleCategories()
        {
            return (await DataManager.GetGlobalListAsync("moduleCategories")).Select(c => new ModuleCategory { Code = (short)c.Code, Name = c.Name }).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<List<Protocol>> GetProtocols()
        {
            return (await DataManager.GetGlobalListAsync("protocols")).Select(c => new Protocol { Code = (short)c.Code, Name = c.Name }).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<NoahGlobalFiles> GetLatestNoahGlobalFileAsync(NoahGlobalFilesType fileType)
        {
            return await DataManager.GetLatestNoahGlobalFileAsync(fileType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task HIPAALogAddRecAsync(HIPAALogRec hlr)
        {
            await DataManager.HIPAALogAddRecAsync(hlr);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<HIPAALogCapabilities> HIPAALogGetCapabiltiesAsync()
        {
            return await DataManager.HIPAALogGetCapabiltiesAsync();
        }

        /// <summary>
        /// Disposes the data manager this interface created; one it was given stays with its owner.
        /// </summary>
        public void Dispose()
        {
            _ownDataManager?.Dispose();
            // Nulling the field makes a repeated Dispose call do nothing.
            _ownDataManager = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleNoahEngineDataObject(ref object noahEngineDataObject)
        {
            HandleNoahEngineDataObjectInner(ref noahEngineDataObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleNoahEngineDataObjectInner(ref object noahEngineDataObject)
        {
            // Only INoahConfigurationData objects are handled. Any other object passes through
            // untouched, and the ref is never reassigned.
            switch (noahEngineDataObject)
            {
                case INoahConfigurationData _:

                    {
                        INoahConfigurationData noahCfgData = (INoahConfigurationData)noahEngineDataObject;
                        // The object receives this interface and persists itself through it.
                        noahCfgData.PersistObject(this);

                        break;
                    }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task DeleteConfigurationDataAsync(string dataType, int key1, int key2)
        {
            // Task.Run keeps the awaiting caller from blocking on the layer, whose method itself
            // waits for the cloud call.
            await Task.Run(() => { _NoahCfgDatabaseAccesslayer.DeleteConfigurationDataAsync(dataType, key1, key2); });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task DeleteConfigurationDatabyIdAsync(int id)
        {
            // The layer deletes the key "scope:Configuration Data:{id}".
            await Task.Run(() => { _NoahCfgDatabaseAccesslayer.DeleteConfigurationDatabyIdAsync(id); });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<CfgProperty[]> GetConfigurationDataAsync(string scope)
        {
            byte[] scopeValues;
            // The continuation runs whether or not the read succeeded. If the read threw,
            // bytes.Result rethrows the error inside an AggregateException, which the awaited task
            // then carries.
            var task = Task.Run(() => { GetConfigurationData(scope, out scopeValues); return scopeValues; }).ContinueWith((bytes) =>
           {
               // When no bytes come back, as when the scope record or a matching TOC version is
               // missing, the result is null rather than an empty array.
               if (bytes.Result != null)
               {
                   CfgScopeValues values = new CfgScopeValues(scope);
                   values.ReadFromCfgDatabase(bytes.Result);

                   return values.Properties;
               }

               return null;
           });

            return await task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetConfigurationData(string scope, out byte[] scopeValues)
        {
            scopeValues = null;
            _NoahCfgDatabaseAccesslayer.GetConfigurationData(scope, out scopeValues);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAllConfigurationDataByScope(string scope, out CfgScopeValues scopeValues)
        {
            scopeValues = null;
            List<byte[]> _scopeValues;
            List<int> ids;
            List<DateTime> lastMods;

            // Blocks until all of the layer's cloud reads have finished.
            _NoahCfgDatabaseAccesslayer.GetAllConfigurationDataByScope(scope, out _scopeValues, out ids, out lastMods);

            // A null list from the layer leaves scopeValues null. An empty list gives an empty
            // container.
            if (_scopeValues != null)
            {
                // The outer CfgScopeValues only collects one CfgScopeValues per stored record,
                // each read from that record's own bytes.
                scopeValues = new CfgScopeValues(scope);

                // Indexes ids and lastMods by the value index; the three lists have equal length.
                for (int i = 0; i < _scopeValues.Count; i++)
                {
                    var values = new CfgScopeValues(scope);
                    values.ReadFromCfgDatabase(_scopeValues[i]);

                    /* Set the sql id and last modified for each CfgScopeValues. 
                     * The sql id is used in the BildCfgDocument when saving the 
                     * new configuration with a scope so it doesn't recreate a new entry in sql. */
                    values.Id = ids[i];
                    values.LastModified = lastMods[i];
                    scopeValues.Add(values);
                }
            }
        }

        /// <summary>
        /// The names of the scopes the configuration holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetConfigurationScopes()
        {
            // Blocks until the cloud search returns.
            return _NoahCfgDatabaseAccesslayer.GetConfigurationScopes();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetConfigurationData(string dataType, int key1, int key2, out byte[] data)
        {
            data = null;

            // Blocks. data stays null when the search or the values lookup finds nothing.
            _NoahCfgDatabaseAccesslayer.GetConfigurationData(dataType, key1, key2, out data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task PutConfigurationDataAsync(string dataType, int key1, int key2, byte[] data)
        {
            // The layer writes only when no record exists for this key, and leaves existing data
            // as it is.
            await Task.Run(() => { _NoahCfgDatabaseAccesslayer.PutConfigurationDataAsync(dataType, key1, key2, data); });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task PutConfigurationdataByScopeAsync(string scope, byte[] scopeValues)
        {
            // Nothing is written unless the scope record exists and has no values yet.
            await Task.Run(() => { _NoahCfgDatabaseAccesslayer.PutConfigurationdataByScopeAsync(scope, scopeValues); });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task UpdateConfigurrationDataByIdAsync(int id, byte[] scopeValues)
        {
            // The layer refuses negative ids and null values with only a log entry, so this task
            // still completes normally.
            await Task.Run(() => { _NoahCfgDatabaseAccesslayer.UpdateConfigurrationDataByIdAsync(id, scopeValues); });
        }

        #endregion public methods

        #region track config changes
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task PutConfigurationDataAsync(string scope, string property, string value)
        {
            // An unknown scope name completes without writing anything.
            await Task.Run(() => { _NoahCfgDatabaseAccesslayer.PutConfigurationDataAsync(scope, property, value); });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private XmlDocument ByteToXMLDoc(byte[] ScopeValues)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // Unlike the access layer's version, malformed input throws XmlException here instead
            // of being replaced by a rebuilt document.
            doc.LoadXml(Encoding.UTF8.GetString(ScopeValues));

            return doc;
        }
        #endregion track config changes
    }
}

/*
 * Holds the current patient's id and object, plus that patient's actions and action previews. Each
 * collection is a concurrent dictionary keyed by the int id passed to the Add methods, and lookups
 * by legacy id or session scan all values.
 */
using Noah.Cloud.App.Public.Model;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace NoahDatabaseCoreCloud.Helpers.Caches
{
    class CurrentPatientCache
    {
        internal void Clear()
        {
            // Resets to the same starting id as the property initializer.
            CurrentPatientId = ExportHelper.DummyId;
            CurrentPatient = null;

            _actions.Clear();
            _actionPreviews.Clear();
        }

        internal int CurrentPatientId { get; set; } = ExportHelper.DummyId;
        internal Patient CurrentPatient { get; set; }



        #region Actions

        readonly ConcurrentDictionary<int, Noah.Cloud.App.Public.Model.Action> _actions = new ConcurrentDictionary<int, Noah.Cloud.App.Public.Model.Action>();

        /// <summary>
        /// SingleOrDefault returns null when nothing matches but throws if two cached actions share
        /// the legacy id.
        /// </summary>
        internal Noah.Cloud.App.Public.Model.Action GetActionByLegacyId(int legacyId) => _actions.Values.SingleOrDefault(a => a.LegacyId == legacyId);
        internal Noah.Cloud.App.Public.Model.Action[] GetActionsBySessionLegacyId(int legacyId) => _actions.Values.Where(a => a.SessionLegacyId == legacyId).ToArray();

        /// <summary>
        /// TryAdd leaves an existing entry untouched and returns false for a duplicate id.
        /// </summary>
        internal bool AddAction(int id, Noah.Cloud.App.Public.Model.Action action) => _actions.TryAdd(id, action);

        internal bool RemoveAction(int actionId)
        {
            // Returns true whenever the id was present at this check, even if another thread
            // removes it first.
            if (_actions.ContainsKey(actionId))
            {
                _actions.TryRemove(actionId, out _);
                return true;
            }
            return false;
        }

        internal void RemoveSession(int sessionId)
        {
            // Collects the keys into an array before removing, so the dictionary is not changed
            // while the query reads it.
            var actionIdsForSession = _actions.Where(a => a.Value.SessionId == sessionId).Select(a => a.Key).ToArray();
            foreach (var id in actionIdsForSession)
            {
                _actions.TryRemove(id, out _);
            }
        }
        #endregion

        #region ActionPreviews

        readonly ConcurrentDictionary<int, ActionPreview> _actionPreviews = new ConcurrentDictionary<int, ActionPreview>();

        internal ActionPreview GetActionPreviewByLegacyId(int legacyId) => _actionPreviews.Values.SingleOrDefault(a => a.LegacyId == legacyId);

        internal bool AddActionPreview(int id, ActionPreview actionPreview) => _actionPreviews.TryAdd(id, actionPreview);

        internal bool RemoveActionPreview(int actionId)
        {
            if (_actionPreviews.ContainsKey(actionId))
            {
                _actionPreviews.TryRemove(actionId, out _);
                return true;
            }
            return false;
        }
        #endregion
    }
}

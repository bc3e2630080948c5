using System;
using System.Collections.Generic;
using System.Linq;

namespace NoahDatabaseCoreCloud.Model.DTOs
{
    /// <summary>
    /// A configuration record as the configuration access layer reads it from the cloud.
    /// </summary>
    class Entry
    {
        public int id { get; set; }
        public string key { get; set; }
        public string objectType { get; set; }
        public EntryValues objectValue { get; set; }
        public DateTime dateSaved { get; set; }
    }

    /// <summary>
    /// The values of a record by name; as text they are the stored value (the values of a record
    /// put with one value), else the name=value pairs.
    /// </summary>
    class EntryValues : Dictionary<string, object>
    {
        public EntryValues(IDictionary<string, object> values) : base(values ?? new Dictionary<string, object>())
        {
        }

        public override string ToString()
        {
            return Count == 1 ? this.First().Value?.ToString() : string.Join(";", this.Select(v => v.Key + "=" + v.Value));
        }
    }
}

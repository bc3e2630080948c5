using System;
using System.Collections.Generic;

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
        public Dictionary<string, object> objectValue { get; set; }
        public DateTime dateSaved { get; set; }
    }
}

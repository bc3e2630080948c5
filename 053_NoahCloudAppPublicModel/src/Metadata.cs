using System;
using System.Collections.Generic;

namespace Noah.Cloud.App.Public.Model
{
    /// <summary>
    /// A tenant-wide value stored under a context and a name.
    /// </summary>
    public class Metadata
    {
        public Guid Id { get; set; }
        public string Context { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class CreateMetadataRequest
    {
        public string Context { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class UpdateMetadataRequest
    {
        public string Value { get; set; }
    }

    public class Manufacturer
    {
        public Guid Guid { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
    }

    public class ExternalEventRequest
    {
        public string EventType { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// A query of a business system (WSI) for the actions of its patients.
    /// </summary>
    public class BesQueryRequest
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public ICollection<int> DataTypeCodes { get; set; }
        public ICollection<string> BackEndSystemPatientIds { get; set; }
    }

    public class BesQueryReponse
    {
        public IDictionary<int, List<int>> ActionsByPatient { get; set; }
    }

    /// <summary>
    /// A DataTables style query: the columns to search and the paging of the result.
    /// </summary>
    public class DataTablesPostModel
    {
        public int draw { get; set; }
        public int start { get; set; }
        public int length { get; set; }
        public List<ColumnData> columns { get; set; } = new List<ColumnData>();
        public SearchData search { get; set; }

        public class ColumnData
        {
            public string data { get; set; }
            public string name { get; set; }
            public bool searchable { get; set; }
            public SearchData search { get; set; }
        }

        public class SearchData
        {
            public string value { get; set; }
            public bool regex { get; set; }
        }
    }
}

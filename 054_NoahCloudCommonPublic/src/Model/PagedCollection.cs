using System.Collections.Generic;

namespace Noah.Cloud.Common.Public.Model
{
    /// <summary>
    /// One page of a list the cloud API returns: the items of the page and the number of items
    /// the whole list holds.
    /// </summary>
    public class PagedCollection<T>
    {
        public ICollection<T> Items { get; set; } = new List<T>();

        public int Count { get; set; }

        public int Total { get; set; }
    }
}

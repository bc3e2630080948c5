using System;

namespace NoahSystemCS_SharedLib
{
    /// <summary>
    /// Argument of a patient search: the text to look for (in all searched columns, or in the
    /// named ones), and the page of the result to return.
    /// </summary>
    [Serializable]
    public class Noah4GetPatients
    {
        public string SearchText { get; set; }
        public string[] SearchColumns { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
    }
}

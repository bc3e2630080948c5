using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A history record of a dashboard alert.
    /// </summary>
    public class DashboardAlertHistoryRecord
    {
        public Guid AlertId { get; set; }

        public DateTime RaisedUtc { get; set; }

        public string Message { get; set; }
    }
}

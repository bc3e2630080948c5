namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A history record of a dashboard alert.
    /// </summary>
    public class DashboardAlertHistoryRecord
    {
    }
}

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// One set of search options for dashboard alerts.
    /// </summary>
    public class DashboardAlertRuleSearch
    {
    }
}

namespace Privevex.Noah.NoahServerRESTApi.Infrastructure
{
    /// <summary>
    /// A checked search over the micro service rules.
    /// </summary>
    public class MicroServiceRuleSearch
    {
    }
}

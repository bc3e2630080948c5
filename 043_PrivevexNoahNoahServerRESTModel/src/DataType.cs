namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A global object: data type.
    /// </summary>
    public class DataType
    {
    }
}

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// A global object: data type.
    /// </summary>
    public class DataType
    {
        public short Code { get; set; }

        public string Name { get; set; }

        public short[] Formats { get; set; }
    }
}

/*
 * A named converter of one data type's actions from one format to another.
 */
namespace Privevex.Noah.Public.Model
{
    public class ActionConverter
    {
        public string Name { get; set; }

        public int DataTypeCode { get; set; }

        public int FromFormat { get; set; }

        public int ToFormat { get; set; }
    }
}

/*
 * Pairs a data type code with the ordered format codes that conversions step through.
 */
namespace PRIVEVEX.Noah.CommonUtil
{
	public class CDataType
	{
		#region fields & properties
		public short Code { get; set; }
		
		public short[] Formats { get; set; }
		#endregion fields & properties
	}
}

namespace PRIVEVEX.Noah.CommonUtil
{
	/// <summary>
	/// The layer a converter reads and writes. Noah is also the format code of the Noah layer
	/// (500, the format every plug-in pair goes through), which ActionConvert converts COM data to
	/// and from.
	/// </summary>
	public enum EnumDataAccessLayer : short
	{
		Com = 1,
		Noah = 500
	}
}

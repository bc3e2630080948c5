namespace PRIVEVEX.Noah.CommonUtil
{
	/// <summary>
	/// Topic numbers of the context sensitive help file.
	/// </summary>
	public enum HelpTextID
	{
	}
}

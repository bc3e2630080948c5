namespace PRIVEVEX.Noah.CommonUtil
{
	/// <summary>
	/// The numbered texts of the Noah Static Text Strings file.
	/// </summary>
	public static class CommonText
	{
		/// <summary>
		/// Null when the text table has no such number.
		/// </summary>
		public static string Get(int ResID)
		{
			return Text.Get(ResID.ToString());
		}
	}
}

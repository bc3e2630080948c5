namespace PRIVEVEX.Noah.CommonUtil
{
	public static class EnumAction
	{
		/// <summary>
		/// Values whose data a COM converter takes without the round trip through the Noah layer.
		/// </summary>
		public static class Value
		{
			public const int PreActionValues = 1;
			public const int PostActionValues = 2;
			public const int IncorrectExecutionTimeValues = 3;
			public const int FillUpAmount = 4;
		}
	}
}

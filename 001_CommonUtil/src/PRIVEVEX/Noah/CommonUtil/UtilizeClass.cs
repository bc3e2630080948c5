using System;

namespace PRIVEVEX.Noah.CommonUtil
{
	public class UtilizeClass
	{
		/// <summary>
		/// The share of the network speed, in percent, that the load takes; speed and load in the
		/// same unit.
		/// </summary>
		public double NetworkUtilize(UInt32 NetworkSpeed, UInt32 Load, bool IsWAN)
		{
			return (double)Load * 100 / NetworkSpeed;
		}
	}
}

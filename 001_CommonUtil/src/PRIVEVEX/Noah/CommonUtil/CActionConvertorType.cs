using System;

namespace PRIVEVEX.Noah.CommonUtil
{
	/// <summary>
	/// Kind of an action converter; the values combine.
	/// </summary>
	[Flags]
	public enum CActionConvertorType
	{
		None = 0,
		Net = 1,
		Com = 2,
		XmlConvert = 4
	}
}

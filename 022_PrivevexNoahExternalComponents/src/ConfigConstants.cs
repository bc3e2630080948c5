/*
 * Gives each supported country its Windows locale identifier as a decimal int constant, with ISO
 * as a separate zero entry.
 */
namespace Privevex.Noah.ExternalComponents
{
	// List of possible locales
	// LCIDs are 16 bits long
	public class ConfigConstants
	{
		/// <summary>
		/// An LCID holds the language in its low 10 bits and the sublanguage above them. For
		/// example, 3081 is 0x0C09: English (0x09) with sublanguage 3.
		/// </summary>
		public const int AUSTRALIA = 3081;
		public const int BRAZIL = 1046;
		public const int CANADA = 4105;
		/// <summary>
		/// 2052 is 0x0804, Chinese with sublanguage 2, while TAIWAN below uses 0x0404, Chinese with
		/// sublanguage 1.
		/// </summary>
		public const int CHINA = 2052;
		public const int DENMARK = 1030;
		public const int FINLAND = 1035;
		public const int FRANCE = 1036;
		public const int GERMANY = 1031;
		public const int HUNGARY = 1038;
		public const int ITALY = 1040;
		public const int JAPAN = 1041;
		public const int KOREA = 1042;
		public const int LITHUANIA = 1063;
		public const int NETHERLANDS = 1043;
		public const int NEW_ZEALAND = 5129;
		public const int NORWAY = 1044;
		public const int POLAND = 1045;
		public const int PORTUGAL = 2070;
		public const int RUSSIA = 1049;
		public const int SPAIN = 1034;
		public const int SLOVAKIA = 1051;
		public const int SWEDEN = 1053;
		/// <summary>
		/// 4108 is 0x100C, which is French (0x0C) with sublanguage 4, so Switzerland is keyed by a
		/// French locale.
		/// </summary>
		public const int SWITZERLAND = 4108;
		public const int TAIWAN = 1028;
		public const int TURKEY = 1055;
		public const int UNITED_KINGDOM = 2057;
		public const int UNITED_STATES = 1033;
		public const int ISO = 0;
	}
}

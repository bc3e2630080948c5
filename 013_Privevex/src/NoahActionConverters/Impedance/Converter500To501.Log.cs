namespace NoahActionConverters.Impedance
{
	using log4net;

	partial class Converter500To501
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(Converter500To501));
	}

	internal static class StringValueExtensions
	{
		/// <summary>
		/// Parses the text as T with the invariant culture; null or empty text gives null.
		/// </summary>
		internal static T? GetValueOrNull<T>(this string valueAsString)
			where T : struct
		{
			return ValueConverter.GetValueOrNull<T>(valueAsString);
		}
	}
}

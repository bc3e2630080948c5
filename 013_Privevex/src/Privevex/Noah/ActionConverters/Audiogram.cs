namespace Privevex.Noah.ActionConverters
{
    using System;

    using Utility;

    /// <summary>
    /// Converter class for Audiogram
    /// </summary>
    public class Audiogram
    {
        /// <summary>
        /// Converts the data in from format to toformat of data type Audiogram.
        /// </summary>
        /// <param name="dataType">type of data</param>
        /// <param name="fromFormat">from format</param>
        /// <param name="toFormat">to format</param>
        /// <param name="publicData">public data</param>
        /// <returns>converted data</returns>
        public static byte[] ConvertData(Int16 dataType, Int16 fromFormat, Int16 toFormat, byte[] publicData)
        {
            // Guards against direct calls with another type, since this method is public and not
            // only reached through ConvertAction.
            if (dataType != 1)
            {
                throw new ArgumentOutOfRangeException(string.Format(@"Unknown data type {0}", dataType));
            }

            // Null or empty input yields null instead of an exception or an empty array.
            if (publicData == null || publicData.Length == 0)
            {
                return null;
            }

            // fromFormat is tested with IsOfDataFormat, but toFormat must equal the number
            // exactly.
            if (Utils.IsOfDataFormat(fromFormat, 500) && toFormat == 502)
            {
                var converter = new Converter500To502();
                return converter.Convert(publicData);
            }

            if (Utils.IsOfDataFormat(fromFormat, 502) && toFormat == 500)
            {
                var converter = new Converter502To500();
                return converter.Convert(publicData);
            }

            // Any other format pair, including 500 to 500, returns null.
            return null;
        }
    }
}

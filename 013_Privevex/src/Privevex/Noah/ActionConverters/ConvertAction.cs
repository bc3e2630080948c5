/*
 * Registers and implements one data converter for the host: the class-level attributes declare
 * each supported combination of data type, source format and target format, and ConvertData sends
 * a call for any of them to a per-type static ConvertData method, passing all four arguments on
 * unchanged. Each per-type method is left to check the formats itself. The Audiogram path, for
 * example, handles only 500 to 502 and 502 to 500, and returns null for other format pairs or for
 * empty data. The class holds no state, so calls do not depend on each other.
 */
namespace Privevex.Noah.ActionConverters
{
    using System;

    using NoahDataInterfaces;
    using Privevex.Noah.ActionConverters.Impedance;
    using Privevex.Noah.ActionConverters.HearInstFit;
    using Privevex.Noah.ActionConverters.HearInstSelect;
    using Privevex.Noah.ActionConverters.RemHit;
    using Privevex.Noah.ActionConverters.RemoteControlSelect;

    /// <summary>
    /// Noah Action Data converter implementation for all Privevex formats and actions.
    /// </summary>
    [NoahActionConverterInstall(new short[] { 6 }, 500, 200, false)]
    [NoahActionConverterInstall(new short[] { 16 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 15 }, 500, 501, false)]
    [NoahActionConverterInstall(new short[] { 16 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 15 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 15 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 6 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 6 }, 100, 200, false)]
    [NoahActionConverterInstall(new short[] { 5 }, 500, 200, false)]
    [NoahActionConverterInstall(new short[] { 6 }, 200, 100, false)]
    [NoahActionConverterInstall(new short[] { 6 }, 200, 500, false)]
    [NoahActionConverterInstall(new short[] { 6 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 16 }, 501, 500, false)]
    [NoahActionConverterInstall(new short[] { 132 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 131 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 15 }, 501, 500, false)]
    [NoahActionConverterInstall(new short[] { 133 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 133 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 132 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 129 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 129 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 16 }, 500, 501, false)]
    [NoahActionConverterInstall(new short[] { 131 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 130 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 130 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 3 }, 200, 100, false)]
    [NoahActionConverterInstall(new short[] { 3 }, 200, 500, false)]
    [NoahActionConverterInstall(new short[] { 3 }, 500, 200, false)]
    [NoahActionConverterInstall(new short[] { 4 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 4 }, 100, 200, false)]
    [NoahActionConverterInstall(new short[] { 1 }, 502, 500, false)]
    [NoahActionConverterInstall(new short[] { 1 }, 500, 502, false)]
    [NoahActionConverterInstall(new short[] { 3 }, 100, 200, false)]
    [NoahActionConverterInstall(new short[] { 3 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 3 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 5 }, 200, 100, false)]
    [NoahActionConverterInstall(new short[] { 5 }, 100, 200, false)]
    [NoahActionConverterInstall(new short[] { 5 }, 200, 500, false)]
    [NoahActionConverterInstall(new short[] { 5 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 4 }, 500, 200, false)]
    [NoahActionConverterInstall(new short[] { 4 }, 500, 100, false)]
    [NoahActionConverterInstall(new short[] { 5 }, 100, 500, false)]
    [NoahActionConverterInstall(new short[] { 4 }, 200, 100, false)]
    [NoahActionConverterInstall(new short[] { 4 }, 200, 500, false)]
    public class ConvertAction : NoahDataInterfaces.IConvert
    {
        /// <summary>
        /// Converts the data of a specific format (from version) to a specific format (to version). 
        /// </summary>
        /// <param name="dataType">type of data</param>
        /// <param name="fromFormat">from format</param>
        /// <param name="toFormat">to format</param>
        /// <param name="publicData">public data</param>
        /// <returns>converted data</returns>
        public byte[] ConvertData(Int16 dataType, Int16 fromFormat, Int16 toFormat, byte[] publicData)
        {
            // Only dataType picks the branch. fromFormat and toFormat are not checked here, so a
            // listed type with any format pair still reaches its converter. Example: dataType 1
            // with fromFormat 502 and toFormat 500 goes to Audiogram.ConvertData, which picks
            // Converter502To500 when IsOfDataFormat accepts 502 for that source format.
            switch (dataType)
            {
                case 1:
                    return Audiogram.ConvertData(dataType, fromFormat, toFormat, publicData);
                // Types 15 and 16 share one converter. It is written as Impedance.Impedance
                // because inside this namespace the bare name Impedance resolves to the child
                // namespace Privevex.Noah.ActionConverters.Impedance, not to the class.
                case 15:
                case 16:
                    return Impedance.Impedance.ConvertData(dataType, fromFormat, toFormat, publicData);
                // Types 3 and 4 go to Rem, and 5 and 6 go to Hit. Both are plain class names
                // brought in through the RemHit using directive, so they need no qualification.
                case 3:
                case 4:
                    return Rem.ConvertData(dataType, fromFormat, toFormat, publicData);
                case 5:
                case 6:
                    return Hit.ConvertData(dataType, fromFormat, toFormat, publicData);
                // The same namespace-shadowing rule applies to HearInstSelect, HearInstFit and
                // RemoteControlSelect: each is qualified by its own namespace, which has the same
                // name.
                case 129:
                case 130:
                    return HearInstSelect.HearInstSelect.ConvertData(dataType, fromFormat, toFormat, publicData);
                case 131:
                case 132:
                    return HearInstFit.HearInstFit.ConvertData(dataType, fromFormat, toFormat, publicData);
                case 133:
                    return RemoteControlSelect.RemoteControlSelect.ConvertData(dataType, fromFormat, toFormat, publicData);
                default:
                    // Any type not listed, for example 2, ends here with
                    // ArgumentOutOfRangeException. The per-type paths can instead return null.
                    throw new ArgumentOutOfRangeException(string.Format(@"Unknown data type {0}", dataType));
            }

        }
    }
}

/*
 * Gathers static helpers for a data-exchange layer: localized text lookup with a per-language
 * cache, format-code range checks, enum conversion from numeric codes and names, XML encoding of
 * record lists, and "empty value" tests per enum type. Encoding flows from ArrayEncode through
 * ObjectEncode into each record's own Encode, with a shared bHasData flag telling callers whether
 * anything was written. The static text cache and the per-enum empty-value arrays are process-wide
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace Privevex.Noah.ExternalComponents
{
    public static class Utility
    {
        /// <summary>
        /// An explicit static constructor, even an empty one, makes the field initializers below
        /// run just before the class is first used rather than at a time the runtime picks.
        /// </summary>
        static Utility()
        {
        }
 
        #region Data Members
		
        /// <summary>
        /// Passed to every cache call so cached texts are kept apart by the assembly they were read
        /// from.
        /// </summary>
        private static Assembly _executingAssembly = Assembly.GetExecutingAssembly();
        private static Cache<string> _textCache = new Cache<string>();
        /// <summary>
        /// IsEmptyValue results follow these arrays, which are public and writable, so replacing or
        /// editing one changes what counts as empty everywhere.
        /// </summary>
        public static TPointStatus[] TPointStatusEmpty = new[] { TPointStatus.Unknown, TPointStatus.Normal };
        public static TSignalType[] TSignalTypeEmpty = new[] { TSignalType.Unknown, TSignalType.NoSignalApplied };
        public static TAUXParm[] TAUXParmEmpty = new[] { TAUXParm.Unknown, TAUXParm.NoAuxiliaryParameter };
        public static TSignalOutput[] TSignalOutputEmpty = new[] { TSignalOutput.Unknown, TSignalOutput.NoSignalOutput };
        /// <summary>
        /// A one-element array holds only the enum's zero value, so only that value counts as empty
        /// for this type.
        /// </summary>
        public static TPresentType[] TPresentTypeEmpty = new TPresentType[1];
        public static TTransType[] TTransTypeEmpty = new[] { TTransType.Unknown, TTransType.NoTransducerType };
        public static TTransCalStand[] TTransCalStandEmpty = new[] { TTransCalStand.Unknown, TTransCalStand.NoTransducerCalibrationStandard };
        public static TdBWeighting[] TdBWeightingEmpty = new[] { TdBWeighting.Unknown, TdBWeighting.NodBWeighting };
        public static THICondition[] THIConditionEmpty = new[] { THICondition.Unknown, THICondition.NoCondition };
        public static TSpeechThresholdType[] TSpeechThresholdTypeEmpty = new TSpeechThresholdType[1];
        #endregion Data Members

        #region Localized Language texts

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public string GetText(string ResID, int LanguageID)
        {
            // Texts are cached per language; a text the resources do not hold is shown as its id.
            string text = _textCache.GetText(ResID, LanguageID, _executingAssembly);
            // A null from the cache is treated as a miss; the id fallback is stored as well, so a
            // missing text is looked up in the resources only once per language.
            if (text == null)
            {
                try
                {
                    // Language 0 (none chosen) reads the neutral texts.
                    CultureInfo culture = LanguageID == 0 ? CultureInfo.InvariantCulture : new CultureInfo(LanguageID);
                    // GetString returns null when the id is absent for that culture and its
                    // fallbacks, which the line after the catch turns into the id itself.
                    text = Properties.Resources.ResourceManager.GetString(ResID, culture);
                }
                catch (MissingManifestResourceException)
                {
                    text = null;
                }
                text = text ?? ResID;
                _textCache.AddText(ResID, LanguageID, text, _executingAssembly);
            }
            return text;
        }
        #endregion Localized Language texts

        #region Data Format Specific

        static public bool IsInDesignMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Designtime is reported when the code runs inside a visual designer host rather
                // than in the running application.
                return System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
            }
        }

        /// <summary>
        /// The range is dt through dt + 99, so dt is expected to be the start of a block such as
        /// one from TruncDataFormatCode; a dt of 250 would cover 250 to 349, across two blocks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public bool IsOfDataFormat(short datatype, short dt)
        {
            // Format codes come in blocks of 100, e.g. 205 is of format 200.
            return (datatype >= dt) && (datatype <= dt + 99);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public short TruncDataFormatCode(short dt)
        {
            // Floors toward negative infinity: 205 gives 200, 99 gives 0, and -150 gives -200. Any
            // value below -32700 floors to -32800, outside the short range, so Convert.ToInt16
            // throws OverflowException.
            return Convert.ToInt16(Math.Floor((double)dt / 100) * 100);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsUndefined<TEnum>(TEnum enumValue, TEnum def)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsUndefinedOrNoParam<TEnum>(TEnum enumValue, TEnum def)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsUndefinedOrUnknown<TEnum>(TEnum enumValue, TEnum def)
        {
            return true;
        }

        #endregion Data Format Specific


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            // For a lambda such as () => obj.Name the body is a member access and "Name" is
            // returned; a body that is a method call or a constant gives null.
            MemberExpression member = propertyExpression.Body as MemberExpression;
            return member != null ? member.Member.Name : null;
        }
        #region TryParseToEnum

        /// <summary>
        /// This method is used to convert the input short number to a corresponding enum type member
        /// </summary>
        /// <typeparam name="TEnum">An enumeration of any type</typeparam>
        /// <param name="enumValue">short number to be converted to an enum type </param>
        /// <param name="retVal">the enum member to be returned</param>
        /// <returns>true if the conversion was succesful
        /// false if the conversion failed, then a undefined member is returned </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryParseEnum<TEnum>(short enumValue, out TEnum retVal)
        {
            // Widens to int and reuses the int overload, so both share the same lookup rules.
            return TryParseEnum((int)enumValue, out retVal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryParseEnum<TEnum>(this int enumValue, out TEnum retVal)
        {
            // On failure the caller gets the zero value of the enum, which need not be a named
            // member.
            retVal = default(TEnum);
            // IsDefined wants the value in the enum's underlying type.
            object value = Convert.ChangeType(enumValue, Enum.GetUnderlyingType(typeof(TEnum)));
            // A combination of [Flags] bits that is not itself a declared member is not defined,
            // so it fails here. A number that does not fit a narrower underlying type makes
            // ChangeType throw OverflowException instead of returning false.
            bool bIsDefined = Enum.IsDefined(typeof(TEnum), value);
            if (bIsDefined)
                retVal = (TEnum)Enum.ToObject(typeof(TEnum), value);
            return bIsDefined;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TEnum TryParseEnumWithDefault<TEnum>(this short enumValue, TEnum defVal, ref List<string> errors)
        {
            TEnum retVal;
            if (TryParseEnum(enumValue, out retVal))
                return retVal;
            // 0 and -32767 mean "not set" and are no error.
            if (enumValue != 0 && enumValue != Constants.UndefInt && errors != null)
                errors.Add(String.Format("TryParseEnumWithDefault of type {0} with value {1} failed", typeof(TEnum), enumValue));
            // Example: 7 for an enum with no member 7 adds one message (when errors is not null)
            // and returns defVal, while 0 returns defVal silently.
            return defVal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Try2Parse<T>(this Enum theEnum, string valueToParse, out T returnValue)
        {
            returnValue = default(T);
            if (string.IsNullOrWhiteSpace(valueToParse))
                return false;
            // Unwrapping lets T be a nullable enum; the boxed enum from Parse then converts to the
            // nullable type in the cast below. A T that is not an enum makes IsDefined throw
            // ArgumentException.
            Type enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // Member names only, matched exactly.
            if (!Enum.IsDefined(enumType, valueToParse))
                return false;
            // IsDefined has already ruled out numeric strings, other casing and comma lists, so
            // Parse only meets a single exact member name.
            returnValue = (T)Enum.Parse(enumType, valueToParse);
            return true;
        }

        #endregion TryParseToEnum

        #region ArrayEncode
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ArrayEncode<T>(T[] o, NoahXmlWriter stream, string ElementName, ref bool bHasData)
              where T : NoahObjectsCommon
        {
            // A null array writes nothing and leaves bHasData as it was.
            if (o == null)
                return;
            foreach (T item in o)
                ObjectEncode(item, stream, ElementName, ref bHasData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ArrayEncode<T>(T[] o, NoahXmlWriter stream, string ElementName)
              where T : NoahObjectsCommon
        {
            // Starts from false and drops the flag, for callers that do not need to know whether
            // anything was written.
            bool bHasData = false;
            ArrayEncode(o, stream, ElementName, ref bHasData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ArrayEncode<T>(NoahObservableCollectionEx<T> o, NoahXmlWriter stream, string ElementName, ref bool bHasData)
            where T : NoahObjectsCommon, new()
        {
            if (o == null)
                return;
            // Same as the array form; null items are skipped inside ObjectEncode.
            foreach (T item in o)
                ObjectEncode(item, stream, ElementName, ref bHasData);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ArrayEncode<T>(NoahObservableCollectionEx<T> o, NoahXmlWriter stream, string ElementName)
           where T : NoahObjectsCommon, new()
        {
            bool bHasData = false;
            ArrayEncode(o, stream, ElementName, ref bHasData);
        }
        /// <summary>
        /// Writes one record as the element ElementName; the element is kept only when the record
        /// has data, which is added to bHasData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ObjectEncode<T>(T o, NoahXmlWriter stream, string ElementName, ref bool bHasData)
            where T : NoahObjectsCommon
        {
            if (o == null)
                return;
            // Begin and EndBegin must stay paired around the start and end tags, so the whole
            // element, end tag included, falls under the decision made with bData.
            stream.Begin();
            stream.WriteStartElement(ElementName);
            bool bData = o.Encode(stream);
            stream.WriteEndElement();
            stream.EndBegin(bData);
            // The OR keeps the flag true once any record in a list has written data; it is never
            // reset to false here.
            bHasData |= bData;
        }
        #endregion ArrayEncode

        #region ContainsInArray

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValueInArray<T>(this T val, T[] array)
        {
            // Uses the element type's default equality; a null array makes Array.IndexOf throw
            // ArgumentNullException.
            return Array.IndexOf(array, val) >= 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this TPointStatus val)
        {
            // True for Unknown and Normal, the two members in TPointStatusEmpty.
            return val.IsValueInArray(TPointStatusEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this TSignalType val)
        {
            return val.IsValueInArray(TSignalTypeEmpty);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this TAUXParm val)
        {
            return val.IsValueInArray(TAUXParmEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this TSignalOutput val)
        {
            return val.IsValueInArray(TSignalOutputEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this TPresentType val)
        {
            // Matches only the zero value, the sole entry of TPresentTypeEmpty.
            return val.IsValueInArray(TPresentTypeEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this TTransType val)
        {
            return val.IsValueInArray(TTransTypeEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this TTransCalStand val)
        {
            return val.IsValueInArray(TTransCalStandEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this TdBWeighting val)
        {
            return val.IsValueInArray(TdBWeightingEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this THICondition val)
        {
            return val.IsValueInArray(THIConditionEmpty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEmptyValue(this TSpeechThresholdType val)
        {
            // Matches only the zero value, the sole entry of TSpeechThresholdTypeEmpty.
            return val.IsValueInArray(TSpeechThresholdTypeEmpty);
        }
        #endregion ContainsInArray
    }
}

/*
 * Helpers that group short data-format codes into blocks of 100 and turn numbers or names into
 * enum members after checking that they are defined.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Privevex.Noah.ActionConverters.Utility
{
    public static class Utils
    {
        public static bool IsOfDataFormat(this short datatype, short dt)
        {
            // True when datatype lies in the hundred-wide block starting at dt. Example: with dt
            // 200, every value from 200 to 299 matches.
            return (datatype >= dt) && (datatype <= dt + 99);
        }

        public static short TruncDataFormatCode(short dt)
        {
            // Rounds down to a multiple of 100. Example: 257 gives 200, and -57 gives -100 because
            // Math.Floor rounds toward negative infinity.
            return Convert.ToInt16(Math.Floor((double)dt / 100) * 100);
        }

        public static bool TryParseEnum<TEnum>(this int enumValue, out TEnum retVal)
        {
            retVal = default(TEnum);
            // Enum.IsDefined needs the boxed value's type to match the enum's underlying type, so
            // TEnum must be int-backed here.
            bool bIsDefined = Enum.IsDefined(typeof(TEnum), enumValue);
            if (bIsDefined)
            {
                var retValTmp = Enum.ToObject(typeof(TEnum), enumValue);
                retVal = (TEnum)retValTmp;
            }
            return bIsDefined;
        }

        public static TEnum TryParseEnumWithDefault<TEnum>(this short enumValue, TEnum defVal, ref List<string> errors, short? defaultValueIfError = null)
        {
            // The value is boxed as a short, so TEnum must be short-backed for Enum.IsDefined to
            // accept it.
            if (Enum.IsDefined(typeof(TEnum), enumValue))
            {
                var retValTmp = Enum.ToObject(typeof(TEnum), enumValue);
                return (TEnum)retValTmp;
            }
            // 0 and -32767 fall back to defVal silently. For any other undefined value, the
            // fallback is defaultValueIfError when given, and in that case no error is recorded.
            if (enumValue != 0 && enumValue != -32767)
            {
                string error = String.Format("TryParseEnumWithDefault of type {0} with value {1} failed", typeof(TEnum).ToString(), enumValue);
                if (defaultValueIfError.HasValue)
                {
                    return (TEnum)Enum.ToObject(typeof(TEnum), defaultValueIfError.Value);
                }
                if (errors != null)
                {
                    errors.Add(error);
                }
            }
            return defVal;
        }

        public static bool Try2Parse<T>(this Enum theEnum, string valueToParse, out T returnValue)
        {
            returnValue = default(T);

            if (string.IsNullOrWhiteSpace(valueToParse)) return false;

            Type enumType = typeof(T);
            if (enumType.IsGenericType &&
              enumType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                NullableConverter nc = new NullableConverter(typeof(T));
                // A Nullable<TEnum> target is unwrapped so that the check and the conversion run
                // against the enum type itself.
                enumType = nc.UnderlyingType;
            }
            // With a string, Enum.IsDefined matches member names exactly and case-sensitively, so
            // a numeric string such as "3" returns false.
            if (Enum.IsDefined(enumType, valueToParse))
            {
                TypeConverter converter = TypeDescriptor.GetConverter(enumType);
                if (converter != null)
                {
                    returnValue = (T)converter.ConvertFromString(valueToParse);
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Converts measurement values between a stored integer form and a decimal form, chosen by value
 * type name. Four names scale by 100 (two decimals), Pan_Eththmoid_IF scales by 10 (one decimal),
 * and any other name passes through unscaled. Format 501 divides integers down, so Ceph_Convexity
 * 1234 becomes 12.34. Format 500 multiplies back and rounds, so 12.34 becomes 1234.
 */
using System;
using System.Globalization;
using System.Xml.Linq;


namespace NoahActionConverters
{
	class ValueConverter
	{
		public static double GetFormat501ComplianceValue(int val, String valueType)
		{
			if (valueType.Equals("Ceph_Convexity") 
				|| valueType.Equals("Pano_Orthogonal_Magnification") 
				|| valueType.Equals("Pan_Guide_value")
				|| valueType.Equals("T_Cephalogram_Distortion_Correction"))
			{
				return Math.Round(val / 100.0, 2);
			}
			else if (valueType.Equals("Pan_Eththmoid_IF"))
			{
				return Math.Round(val / 10.0, 1);
			}
			else
			{
				return val;
			}
		}

		public static Int32 GetFormat500ComplianceValue(double val, String valueType)
		{
			if (valueType.Equals("Ceph_Convexity")
				|| valueType.Equals("Pano_Orthogonal_Magnification")
				|| valueType.Equals("Pan_Guide_value")
				|| valueType.Equals("T_Cephalogram_Distortion_Correction"))
			{
				// Convert.ToInt32 rounds to the nearest integer, with halves going to the even
				// one, so 2.5 becomes 2.
				return Convert.ToInt32(val * 100);
			}
			else if (valueType.Equals("Pan_Eththmoid_IF"))
			{
				return Convert.ToInt32(val * 10);
			}
			else
			{
				return Convert.ToInt32(val);
			}
		}

		public static Int32? GetFormat500ComplianceValue(XElement elm, String valueType)
		{
			if (elm == null)
			{
				// A missing element and empty text both yield 0, never null, even though the
				// return type is nullable.
				return 0;	
			}
			Double? val = GetValueOrNull<Double>(elm.Value);

			if (!val.HasValue)
			{
				return 0;
			}

			if (valueType.Equals("Ceph_Convexity")
				|| valueType.Equals("Pano_Orthogonal_Magnification")
				|| valueType.Equals("Pan_Guide_value")
				|| valueType.Equals("T_Cephalogram_Distortion_Correction"))
			{
				return Convert.ToInt32(val * 100);
			}
			else if (valueType.Equals("Pan_Eththmoid_IF"))
			{
				return Convert.ToInt32(val * 10);
			}
			else
			{
				return Convert.ToInt32(val);
			}
		}

		public static double GetDoubleValue(string valueStr)
		{
			return Double.Parse(valueStr, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static T? GetValueOrNull<T>(string valueAsString)
		where T : struct
		{
			if (String.IsNullOrEmpty(valueAsString))
				return null;

			// Empty input gives null, but text that does not parse throws. The invariant culture
			// means a dot is always the decimal separator.
			return (T)Convert.ChangeType(valueAsString, typeof(T), CultureInfo.InvariantCulture);
		}

		public static T? GetValueOrNull<T>(XElement element)
		where T : struct
		{
			if (element == null) return null;

			var valueAsString = element.Value;

			if (String.IsNullOrEmpty(valueAsString))
				return null;

			return (T)Convert.ChangeType(valueAsString, typeof(T), CultureInfo.InvariantCulture);
		}
	}
}

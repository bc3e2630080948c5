using System;
using NoahDataInterfaces;

namespace PRIVEVEX.Noah.CommonUtil
{
	/// <summary>
	/// One conversion a plug-in declares with NoahActionConverterInstall: the data of one data
	/// type from one format code to another.
	/// </summary>
	public class CActionConverter
	{
		#region fields & properties
		private IConvert _converter = null;

		public short ItemDataTypeCode { get; set; }
		public short ItemConverterCodeFrom { get; set; }
		public short ItemConverterCodeTo { get; set; }
		public bool IsDefault { get; set; }
		public CActionConvertorType Options { get; set; }
		public EnumDataAccessLayer DataAccess { get; set; }

		/// <summary>
		/// "Noah" for a converter that runs in this process.
		/// </summary>
		public string AssemblyInstance { get; set; }

		/// <summary>
		/// The plug-in class that implements IConvert.
		/// </summary>
		public Type Type { get; set; }
		#endregion fields & properties

		#region services
		/// <summary>
		/// The plug-in class is created on the first call and kept.
		/// </summary>
		public byte[] ActionConvert(byte[] data)
		{
			if (_converter == null)
			{
				_converter = (IConvert)Activator.CreateInstance(Type);
			}

			return _converter.ConvertData(ItemDataTypeCode, ItemConverterCodeFrom, ItemConverterCodeTo, data);
		}
		#endregion services
	}
}

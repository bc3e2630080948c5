using System;
using System.Collections.Generic;
using System.IO;
using PRIVEVEX.Noah.CommonUtil;

namespace CommonUtil
{
	/// <summary>
	/// Holds the folder the converter plug-ins are loaded from and the converters a server serves.
	/// Updated is raised when the plug-ins must be loaded again.
	/// </summary>
	public class ActionConverterHost
	{
		private static readonly ActionConverterHost _instance = new ActionConverterHost();

		/// <summary>
		/// By default the ActionConverters folder beside the program.
		/// </summary>
		private string _plugInFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActionConverters");

		public event EventHandler Updated = delegate { };

		public static ActionConverterHost Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Null until AddBiDirectionalConverters has run.
		/// </summary>
		public List<CActionConverter> Converters { get; private set; }

		/// <summary>
		/// Setting the folder raises Updated.
		/// </summary>
		public string PlugInFolder
		{
			get { return _plugInFolder; }
			set
			{
				_plugInFolder = value;
				Updated(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Replaces Converters with those of the list whose reverse conversion (same data type, the
		/// formats swapped) is in the list too, so data converted one way can be converted back.
		/// </summary>
		public void AddBiDirectionalConverters(List<CActionConverter> converters)
		{
			List<CActionConverter> biDirectional = new List<CActionConverter>();

			foreach (CActionConverter converter in converters)
			{
				if (converters.Exists(c => c.ItemDataTypeCode == converter.ItemDataTypeCode &&
										   c.ItemConverterCodeFrom == converter.ItemConverterCodeTo &&
										   c.ItemConverterCodeTo == converter.ItemConverterCodeFrom))
				{
					biDirectional.Add(converter);
				}
			}

			Converters = biDirectional;
		}
	}
}

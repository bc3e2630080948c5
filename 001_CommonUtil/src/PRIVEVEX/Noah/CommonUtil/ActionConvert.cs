/*
 * Converts action data between formats of a data type by chaining plug-in converters along that
 * type's ordered format list. Converters are loaded from the host's plug-in folder and cached in a
 * static list under ConvertDataLockObject. When the host raises Updated, the handler hooked up in
 * the static constructor drops the cache, reloads it, rebuilds the from-to map of XML converters
 * and raises this class's own Updated. Convert finds the source and target positions in
 * CDataType.Formats and applies matching converters to each adjacent pair of formats. COM-flagged
 * converters can get an extra hop through the Noah data access layer format before and after they
 * run.
 */
using CommonUtil;
using Privevex.Log4Net;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace PRIVEVEX.Noah.CommonUtil
{
	public static class ActionConvert
	{
		#region fields & properties
		/// <summary>
		/// Guards the cached converter list and serialises NETConvert calls; Monitor is re-entrant,
		/// so the reload path can take it again through GetActionConverterInfNET.
		/// </summary>
		private static readonly object ConvertDataLockObject = new object();
		private static List<CActionConverter> ActionConvertersCOM = null;
		/// <summary>
		/// Cached plug-in converters; null until the first load and right after a reload clears it.
		/// </summary>
		private static List<CActionConverter> ActionConverters = null;
		/// <summary>
		/// Maps from-code to to-code for converters flagged XmlConvert; rebuilt by
		/// UpdateXMLConverterDic after every reload.
		/// </summary>
		private static Dictionary<short, short> XMLConverterDic = null;

		/// <summary>
		/// Held only while plug-ins are read from disk, which happens inside ConvertDataLockObject
		/// when reached through GetActionConverterInfNET.
		/// </summary>
		private static object ActionConvertersNETLock = new object();
		#endregion fields & properties

		#region events
		/// <summary>
		/// Starts with an empty delegate so it can be raised without a null check.
		/// </summary>
		public static event EventHandler Updated = delegate { };
		#endregion events

		#region constructors
		static ActionConvert()
		{
			// The handler is attached once per process, so every update reported by the host
			// refreshes the cache.
			ActionConverterHost.Instance.Updated += ReloadActionConverterInfNET;
		}

		internal static List<CActionConverter> GetActionConverterInfCOM(bool reduceLoging)
		{
			try
			{
				try
				{
					Monitor.Enter(ConvertDataLockObject);
				}
				finally
				{
					Monitor.Exit(ConvertDataLockObject);
				}
			}
			catch
			{
				return new List<CActionConverter>();
			}

			return new List<CActionConverter>();
		}

		/// <summary>
		/// Drops the cached converters, loads them again with the XML map, and raises Updated.
		/// </summary>
		public static void ReloadActionConverterInfNET(object sender, EventArgs e)
		{
			// Clearing the list first forces GetActionConverterInfNET to load from disk again
			// instead of returning the cached copy.
			lock (ActionConvert.ConvertDataLockObject)
			{
				ActionConvert.ActionConverters = null;
				UpdateActionConverterInf(false);
			}

			// Raised after the lock is released, with a null sender.
			Updated(null, EventArgs.Empty);
		}

		/// <summary>
		/// Loads plug-ins of type CActionConverter from the host's folder; any exception yields an
		/// empty list and is logged unless reduceLoging is true.
		/// </summary>
		internal static List<CActionConverter> LoadActionConverterInfNET(bool reduceLoging)
		{
			lock (ActionConvertersNETLock)
			{
				try
				{
					string path = ActionConverterHost.Instance.PlugInFolder;
					CPlugInLoader<CActionConverter> converterLoader = new CPlugInLoader<CActionConverter>();
					List<CActionConverter> converters = converterLoader.AssemblyLoader(path, false);

					return converters;
				}
				catch (Exception ex)
				{
					if (reduceLoging == false)
						CLog.LogExTrace(ex);
				}

				return new List<CActionConverter>();
			}
		}

		internal static List<CActionConverter> GetActionConverterInfNET(bool reducedLogging)
		{
			lock (ActionConvert.ConvertDataLockObject)
			{
				// An empty list counts as unloaded too, so an empty plug-in folder is rescanned on
				// every call.
				if (ActionConvert.ActionConverters == null || ActionConvert.ActionConverters.Count <= 0)
				{
					ActionConvert.ActionConverters = ActionConvert.LoadActionConverterInfNET(reducedLogging);
				}
				return ActionConvert.ActionConverters;
			}
		}

		private static byte[] COMConvert(CActionConverter actionConverter, byte[] data)
		{
			lock (ActionConvert.ConvertDataLockObject)
			{
				object o = new object();
				GCHandle hdlGaitConvert = default(GCHandle);
				bool mustReleaseHandleOrigin = false;

				hdlGaitConvert = GCHandle.Alloc(o, GCHandleType.Pinned);

				byte[] actionfData = new byte[] { };

				if (hdlGaitConvert.IsAllocated)
				{
					mustReleaseHandleOrigin = true;
					hdlGaitConvert.Free();
				}

				return actionfData;
			}
		}

		/// <summary>
		/// Runs one converter under the shared lock; a null converter or one that throws gives an
		/// empty array instead of an exception.
		/// </summary>
		private static byte[] NETConvert(CActionConverter actionConverter, byte[] data)
		{
			lock (ActionConvert.ConvertDataLockObject)
			{
				if (actionConverter != null)
				{
					try
					{
						byte[] outData = actionConverter.ActionConvert(data);
						return outData;
					}
					catch (Exception ex)
					{
						CLog.LogExTrace(ex);
						return new byte[] { };
					}
				}
				else
				{
					return new byte[] { };
				}
			}
		}

		/// <summary>
		/// Returns the output of the first converter matching the type and the exact from/to pair,
		/// or null when none matches; Convert uses it for the extra Noah layer hops of COM
		/// converters.
		/// </summary>
		private static byte[] Convert2(short dataTypeCode, short fromFormat, short toFormat, byte[] data)
		{
			foreach (CActionConverter actionConverter in ActionConvert.GetActionConverterInfNET(true))
			{
				if (actionConverter != null &&
					actionConverter.ItemDataTypeCode == dataTypeCode &&
					actionConverter.ItemConverterCodeFrom == fromFormat &&
					actionConverter.ItemConverterCodeTo == toFormat)
				{
					return NETConvert(actionConverter, data);
				}
			}

			return null;
		}

		/// <summary>
		/// Message text for the two error codes Convert prints; any other code gives an empty
		/// string.
		/// </summary>
		private static string GetText(int index)
		{
			try
			{
				switch (index)
				{
					case 401: return "Cannot perform action conversion, format unknown";
					case 402: return "The action conversion has resulted from corrupt data";
					default: return "";
				}
			}
			catch (Exception ex)
			{
				CLog.LogExTrace(ex);
				return "";
			}
		}

		/// <summary>
		/// Takes the first CDataType with the given code and the first positions of fromFormat and
		/// toFormat in its Formats. Returns false with both indexes at -1 when either format is
		/// missing; dataType is still set when only a format is missing, and Convert uses it in its
		/// message. dataTypes must not be null.
		/// </summary>
		private static bool FindStartStopIndex(List<CDataType> dataTypes, short dataTypeCode, short fromFormat, short toFormat, out int startIndex, out int stopIndex, out CDataType dataType)
		{
			startIndex = -1;
			stopIndex = -1;

			CDataType foundDataType = dataTypes.Find(dt => dt.Code == dataTypeCode);

			if (foundDataType == null)
			{
				dataType = null;
				return false;
			}
			else
			{
				dataType = foundDataType;
			}

			if (dataType == null)
			{
				return false;
			}

			{
				var testStringArray = string.Join(",", dataType.Formats);
				var testString = $"containes : {testStringArray} - (subject is : {dataType.Code} )";
				var fromToString = $"from: {fromFormat} to : {toFormat}";
				Console.WriteLine("\n\n" + testString + "\n\n");
				Console.WriteLine("\n\n" + fromToString + "\n\n");
			}

			int index = Array.FindIndex(dataType.Formats, item => item == fromFormat);

			if (index == -1)
			{
				return false;
			}

			startIndex = index;

			index = Array.FindIndex(dataType.Formats, item => item == toFormat);

			if (index == -1)
			{
				startIndex = -1;
				return false;
			}

			stopIndex = index;

			return true;
		}

		/// <summary>
		/// Returns data unchanged when the formats are equal, and null when the type or a format is
		/// unknown or a step fails. Example: with Formats {5, 7, 9}, converting from 5 to 9 gives
		/// startIndex 0 and stopIndex 2, so the steps are 5-&gt;7 and then 7-&gt;9, each taking the
		/// previous output. If toFmt comes before fromFmt in Formats, the loop never runs and data
		/// comes back unchanged.
		/// </summary>
		public static byte[] Convert(List<CDataType> dataTypes, short dataTypeCode, short fromFmt, short toFmt, byte[] data)
		{
			// Nothing to convert, skip foreach loop
			if (fromFmt == toFmt)
				return data;

			short fromFormat = fromFmt;
			short toFormat = toFmt;

			int startIndex;
			int stopIndex;

			var foundStartStopIndex = FindStartStopIndex(dataTypes, dataTypeCode, fromFormat, toFormat, out startIndex, out stopIndex, out var dataType);

			if (!foundStartStopIndex)
			{
				var dtCodeStr = $"{(dataType != null ? dataType.Code.ToString() : "null")}";
				Console.WriteLine(CommonUtil.CommonText.Get(1021) + "\n\n" + "datatype: " + dtCodeStr + " " + fromFormat + "->" + toFormat + "\n\n");
				return null;
			}

			for (int item = startIndex; item < stopIndex; ++item)
			{
				if (dataType == null)
				{
					return null;
				}

				short newFromFormat = dataType.Formats[item];
				short newToFormat = dataType.Formats[item + 1];

				// The scan does not stop at the first match: every converter matching this step is
				// applied in list order, each one to the previous output.
				foreach (CActionConverter actionConverter in ActionConvert.GetActionConverterInfNET(true))
				{
					if (actionConverter != null)
					{
						if (actionConverter.ItemDataTypeCode == dataTypeCode &&
								actionConverter.ItemConverterCodeFrom == newFromFormat &&
								actionConverter.ItemConverterCodeTo == newToFormat)
						{
							// For Com data access, Convert2 first moves the data into the Noah
							// layer format and afterwards moves it on to the step's target. The
							// first hop is skipped when item - 1 equals one of the listed
							// EnumAction values, and the second hop when item does.
							if ((actionConverter.Options & CActionConvertorType.Com) != 0)
							{

								switch (actionConverter.DataAccess)
								{
									case EnumDataAccessLayer.Noah:
										// Convert from Noah data access layer to COM legacy layer, no conversion - pass reference
										break;

									case EnumDataAccessLayer.Com:
										{
											switch (item - 1)
											{
												case EnumAction.Value.PreActionValues:
												case EnumAction.Value.PostActionValues:
												case EnumAction.Value.IncorrectExecutionTimeValues:
												case EnumAction.Value.FillUpAmount:

													// Convert from Noah data access layer to COM legacy layer, no conversion - pass reference
													break;

												default:
													// Convert from COM legacy layer to Noah data access layer
													data = Convert2(dataTypeCode, newFromFormat, (short)EnumDataAccessLayer.Noah, data);
													break;
											}

											// When no converter serves the hop, Convert2 returns
											// null, and that ends the whole conversion.
											if (data == null)
											{
												Console.WriteLine(GetText(402));
												return null;
											}
											break;
										}

									// DataAccess values other than Noah and Com stop the
									// conversion with the unknown-format message.
									default:
										Console.WriteLine(GetText(401));
										return null;
								}

								try
								{
									data = COMConvert(actionConverter, data);
								}
								catch (Exception e)
								{
									CLog.LogError($"Converting data with PRIVEVEX.Noah.CommonUtil::ActionConvert() {CLog.FormatException(e)}");
									return null;
								}

								switch (actionConverter.DataAccess)
								{
									case EnumDataAccessLayer.Noah:
										// Convert from Noah data access layer to COM legacy layer, no conversion - pass reference
										break;

									case EnumDataAccessLayer.Com:
										{
											switch (item)
											{
												case EnumAction.Value.PreActionValues:
												case EnumAction.Value.PostActionValues:
												case EnumAction.Value.IncorrectExecutionTimeValues:
												case EnumAction.Value.FillUpAmount:
													// Convert from Noah data access layer to COM legacy layer, no conversion - pass reference
													break;

												default:
													// Convert from Noah data access layer to COM legacy layer
													data = Convert2(dataTypeCode, (short)EnumDataAccessLayer.Noah, newToFormat, data);
													break;
											}

											if (data == null)
											{
												Console.WriteLine(GetText(402));
												return null;
											}
											break;
										}

									default:
										Console.WriteLine(GetText(401));
										return null;
								}
							}
							else
							{
								// Non-COM converters run only when AssemblyInstance is exactly
								// "Noah"; other converters are skipped and this step leaves data
								// as it is.
								if (actionConverter.AssemblyInstance == "Noah")
								{
									if (actionConverter.Type == null)
									{
										Console.WriteLine(GetText(401));
										return null;
									}

									// NETConvert catches converter exceptions itself, so a
									// converter that throws usually produces an empty array here
									// rather than reaching this catch.
									try
									{
										
										data = NETConvert(actionConverter, data);
									}
									catch (Exception ex)
									{
										CLog.LogError($"Converting data with CommonUtil::ActionConvert() {CLog.FormatException(ex)}");
										return null;
									}
								}
							}
						}
					}
				}
			}

			return data;
		}
		#endregion constructors

		#region services
		public static int ActionConverterPackageVersion
		{
			get { return 0; }
		}

		/// <summary>
		/// Updates convert map
		/// </summary>
		private static void UpdateXMLConverterDic()
		{
			if (ActionConvert.XMLConverterDic == null)
			{
				ActionConvert.XMLConverterDic = new Dictionary<short, short>();
			}
			else
			{
				ActionConvert.XMLConverterDic.Clear();
			}

			if (ActionConvert.ActionConverters != null)
			{
				foreach (var item in ActionConvert.ActionConverters)
				{
					if ((item.Options & CActionConvertorType.XmlConvert) != 0)
					{
						// Dictionary.Add throws if two XmlConvert converters share a from-code.
						ActionConvert.XMLConverterDic.Add(item.ItemConverterCodeFrom, item.ItemConverterCodeTo);
					}
				}
			}
		}

		/// <summary>
		/// Updates action information
		/// </summary>
		/// <param name="reduceLogging"></param>
		private static void UpdateActionConverterInf(bool reduceLogging)
		{
			// GetActionConverterInfNET returns the list it stores, so this assignment keeps the
			// cache as loaded before the XML map is rebuilt from it.
			ActionConvert.ActionConverters = ActionConvert.GetActionConverterInfNET(reduceLogging);
			UpdateXMLConverterDic();
		}

		/// <summary>
		/// Checks of converter exists
		/// </summary>
		/// <param name="dataType"></param>
		/// <returns></returns>
		public static short ConvertionToXMLExists(short dataType)
		{
			// Returns 0 when no map exists yet or the code is not mapped, because TryGetValue
			// leaves value at its default.
			if (ActionConvert.XMLConverterDic == null)
			{
				return 0;
			}
			else
			{
                short value;
                ActionConvert.XMLConverterDic.TryGetValue(dataType, out value);
	            return value;
            }
		}

		/// <summary>
		/// Returns the cache as it stands without loading it; the result is null before the first
		/// load, and reduceLogging is not used.
		/// </summary>
		public static List<CActionConverter> GetActionConverters(bool reduceLogging)
		{
			return ActionConvert.ActionConverters;
		}
		#endregion services
	}
}

/*
 * Scans a folder, and its subfolders when asked, for DLLs and loads each one. For every exported
 * concrete class that implements IConvert, it reads that class's NoahActionConverterInstall
 * attributes and builds one T per declared data type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NoahDataInterfaces;
using PRIVEVEX.Noah.CommonUtil;

namespace CommonUtil
{
	/// <summary>
	/// Loads the plug-in assemblies of a folder and makes one converter for each data type that a
	/// public IConvert class there declares with NoahActionConverterInstall.
	/// </summary>
	public class CPlugInLoader<T> where T : CActionConverter, new()
	{
		public List<T> AssemblyLoader(string path, bool includeSubFolders)
		{
			List<T> plugIns = new List<T>();

			// An empty folder gives an empty list. A missing folder makes Directory.GetFiles
			// throw.
			foreach (string file in Directory.GetFiles(path, "*.dll", includeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
			{
				Assembly assembly = Assembly.LoadFrom(file);

				foreach (Type type in assembly.GetExportedTypes())
				{
					// Interfaces, abstract classes and types that do not implement IConvert are
					// skipped. An IConvert class without the attribute yields no converter.
					if (!type.IsClass || type.IsAbstract || !typeof(IConvert).IsAssignableFrom(type))
						continue;

					foreach (NoahActionConverterInstallAttribute install in type.GetCustomAttributes(typeof(NoahActionConverterInstallAttribute), false))
					{
						foreach (short dataType in install.DataTypes)
						{
							// An attribute listing data types 3 and 7 yields two converters,
							// identical except for ItemDataTypeCode.
							plugIns.Add(new T
							{
								ItemDataTypeCode = dataType,
								ItemConverterCodeFrom = install.FromFormat,
								ItemConverterCodeTo = install.ToFormat,
								IsDefault = install.IsDefault,
								Options = CActionConvertorType.Net,
								DataAccess = EnumDataAccessLayer.Noah,
								AssemblyInstance = "Noah",
								Type = type
							});
						}
					}
				}
			}

			return plugIns;
		}
	}
}

using System;
using System.IO;

namespace PRIVEVEX.Noah.CommonUtil.Config
{
	/// <summary>
	/// The configuration file of the running program ("Program.exe.config" beside it).
	/// </summary>
	public static class ConfigFile
	{
		public static FileInfo GetProgramConfigFile()
		{
			return new FileInfo(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
		}
	}
}

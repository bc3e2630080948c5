using System.IO;
using log4net;
using log4net.Config;

namespace PRIVEVEX.Noah.CommonUtil.Log4Net
{
	/// <summary>
	/// Configures the log4net repository that the programs write to through log4net.l.log.
	/// </summary>
	public static class Log4NetConfig
	{
		/// <summary>
		/// Reads the log4net section of the file; false, and nothing configured, when the file
		/// does not exist.
		/// </summary>
		public static bool Configure(FileInfo configFile)
		{
			if (configFile == null || !configFile.Exists)
			{
				return false;
			}
			XmlConfigurator.Configure(LogManager.GetRepository(typeof(global::log4net.l).Assembly), configFile);
			return true;
		}
	}
}

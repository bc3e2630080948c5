using System;
using NOAHBSIntegServerDBCore;

namespace NoahWebIntegration
{
	/// <summary>
	/// Helper class to wrap all the setting of the application.
	/// All methods are static
	/// </summary>
	internal static class WebIntegrationSettings
	{
		/// <summary>
		/// Both objects are created once at type initialisation and shared by all callers.
		/// </summary>
		internal static ExportConfigurationSettings WebExportSettings = new ExportConfigurationSettings();
		internal static ConfigurationSettings WebConfigSettings = new ConfigurationSettings();
		internal static void UpdateWebConfigSettings()
		{
			String methodInParams = "pUpdateWebConfigSettings: ";
			LogUtility.logVERBOSE(methodInParams + "About to update WebConfigSettings due to configuration Change");
			// PropChanged is cleared only after getConfigSettings returns, so if reading throws,
			// the flag stays set.
			WebConfigSettings.getConfigSettings();
			WebConfigSettings.PropChanged = false;
			// reinitiliaze logger due to Config chenges
			LogUtility.reInitializeLogger();
		}
	}
}

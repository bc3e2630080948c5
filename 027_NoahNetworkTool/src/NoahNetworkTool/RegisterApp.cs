/*
 * Registers or unregisters this executable as a Noah utility. The constructor takes the name,
 * company and start arguments from the running assembly, Connect opens a client session, Install
 * or Uninstall go through it, and Disconnect ends it. Install and Uninstall use NCConnect and
 * InstanceID, so Connect must come first.
 */
using System;
using System.IO;
using System.Reflection;
using Privevex.Noah.ClientIF;
using Privevex.Noah.ClientIF.NoahCommunications;
using PRIVEVEX.Noah.CommonUtil.Log4Net;

namespace NoahNetworkTool
{
	partial class RegisterApp
	{
		private INoahClient NoahClient;

		private NoahClientConnect NCConnect;

		private string _companyName;

		private int InstanceID;

		private string UtilityName;

		private NoahAppType UtilityType;

		private string UtilityCmdLineArgs;

		/// <summary>
		/// The tool registers under its assembly name and company; Noah starts it for a full
		/// test asked for by the user.
		/// </summary>
		public RegisterApp()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			_companyName = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute))).Company;
			UtilityName = assembly.GetName().Name;
			UtilityType = NoahAppType.GeneralApp;
			// Gives "--npr" followed by the number of NetPerfReason.User, which Main reads back as
			// the reason for the test.
			UtilityCmdLineArgs = "--npr" + (int)Common.NetPerfReason.User;
		}

		public void Connect()
		{
			NCConnect = new NoahClientConnect();
			NoahClient = NCConnect.Connect(out InstanceID);
		}

		public void Install(string exeDirectory)
		{
			// The path is the given directory plus the assembly name with .exe added.
			string exePath = Path.Combine(exeDirectory, UtilityName + ".exe");
			NCConnect.RegisterUtility(InstanceID, _companyName, UtilityName, UtilityType, exePath, UtilityCmdLineArgs);
			log4net.l.log.InfoFormat("RegisterApp.Install: {0} registered as {1}", exePath, UtilityName);
		}

		public void Uninstall()
		{
			NCConnect.UnregisterUtility(InstanceID, UtilityName);
			log4net.l.log.InfoFormat("RegisterApp.Uninstall: {0} unregistered", UtilityName);
		}

		public void Disconnect()
		{
			if (NCConnect != null)
			{
				NCConnect.Disconnect(InstanceID);
			}
			NoahClient = null;
		}
	}
}

using System;
using System.IO;
using System.Reflection;
using NoahServerLib;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Xml.XPath;

namespace NoahServerCore.Mobile
{
	/// <summary>
	/// Proxy class to create a isolated environment of the host
	/// </summary>
	[Serializable]
	public class LocalMobileServicesManager
	{
		/// <summary>
		/// readonly, so these can only be assigned in the constructor and stay fixed for the
		/// lifetime of the manager.
		/// </summary>
		private readonly AppDomain childDomain;
		private readonly string assemblyName;
		private readonly string ConfigFilePath;

		/// <summary>
		/// The key under which the child domain finds the server's managers (a proxy to the
		/// ServerManagerIF of the server core), and the one under which it keeps its host.
		/// </summary>
		internal const string ServerManagerKey = "NoahServerCore.ServerManager";
		private const string HostKey = "NoahServerCore.MobileServicesHost";
		internal const string InvokerKey = "NoahServerCore.DataManagerInvoker";

		/// <summary>
		/// The host's assembly (this one) with the server's configuration file, in a child domain
		/// of their own.
		/// </summary>
		public LocalMobileServicesManager()
		{
			// CodeBase: where the assembly was loaded from, also when the loader ran a shadow copy of it
			assemblyName = new Uri(typeof(LocalMobileServicesManager).Assembly.CodeBase).LocalPath;
			ConfigFilePath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			var setup = new AppDomainSetup
			{
				ApplicationBase = Path.GetDirectoryName(assemblyName),
				ConfigurationFile = ConfigFilePath
			};
			childDomain = AppDomain.CreateDomain("NoahMobileServices", null, setup);
		}

		private bool VerifyChildDomain()
		{
			if (childDomain == null || !File.Exists(assemblyName))
				return false;
			try
			{
				return childDomain.FriendlyName != null;
			}
			catch (AppDomainUnloadedException)
			{
				return false;
			}
		}

		public void Start()
		{
			if (!VerifyChildDomain())
			{
				NoahLogger.log.Error("LocalMobileServicesManager.Start(): no child domain for " + assemblyName);
				return;
			}
			ServerCore core = ServerCore.Current;
			childDomain.SetData(ServerManagerKey, core != null ? core.ServerManager : null);
			childDomain.SetData(InvokerKey, new DataManagerInvoker());
			childDomain.DoCallBack(DoStart);
		}

		public void Stop()
		{
			if (VerifyChildDomain())
				childDomain.DoCallBack(DoStop);
		}


		/// <summary>
		/// Runs in the child domain.
		/// </summary>
		private void DoStart()
		{
			LoadAndInvoke("StartNoahMobileServices");
		}

		private void DoStop()
		{
			LoadAndInvoke("CloseNoahMobileServices");
		}
		
		/// <summary>
		/// Runs in the child domain: loads the assembly there and invokes the member of its
		/// mobile services host (one a domain, made at the first call).
		/// </summary>
		private void LoadAndInvoke(string member)
		{
			Assembly assembly = new Proxy().GetAssembly(assemblyName);
			Type hostType = assembly.GetType(typeof(MobileServicesHost).FullName, true);
			object host = AppDomain.CurrentDomain.GetData(HostKey);
			if (host == null)
			{
				if (member != "StartNoahMobileServices")
					return;
				// the domain logs as the server's configuration file says
				log4net.Config.XmlConfigurator.Configure();
				host = Activator.CreateInstance(hostType);
				AppDomain.CurrentDomain.SetData(HostKey, host);
			}
			hostType.InvokeMember(member, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, host, null);
		}
  }
}

using System;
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

		public LocalMobileServicesManager()
		{
		}

		private bool VerifyChildDomain()
		{
			return true;
		}

		public void Start()
		{
		}

		public void Stop()
		{
		}


		private void DoStart()
		{
		}

		private void DoStop()
		{
		}
		
		private void LoadAndInvoke(string member)
		{
		}
  }
}

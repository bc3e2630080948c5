using Privevex.Noah.ClientIF;
using Privevex.Noah.ClientIF.NoahCommunications;
using PRIVEVEX.Noah.CommonUtil.Log4Net;

namespace NoahNetworkTool
{
	partial class RegisterApp
	{
		/// <summary>
		/// Connection state and the identity under which this tool is registered as a utility.
		/// </summary>
		private INoahClient NoahClient;

		private NoahClientConnect NCConnect;

		private string _companyName;

		private int InstanceID;

		private string UtilityName;

		private NoahAppType UtilityType;

		private string UtilityCmdLineArgs;
	}
}

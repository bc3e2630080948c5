/*
 * Carries a token's user name, expiry time and refresh interval in seconds; each instance gets a
 * new random GUID at construction, and every property stays publicly settable.
 */
using System;

namespace PRIVEVEX.Noah.CommonUtil
{
	public class JWTokenPayload
	{
		#region properties

		public string UserName { get; set; }
		public Guid GUID { get; set; }
		public DateTime ExpireryDate { get; set; }
		public int RefreshTimeSecs { get; set; }
		#endregion properties

		#region constructors
		public JWTokenPayload(string userName, DateTime expireryDate, int refreshTimeSecs)
		{
			UserName = userName;
			GUID = Guid.NewGuid();
			ExpireryDate = expireryDate;
			RefreshTimeSecs = refreshTimeSecs;
		}
		#endregion constructors
	}
}

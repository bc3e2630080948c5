/*
 * Holds three string values as a serializable record; each property reads and writes its private
 * field directly, with no checks or defaults beyond null.
 */
using System;
using System.Management;
using System.Runtime.Serialization.Formatters.Binary;

namespace CommonUtil
{
	[Serializable]
	public class Payload
	{
		private string _guid;
		private string _noahVersion;
		private string _serverName;

		public string Guid
		{
			get { return _guid; }
			set { _guid = value; }
		}

		public string NoahVersion
		{
			get { return _noahVersion; }
			set { _noahVersion = value; }
		}

		public string ServerName
		{
			get { return _serverName; }
			set { _serverName = value; }
		}
	}
}

/*
 * Holds a public list of byte arrays; Dispose only empties that list when set, leaving the list
 * object usable.
 */
using System;
using System.Collections.Generic;

namespace CommonUtil
{
	public class SmartFileSplitter : IDisposable
	{
		public List<byte[]> _ListOfFileStreamObjects;
		private int _PackageSize;
		private string _Tempfilenames;

		public void Dispose()
		{
			if (_ListOfFileStreamObjects != null)
			{
				_ListOfFileStreamObjects.Clear();
			}
		}
	}
}

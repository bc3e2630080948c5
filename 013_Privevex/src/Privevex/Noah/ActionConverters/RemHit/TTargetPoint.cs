/*
 * Holds one target point as two shorts. It copies them to and from the blob in TargetFreq,
 * TargetGain order, and writes them to XML with the gain in tenths.
 */
using System.Xml;
using System.Collections.Generic;
using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.RemHit
{
	namespace RemHit200
	{
		public class TTargetPoint
		{
			private List<string> parseerrors;
			public short TargetFreq;
			public short TargetGain;

			internal void Decode(BlobReader br)
			{
				TargetFreq = br.ReadInt16();
				TargetGain = br.ReadInt16();
			}

			internal void Encode(BlobWriter bw)
			{
				bw.Write(TargetFreq);
				bw.Write(TargetGain);
			}

			internal bool Encode(NoahXmlWriter stream)
			{
				stream.Begin();
				stream.WriteElementString("TargetFreq", TargetFreq);
				// TargetFreq is always written, but TargetGain is omitted when it is -32767.
				// Otherwise 125 is written as 12.5, and Decode reads it back with scale 10.
				if (TargetGain != -32767)
					stream.WriteElementString("TargetGain", TargetGain / 10.0, 1);
				foreach (string parseerror in parseerrors)
				{
					stream.WriteComment(parseerror);
				}
				return stream.EndBegin(true);
			}

			internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
			{
				if (n == null)
					return;
				TargetFreq = NoahXmlReader.getShortElement(n, "TargetFreq", nsmgr, -32767, 1);
				TargetGain = NoahXmlReader.getShortElement(n, "TargetGain", nsmgr, -32767, 10);
			}

			public TTargetPoint()
			{
				TargetFreq = -32767;
				TargetGain = -32767;
				parseerrors = new List<string>();
			}
		}
	}
}

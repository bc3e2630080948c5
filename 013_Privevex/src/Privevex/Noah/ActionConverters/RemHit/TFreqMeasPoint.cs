/*
 * Holds one curve point as three shorts. It copies them to and from the blob in Freq, Input,
 * Output order, and writes them to XML with Input and Output in tenths.
 */
using System.Xml;
using System.Collections.Generic;
using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.RemHit
{
	namespace RemHit200
	{
		public class TFreqMeasPoint
		{
			private List<string> parseerrors;
			public short Freq;
			public short Input;
			public short Output;

			internal void Decode(BlobReader br)
			{
				Freq = br.ReadInt16();
				Input = br.ReadInt16();
				Output = br.ReadInt16();
			}

			internal void Encode(BlobWriter bw)
			{
				bw.Write(Freq);
				bw.Write(Input);
				bw.Write(Output);
			}

			internal bool Encode(NoahXmlWriter stream)
			{
				stream.Begin();
				stream.WriteElementString("Freq", Freq);
				// Input and Output are stored in tenths, so 653 is written as 65.3. The -32767
				// value is written unscaled with no decimals.
				if (Input != -32767)
					stream.WriteElementString("Input", Input / 10.0, 1);
				else
					stream.WriteElementString("Input", Input, 0);
				if (Output != -32767)
					stream.WriteElementString("Output", Output / 10.0, 1);
				else
					stream.WriteElementString("Output", Output, 0);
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
				Freq = NoahXmlReader.getShortElement(n, "Freq", nsmgr, -32767, 1);
				// The raw text is compared with "-32767" first, so the value Encode wrote unscaled
				// is restored directly instead of going through the scale-10 conversion.
				Input = NoahXmlReader.getElementData(n, "Input", nsmgr).Trim() == "-32767" ? (short)-32767 : NoahXmlReader.getShortElement(n, "Input", nsmgr, -32767, 10);
				Output = NoahXmlReader.getElementData(n, "Output", nsmgr).Trim() == "-32767" ? (short)-32767 : NoahXmlReader.getShortElement(n, "Output", nsmgr, -32767, 10);
			}

			public TFreqMeasPoint()
			{
				Freq = -32767;
				Input = -32767;
				Output = -32767;
				parseerrors = new List<string>();
			}
		}
	}
}

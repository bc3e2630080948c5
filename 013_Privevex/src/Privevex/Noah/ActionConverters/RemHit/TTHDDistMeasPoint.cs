/*
 * Holds one distortion measurement point as six shorts. The shorts are copied positionally to and
 * from the blob and written to XML with each set value rescaled.
 */
using System.Xml;
using System.Collections.Generic;
using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.RemHit
{
	namespace RemHit200
	{
		public class TTHDDistMeasPoint
		{
			private List<string> parseerrors;
			public short Freq;
			public short Input;
			public short Output1Harm;
			public short Output2Harm;
			public short Output3Harm;
			public short THDPct;

			internal void Decode(BlobReader br)
			{
				Freq = br.ReadInt16();
				Input = br.ReadInt16();
				Output1Harm = br.ReadInt16();
				Output2Harm = br.ReadInt16();
				Output3Harm = br.ReadInt16();
				THDPct = br.ReadInt16();
			}

			internal void Encode(BlobWriter bw)
			{
				bw.Write(Freq);
				bw.Write(Input);
				bw.Write(Output1Harm);
				bw.Write(Output2Harm);
				bw.Write(Output3Harm);
				bw.Write(THDPct);
			}

			internal bool Encode(NoahXmlWriter stream)
			{
				stream.Begin();
				stream.WriteElementString("Freq", Freq);
				// Freq is always written, but each other field is omitted from XML when it equals
				// -32767, the value the constructor assigns. Input and the three harmonic outputs
				// are in tenths, so 425 becomes 42.5.
				if (Input != -32767)
					stream.WriteElementString("Input", Input / 10.0, 1);
				if (Output1Harm != -32767)
					stream.WriteElementString("Output1Har", Output1Harm / 10.0, 1);
				if (Output2Harm != -32767)
					stream.WriteElementString("Output2Harm", Output2Harm / 10.0, 1);
				if (Output3Harm != -32767)
					stream.WriteElementString("Output3Harm", Output3Harm / 10.0, 1);
				// THDPct uses hundredths, so 1234 is written as 12.34 with two decimals.
				if (THDPct != -32767)
					stream.WriteElementString("THDPct", THDPct / 100.0, 2);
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
				// The element names and scale factors here must stay in step with Encode,
				// including "Output1Har". Each lookup passes -32767, the value for which Encode
				// omits the element.
				Freq = NoahXmlReader.getShortElement(n, "Freq", nsmgr, -32767, 1);
				Input = NoahXmlReader.getShortElement(n, "Input", nsmgr, -32767, 10);
				Output1Harm = NoahXmlReader.getShortElement(n, "Output1Har", nsmgr, -32767, 10);
				Output2Harm = NoahXmlReader.getShortElement(n, "Output2Harm", nsmgr, -32767, 10);
				Output3Harm = NoahXmlReader.getShortElement(n, "Output3Harm", nsmgr, -32767, 10);
				THDPct = NoahXmlReader.getShortElement(n, "THDPct", nsmgr, -32767, 100);
			}

			public TTHDDistMeasPoint()
			{
				Freq = -32767;
				Input = -32767;
				Output1Harm = -32767;
				Output2Harm = -32767;
				Output3Harm = -32767;
				THDPct = -32767;
				parseerrors = new List<string>();
			}
		}
	}
}

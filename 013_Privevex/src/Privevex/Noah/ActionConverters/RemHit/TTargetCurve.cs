/*
 * Holds a target curve: device and fitting settings, up to 24 TTargetPoint entries and a rule
 * name, converted between a fixed-layout blob and XML. The blob methods handle every field and all
 * 24 points in a set order, storing enums as shorts. The XML methods omit unset values and stop
 * the point list at the first TargetFreq of -32767. They also emit any collected parse errors as
 * comments.
 */
using System.Xml;
using System.Collections.Generic;
using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.RemHit
{
	namespace RemHit200
	{
		public class TTargetCurve
		{
			private List<string> parseerrors;
			public short ManufCode;
			public short DevTypeCode;
			public TFittingRule FittingRule;
			public THIType HIType;
			public short VentDiam;
			public short VentLen;
			public short ResGain;
			public TCouplerType CouplerType;
			public short SignalLevel;
			public TTargetPoint[] Target;
			public string RuleName;

			public TTargetCurve()
			{
				ManufCode = -32767;
				DevTypeCode = -32767;
				FittingRule = TFittingRule.Undefined;
				HIType = THIType.Undefined;
				VentDiam = -32767;
				VentLen = -32767;
				ResGain = -32767;
				CouplerType = TCouplerType.Undefined;
				SignalLevel = -32767;
				// All 24 points are created up front so Decode can fill them in place and Encode
				// can read any slot.
				Target = new TTargetPoint[24];
				parseerrors = new List<string>();
				for (int i = 0; i < Target.Length; i++)
					Target[i] = new TTargetPoint();
			}

			internal void Decode(BlobReader br)
			{
				ManufCode = br.ReadInt16();
				DevTypeCode = br.ReadInt16();
				// The raw short becomes an enum, with Undefined as the fallback. Any messages
				// added to parseerrors through the ref argument are written as comments by XML
				// Encode.
				FittingRule = Utils.TryParseEnumWithDefault<TFittingRule>(br.ReadInt16(), TFittingRule.Undefined, ref parseerrors);
				HIType = Utils.TryParseEnumWithDefault<THIType>(br.ReadInt16(), THIType.Undefined, ref parseerrors);
				VentDiam = br.ReadInt16();
				VentLen = br.ReadInt16();
				ResGain = br.ReadInt16();
				CouplerType = Utils.TryParseEnumWithDefault<TCouplerType>(br.ReadInt16(), TCouplerType.Undefined, ref parseerrors);
				SignalLevel = br.ReadInt16();
				for (int i = 0; i < Target.Length; i++)
					Target[i].Decode(br);
				// RuleName is read with a fixed length of 51, the same length Encode passes to
				// WriteStringBytes, and it is the last field in the layout.
				RuleName = br.ReadStringBytes(51);
			}

			internal void Encode(BlobWriter bw)
			{
				bw.Write(ManufCode);
				bw.Write(DevTypeCode);
				// Enums are cast back to their underlying short, which reverses the conversion
				// done in Decode.
				bw.Write((short)FittingRule);
				bw.Write((short)HIType);
				bw.Write(VentDiam);
				bw.Write(VentLen);
				bw.Write(ResGain);
				bw.Write((short)CouplerType);
				bw.Write(SignalLevel);
				for (int i = 0; i < Target.Length; i++)
					Target[i].Encode(bw);
				bw.WriteStringBytes(RuleName, 51);
			}

			internal bool Encode(NoahXmlWriter stream)
			{
				bool result = false;
				stream.Begin();
				stream.WriteElementString("ManufCode", ManufCode);
				stream.WriteElementString("DevTypeCode", DevTypeCode);
				// FittingRule and CouplerType are always written, Undefined included, whereas
				// HIType is skipped when Undefined.
				stream.WriteElementString("FittingRule", FittingRule.ToString());
				if (HIType != THIType.Undefined)
					stream.WriteElementString("HIType", HIType.ToString());
				if (VentDiam != -32767)
					stream.WriteElementString("VentDiam", VentDiam / 10.0, 1);
				if (VentLen != -32767)
					stream.WriteElementString("VentLen", VentLen / 10.0, 1);
				if (ResGain != -32767)
					stream.WriteElementString("ResGain", ResGain / 10.0, 1);
				stream.WriteElementString("CouplerType", CouplerType.ToString());
				if (SignalLevel != -32767)
					stream.WriteElementString("SignalLevel", SignalLevel / 10.0, 1);
				// Only points before the first TargetFreq of -32767 are written; result reports
				// whether any of them returned true.
				for (int i = 0; i < Target.Length; i++)
				{
					if (Target[i].TargetFreq == -32767)
						break;
					stream.WriteStartElement("Target");
					if (Target[i].Encode(stream))
						result = true;
					stream.WriteEndElement();
				}
				stream.WriteElementString("RuleName", RuleName);
				foreach (string parseerror in parseerrors)
				{
					stream.WriteComment(parseerror);
				}
				return stream.EndBegin(result);
			}

			internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
			{
				if (n == null)
					return;
				ManufCode = NoahXmlReader.getShortElement(n, "ManufCode", nsmgr, -32767, 1);
				DevTypeCode = NoahXmlReader.getShortElement(n, "DevTypeCode", nsmgr, -32767, 1);
				// Each enum is handed its current value together with the element text, and the
				// parsed result comes back through out.
				Utils.Try2Parse(FittingRule, NoahXmlReader.getElementData(n, "FittingRule", nsmgr), out FittingRule);
				Utils.Try2Parse(HIType, NoahXmlReader.getElementData(n, "HIType", nsmgr), out HIType);
				VentDiam = NoahXmlReader.getShortElement(n, "VentDiam", nsmgr, -32767, 10);
				VentLen = NoahXmlReader.getShortElement(n, "VentLen", nsmgr, -32767, 10);
				ResGain = NoahXmlReader.getShortElement(n, "ResGain", nsmgr, -32767, 10);
				Utils.Try2Parse(CouplerType, NoahXmlReader.getElementData(n, "CouplerType", nsmgr), out CouplerType);
				SignalLevel = NoahXmlReader.getShortElement(n, "SignalLevel", nsmgr, -32767, 10);
				XmlNodeList nodes = n.SelectNodes("Target", nsmgr);
				if (nodes != null)
				{
					int i = 0;
					foreach (XmlNode node in nodes)
					{
						if (i >= Target.Length)
							break;
						Target[i++].Decode(node, nsmgr);
					}
					// Marks the slot after the last decoded Target so XML Encode stops there. With
					// 24 or more nodes, no marker is set and any extra nodes are dropped.
					if (i < Target.Length)
						Target[i].TargetFreq = -32767;
				}
				RuleName = NoahXmlReader.getElementData(n, "RuleName", nsmgr);
			}
		}
	}
}

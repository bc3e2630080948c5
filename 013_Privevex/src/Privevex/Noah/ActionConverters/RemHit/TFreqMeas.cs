/*
 * Three measurement records are converted between a binary blob and XML. Each record is a
 * TRHMeasCond followed by one or two fixed 169-slot arrays of TFreqMeasPoint. The binary methods
 * read or write the condition and then every slot in order, so the blob layout never depends on
 * content. The XML methods treat a point whose Freq is -32767 as the end of a curve: Encode stops
 * at that point, and Decode places that value just after the last point it read. Each XML Encode
 * opens with stream.Begin and closes with EndBegin, passing whether any point reported content.
 */
using System.Xml;
using System.Collections.Generic;
using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.RemHit
{
	namespace RemHit200
	{
		public class TFreqMeas
		{
			private List<string> parseerrors;
			public TRHMeasCond MeasCond;
			public TFreqMeasPoint[] FreqCrv;

			public TFreqMeas()
			{
				MeasCond = new TRHMeasCond();
				// All 169 slots are allocated and filled here so Decode and Encode can index any
				// slot without null checks. A new point starts with Freq -32767, so a fresh curve
				// encodes to XML with no FreqCrv elements.
				FreqCrv = new TFreqMeasPoint[169];
				parseerrors = new List<string>();
				for (int i = 0; i < FreqCrv.Length; i++)
					FreqCrv[i] = new TFreqMeasPoint();
			}

			/// <summary>
			/// Reads the condition first and then all 169 points, positionally, so the order must
			/// match Encode(BlobWriter) exactly.
			/// </summary>
			internal void Decode(BlobReader br)
			{
				MeasCond.Decode(br);
				for (int i = 0; i < FreqCrv.Length; i++)
					FreqCrv[i].Decode(br);
			}

			internal void Encode(BlobWriter bw)
			{
				MeasCond.Encode(bw);
				for (int i = 0; i < FreqCrv.Length; i++)
					FreqCrv[i].Encode(bw);
			}

			internal bool Encode(NoahXmlWriter stream)
			{
				bool result = false;
				stream.Begin();
				stream.WriteStartElement("MeasCond");
				MeasCond.Encode(stream);
				stream.WriteEndElement();
				for (int i = 0; i < FreqCrv.Length; i++)
				{
					// A point with Freq -32767 ends the curve, and later slots are not written
					// even if they hold data. For example, a curve decoded from 5 XML points
					// writes 5 FreqCrv elements.
					if (FreqCrv[i].Freq == -32767)
						break;
					stream.WriteStartElement("FreqCrv");
					if (FreqCrv[i].Encode(stream))
						result = true;
					stream.WriteEndElement();
				}
				foreach (string parseerror in parseerrors)
				{
					stream.WriteComment(parseerror);
				}
				// result is true when at least one point's Encode returned true; the MeasCond
				// element alone does not set it.
				return stream.EndBegin(result);
			}

			internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
			{
				if (n == null)
					return;
				MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);
				XmlNodeList nodes = n.SelectNodes("FreqCrv", nsmgr);
				if (nodes != null)
				{
					int i = 0;
					foreach (XmlNode node in nodes)
					{
						// FreqCrv nodes beyond the 169th are ignored.
						if (i >= FreqCrv.Length)
							break;
						FreqCrv[i++].Decode(node, nsmgr);
					}
					// Marks the slot after the last decoded point so XML Encode stops there. With
					// zero nodes, slot 0 is marked; with exactly 169 nodes, no marker is set.
					// Slots past the marker keep their previous values.
					if (i < FreqCrv.Length)
						FreqCrv[i].Freq = -32767;
				}
			}
		}

		public class TOcclMeas
		{
			private List<string> parseerrors;
			public TRHMeasCond MeasCond;
			public TFreqMeasPoint[] OpenEarCrv;
			public TFreqMeasPoint[] OcclEarCrv;

			public TOcclMeas()
			{
				MeasCond = new TRHMeasCond();
				OpenEarCrv = new TFreqMeasPoint[169];
				OcclEarCrv = new TFreqMeasPoint[169];
				parseerrors = new List<string>();
				for (int i = 0; i < OpenEarCrv.Length; i++)
					OpenEarCrv[i] = new TFreqMeasPoint();
				for (int i = 0; i < OcclEarCrv.Length; i++)
					OcclEarCrv[i] = new TFreqMeasPoint();
			}

			internal void Decode(BlobReader br)
			{
				MeasCond.Decode(br);
				for (int i = 0; i < OpenEarCrv.Length; i++)
					OpenEarCrv[i].Decode(br);
				for (int i = 0; i < OcclEarCrv.Length; i++)
					OcclEarCrv[i].Decode(br);
			}

			internal void Encode(BlobWriter bw)
			{
				MeasCond.Encode(bw);
				for (int i = 0; i < OpenEarCrv.Length; i++)
					OpenEarCrv[i].Encode(bw);
				for (int i = 0; i < OcclEarCrv.Length; i++)
					OcclEarCrv[i].Encode(bw);
			}

			internal bool Encode(NoahXmlWriter stream)
			{
				bool hasvalues = false;
				bool hasinnervalues = false;
				stream.Begin();
				stream.WriteStartElement("MeasCond");
				MeasCond.Encode(stream);
				stream.WriteEndElement();
				for (int i = 0; i < OpenEarCrv.Length; i++)
				{
					if (OpenEarCrv[i].Freq == -32767)
						break;
					stream.WriteStartElement("OpenEarCrv");
					if (OpenEarCrv[i].Encode(stream))
					{
						hasvalues = true;
						hasinnervalues = true;
					}
					stream.WriteEndElement();
				}
				// If no open-ear point reported content, slot 0 is written anyway so at least one
				// OpenEarCrv element appears. This includes the case where slot 0 already carries
				// the end marker.
				if (!hasinnervalues)
				{
					stream.WriteStartElement("OpenEarCrv");
					OpenEarCrv[0].Encode(stream);
					stream.WriteEndElement();
				}
				// hasinnervalues tracks one curve at a time, so it is cleared before the
				// occluded-ear curve. hasvalues keeps the combined result for the caller.
				hasinnervalues = false;
				for (int i = 0; i < OcclEarCrv.Length; i++)
				{
					if (OcclEarCrv[i].Freq == -32767)
						break;
					stream.WriteStartElement("OcclEarCrv");
					if (OcclEarCrv[i].Encode(stream))
					{
						hasvalues = true;
						hasinnervalues = true;
					}
					stream.WriteEndElement();
				}
				if (!hasinnervalues)
				{
					stream.WriteStartElement("OcclEarCrv");
					OcclEarCrv[0].Encode(stream);
					stream.WriteEndElement();
				}
				foreach (string parseerror in parseerrors)
				{
					stream.WriteComment(parseerror);
				}
				return stream.EndBegin(hasvalues);
			}

			/// <summary>
			/// The open-ear and occluded-ear curves are decoded independently, and each gets its
			/// own end marker.
			/// </summary>
			internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
			{
				if (n == null)
					return;
				MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);
				XmlNodeList nodes = n.SelectNodes("OpenEarCrv", nsmgr);
				if (nodes != null)
				{
					int i = 0;
					foreach (XmlNode node in nodes)
					{
						if (i >= OpenEarCrv.Length)
							break;
						OpenEarCrv[i++].Decode(node, nsmgr);
					}
					if (i < OpenEarCrv.Length)
						OpenEarCrv[i].Freq = -32767;
				}
				nodes = n.SelectNodes("OcclEarCrv", nsmgr);
				if (nodes != null)
				{
					int i = 0;
					foreach (XmlNode node in nodes)
					{
						if (i >= OcclEarCrv.Length)
							break;
						OcclEarCrv[i++].Decode(node, nsmgr);
					}
					if (i < OcclEarCrv.Length)
						OcclEarCrv[i].Freq = -32767;
				}
			}
		}

		public class TRECMeas
		{
			private List<string> parseerrors;
			public TRHMeasCond MeasCond;
			public TFreqMeasPoint[] RECDCrv;

			public TRECMeas()
			{
				MeasCond = new TRHMeasCond();
				RECDCrv = new TFreqMeasPoint[169];
				parseerrors = new List<string>();
				for (int i = 0; i < RECDCrv.Length; i++)
					RECDCrv[i] = new TFreqMeasPoint();
			}

			internal void Decode(BlobReader br)
			{
				MeasCond.Decode(br);
				for (int i = 0; i < RECDCrv.Length; i++)
					RECDCrv[i].Decode(br);
			}

			internal void Encode(BlobWriter bw)
			{
				MeasCond.Encode(bw);
				for (int i = 0; i < RECDCrv.Length; i++)
					RECDCrv[i].Encode(bw);
			}

			internal bool Encode(NoahXmlWriter stream)
			{
				bool hasvalues = false;
				stream.Begin();
				stream.WriteStartElement("MeasCond");
				MeasCond.Encode(stream);
				stream.WriteEndElement();
				for (int i = 0; i < RECDCrv.Length; i++)
				{
					if (RECDCrv[i].Freq == -32767)
						break;
					stream.WriteStartElement("RECDCrv");
					if (RECDCrv[i].Encode(stream))
						hasvalues = true;
					stream.WriteEndElement();
				}
				foreach (string parseerror in parseerrors)
				{
					stream.WriteComment(parseerror);
				}
				// Unlike TFreqMeas, this returns hasvalues itself rather than the value EndBegin
				// returns.
				bool result = hasvalues;
				stream.EndBegin(hasvalues);
				return result;
			}

			internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
			{
				if (n == null)
					return;
				MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);
				XmlNodeList nodes = n.SelectNodes("RECDCrv", nsmgr);
				if (nodes != null)
				{
					int i = 0;
					foreach (XmlNode node in nodes)
					{
						if (i >= RECDCrv.Length)
							break;
						RECDCrv[i++].Decode(node, nsmgr);
					}
					// With zero RECDCrv nodes, slot 0 is marked, so Encode writes no points.
					if (i < RECDCrv.Length)
						RECDCrv[i].Freq = -32767;
				}
			}
		}
	}
}

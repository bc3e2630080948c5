/*
 * Reads and writes one block of measurement data in two forms: a fixed-layout binary blob and XML.
 * RemData200 is the root. Its Decode and Encode visit the targets, frequency measurements,
 * input/output curves, distortion curves, occlusion and coupler data in one fixed order, and each
 * child class does the same for its own fields. The binary form always covers every array slot.
 * XML writing stops each curve at the first point whose key field holds ~Int16.MaxValue (-32768),
 * and XML reading places that marker after the last point it reads. Bytes left over after the
 * known binary layout are kept as extension data and written back, and ParseRemData200 converts
 * between byte arrays and RemData200.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Privevex.Noah.ActionConverters.Utility;
using log4net;

namespace Privevex.Noah.ActionConverters.RemHit.RemHit200
{
	/// <summary>
	/// One measurement condition plus a 161-point curve. In XML, the curve ends at the first point
	/// whose Freq is ~Int16.MaxValue, which is -32768.
	/// </summary>
	public class TTHDDistMeas
	{
		#region ''{member}''
		public TRHMeasCond MeasCond;
		public TTHDDistMeasPoint[] DistCrv;
		#endregion

		/// <summary>
		/// Any strings in this list are written as XML comments by Encode(NoahXmlWriter). The other
		/// classes below use their lists the same way.
		/// </summary>
		private List<String> parseerrors = null;

		#region ''{constructor}''
		public TTHDDistMeas() // ''{constructor}''
		{
			MeasCond = new TRHMeasCond();
			// The binary form always holds exactly 161 points, so this length sets how many are
			// read and written. Every slot is filled here so that Decode never meets a null entry.
			DistCrv = new TTHDDistMeasPoint[161];
			parseerrors = new List<string>();
			for (int i = 0 ; i < DistCrv.Length ; i++)
				DistCrv[i] = new TTHDDistMeasPoint();
		}
		#endregion

		#region ''{methods}''
		//---------------------------------------------------------------
		internal void Decode(BlobReader br)
		{
			// Reads the condition first, then the points in index order. This must match
			// Encode(BlobWriter) field for field, or every later value shifts.
			MeasCond.Decode(br);
			for (int i = 0 ; i < DistCrv.Length ; i++)
				DistCrv[i].Decode(br);
		}
		//---------------------------------------------------------------
		internal void Encode(BlobWriter bw)
		{
			MeasCond.Encode(bw);
			for (int i = 0 ; i < DistCrv.Length ; i++)
				DistCrv[i].Encode(bw);
		}
		//---------------------------------------------------------------
		internal bool Encode(NoahXmlWriter stream)
		{
			// Becomes true only if at least one point reports data. The MeasCond encode does not
			// affect it.
			bool result = false;

			stream.Begin();
			stream.WriteStartElement("MeasCond");
			MeasCond.Encode(stream);
			stream.WriteEndElement();
			for (int i = 0 ; i < DistCrv.Length ; i++)
			{
				// Stops at the first sentinel Freq, so the slots after it are never written.
				// Example: if points 0 to 2 are set and point 3 is marked, exactly three Point
				// elements are written.
				if (DistCrv[i].Freq == ~Int16.MaxValue) break;
				stream.WriteStartElement("Point");
				if (DistCrv[i].Encode(stream))
					result = true;
				stream.WriteEndElement();
			}

			// Comment out errors
			foreach (String e in parseerrors)
				stream.WriteComment(e);

			// Hands EndBegin the flag saying whether any point had data, and returns EndBegin's
			// answer to the caller.
			return stream.EndBegin(result);
		}
		//---------------------------------------------------------------
		internal  void Decode(XmlNode n, XmlNamespaceManager nsmgr)
		{
			if (n == null) return;

			// SelectSingleNode returns null when there is no MeasCond child, and that null is
			// passed on as it is.
			MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);

			XmlNodeList subnodelist = n.SelectNodes("Point", nsmgr);
			if (subnodelist != null)
			{
				int i = 0;
				foreach (XmlNode subnode in subnodelist)
				{
					// Point nodes fill the slots in document order, starting at index 0.
					DistCrv[i++].Decode(subnode, nsmgr);
				}
				// Marks the slot after the last decoded point so that the XML Encode stops there.
				// Later slots keep their earlier values but are never reached. With 161 points
				// there is no free slot, and the Encode loop ends at the end of the array instead.
				if (i < DistCrv.Length)
					DistCrv[i].Freq = ~Int16.MaxValue;
			}
		}
		//---------------------------------------------------------------
		#endregion
	}

	/// <summary>
	/// One point of a curve keyed by two frequencies. Every field is an Int16 and starts as the
	/// sentinel -32768, meaning no value.
	/// </summary>
	public class TTIMDistMeasPoint
	{
		#region ''{member}''
		public short Freq1;
		public short Freq2;
		public short Input1;
		public short Input2;
		public short Output1;
		public short Output2;
		public short OutputDif1;
		public short OutputDif2;
		public short TIMPct;
		#endregion

		private List<String> parseerrors = null;

		//---------------------------------------------------------------
		internal void Decode(BlobReader br)
		{
			// Reads nine Int16 values in this exact field order. Encode(BlobWriter) writes them in
			// the same order.
			Freq1 = br.ReadInt16();
			Freq2 = br.ReadInt16();
			Input1 = br.ReadInt16();
			Input2 = br.ReadInt16();
			Output1 = br.ReadInt16();
			Output2 = br.ReadInt16();
			OutputDif1 = br.ReadInt16();
			OutputDif2 = br.ReadInt16();
			TIMPct = br.ReadInt16();
		}
		//---------------------------------------------------------------
		internal void Encode(BlobWriter bw)
		{
			bw.Write(Freq1);
			bw.Write(Freq2);
			bw.Write(Input1);
			bw.Write(Input2);
			bw.Write(Output1);
			bw.Write(Output2);
			bw.Write(OutputDif1);
			bw.Write(OutputDif2);
			bw.Write(TIMPct);
		}
		//---------------------------------------------------------------
		internal bool Encode(NoahXmlWriter stream)
		{
			stream.Begin();

			// Both frequencies are always written as plain integers, even when they still hold the
			// sentinel.
			stream.WriteElementString("Freq1", (int)Freq1, true);
			stream.WriteElementString("Freq2", (int)Freq2, true);
			// Level fields are stored in tenths, so a stored 655 is written as 65.5 with one
			// decimal. Fields still holding the sentinel are left out.
			if (Input1 != ~Int16.MaxValue) stream.WriteElementString("Input1", Input1 / 10d, 1);
			if (Input2 != ~Int16.MaxValue) stream.WriteElementString("Input2", Input2 / 10d, 1);
			if (Output1 != ~Int16.MaxValue) stream.WriteElementString("Output1", Output1 / 10d, 1);
			if (Output2 != ~Int16.MaxValue) stream.WriteElementString("Output2", Output2 / 10d, 1);
			if (OutputDif1 != ~Int16.MaxValue) stream.WriteElementString("OutputDif1", OutputDif1 / 10d, 1);
			if (OutputDif2 != ~Int16.MaxValue) stream.WriteElementString("OutputDif2", OutputDif2 / 10d, 1);
			// TIMPct is stored in hundredths, so a stored 1234 is written as 12.34 with two
			// decimals.
			if (TIMPct != ~Int16.MaxValue) stream.WriteElementString("TIMPct", TIMPct / 100d, 2);

			// Comment out errors
			foreach (String e in parseerrors)
				stream.WriteComment(e);

			// Always reports data, so every point the parent loop reaches makes the parent's
			// result true.
			return stream.EndBegin(true);
		}
		//---------------------------------------------------------------
		internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
		{
			if (n == null) return;

			// A missing element falls back to the sentinel. The factors 1, 10 and 100 passed here
			// match the divisors used when writing, so a value written as 65.5 is read back with
			// factor 10.
			Freq1 = NoahXmlReader.getShortElement(n, "Freq1", nsmgr, ~Int16.MaxValue, 1);
			Freq2 = NoahXmlReader.getShortElement(n, "Freq2", nsmgr, ~Int16.MaxValue, 1);
			Input1 = NoahXmlReader.getShortElement(n, "Input1", nsmgr, ~Int16.MaxValue, 10);
			Input2 = NoahXmlReader.getShortElement(n, "Input2", nsmgr, ~Int16.MaxValue, 10);
			Output1 = NoahXmlReader.getShortElement(n, "Output1", nsmgr, ~Int16.MaxValue, 10);
			Output2 = NoahXmlReader.getShortElement(n, "Output2", nsmgr, ~Int16.MaxValue, 10);
			OutputDif1 = NoahXmlReader.getShortElement(n, "OutputDif1", nsmgr, ~Int16.MaxValue, 10);
			OutputDif2 = NoahXmlReader.getShortElement(n, "OutputDif2", nsmgr, ~Int16.MaxValue, 10);
			TIMPct = NoahXmlReader.getShortElement(n, "TIMPct", nsmgr, ~Int16.MaxValue, 100);
		}
		#region ''{constructor}''
		public TTIMDistMeasPoint() // ''{constructor}''
		{
			// Every field starts unset. The parent's XML loop finds the end of the curve by
			// checking Freq1 for this sentinel.
			Freq1 = ~Int16.MaxValue;
			Freq2 = ~Int16.MaxValue;
			Input1 = ~Int16.MaxValue;
			Input2 = ~Int16.MaxValue;
			Output1 = ~Int16.MaxValue;
			Output2 = ~Int16.MaxValue;
			OutputDif1 = ~Int16.MaxValue;
			OutputDif2 = ~Int16.MaxValue;
			TIMPct = ~Int16.MaxValue;
			parseerrors = new List<string>();
		}

		//---------------------------------------------------------------
		#endregion
	}

	/// <summary>
	/// Same layout and rules as TTHDDistMeas, except that its points carry two frequencies and the
	/// end of the XML curve is found through Freq1.
	/// </summary>
	public class TTIMDistMeas
	{
		#region ''{member}''
		public TRHMeasCond MeasCond;
		public TTIMDistMeasPoint[] DistCrv;
		#endregion

		private List<String> parseerrors = null;

		#region ''{constructor}''
		public TTIMDistMeas() // ''{constructor}''
		{
			MeasCond = new TRHMeasCond();
			// A fixed 161 slots, matching the binary layout read and written below.
			DistCrv = new TTIMDistMeasPoint[161];
			parseerrors = new List<string>();
			for (int i = 0 ; i < DistCrv.Length ; i++)
				DistCrv[i] = new TTIMDistMeasPoint();
		}
		#endregion

		#region ''{methods}''
		//---------------------------------------------------------------
		internal void Decode(BlobReader br)
		{
			MeasCond.Decode(br);
			for (int i = 0 ; i < DistCrv.Length ; i++)
				DistCrv[i].Decode(br);
		}
		//---------------------------------------------------------------
		internal void Encode(BlobWriter bw)
		{
			MeasCond.Encode(bw);
			for (int i = 0 ; i < DistCrv.Length ; i++)
				DistCrv[i].Encode(bw);
		}
		//---------------------------------------------------------------
		internal bool Encode(NoahXmlWriter stream)
		{
			bool result = false;

			stream.Begin();
			stream.WriteStartElement("MeasCond");
			MeasCond.Encode(stream);
			stream.WriteEndElement();
			for (int i = 0 ; i < DistCrv.Length ; i++)
			{
				// Only Freq1 is tested, so a point with Freq1 set and Freq2 unset is still
				// written.
				if (DistCrv[i].Freq1 == ~Int16.MaxValue) break;
				stream.WriteStartElement("Point");
				if (DistCrv[i].Encode(stream))
					result = true;
				stream.WriteEndElement();
			}

			// Comment out errors
			foreach (String e in parseerrors)
				stream.WriteComment(e);

			return stream.EndBegin(result);
		}
		//---------------------------------------------------------------
		internal  void Decode(XmlNode n, XmlNamespaceManager nsmgr)
		{
			if (n == null) return;

			MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);

			XmlNodeList subnodelist = n.SelectNodes("Point", nsmgr);
			if (subnodelist != null)
			{
				int i = 0;
				foreach (XmlNode subnode in subnodelist)
				{
					DistCrv[i++].Decode(subnode, nsmgr);
				}
				// Only Freq1 is reset, since it is the one field the XML Encode checks.
				if (i < DistCrv.Length)
					DistCrv[i].Freq1 = ~Int16.MaxValue;
			}
		}
		//---------------------------------------------------------------
		#endregion
	}

	/// <summary>
	/// One input/output pair, both stored in tenths and both starting as the sentinel.
	/// </summary>
	public class TIOMeasPoint
	{
		#region ''{member}''
		public short Input;
		public short Output;
		#endregion

		private List<String> parseerrors = null;

		//---------------------------------------------------------------
		internal void Decode(BlobReader br)
		{
			Input = br.ReadInt16();
			Output = br.ReadInt16();
		}
		//---------------------------------------------------------------
		internal void Encode(BlobWriter bw)
		{
			bw.Write(Input);
			bw.Write(Output);
		}
		//---------------------------------------------------------------
		internal bool Encode(NoahXmlWriter stream)
		{
			stream.Begin();

			// Example: Input 600 and Output 955 are written as 60.0 and 95.5. A field still
			// holding the sentinel is omitted.
			if (Input != ~Int16.MaxValue) stream.WriteElementString("Input", Input / 10d, 1);
			if (Output != ~Int16.MaxValue) stream.WriteElementString("Output", Output / 10d, 1);

			// Comment out errors
			foreach (String e in parseerrors)
				stream.WriteComment(e);

			return stream.EndBegin(true);
		}
		//---------------------------------------------------------------
		internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
		{
			if (n == null) return;

			// Factor 10 matches the division by 10 in Encode, and a missing element leaves the
			// sentinel.
			Input = NoahXmlReader.getShortElement(n, "Input", nsmgr, ~Int16.MaxValue, 10);
			Output = NoahXmlReader.getShortElement(n, "Output", nsmgr, ~Int16.MaxValue, 10);
		}
		#region ''{constructor}''
		public TIOMeasPoint() // ''{constructor}''
		{
			Input = ~Int16.MaxValue;
			Output = ~Int16.MaxValue;
			parseerrors = new List<string>();
		}

		//---------------------------------------------------------------
		#endregion
	}

	/// <summary>
	/// A condition plus a 61-point input/output curve, handled like TTHDDistMeas. Here the XML
	/// curve ends at the first point whose Input is the sentinel.
	/// </summary>
	public class TIOMeas
	{
		#region ''{member}''
		public TRHMeasCond MeasCond;
		public TIOMeasPoint[] IOCrv;
		#endregion

		private List<String> parseerrors = null;

		#region ''{constructor}''
		public TIOMeas() // ''{constructor}''
		{
			MeasCond = new TRHMeasCond();
			// The binary layout always carries 61 points.
			IOCrv = new TIOMeasPoint[61];
			parseerrors = new List<string>();
			for (int i = 0 ; i < IOCrv.Length ; i++)
				IOCrv[i] = new TIOMeasPoint();
		}
		#endregion

		#region ''{methods}''
		//---------------------------------------------------------------
		internal void Decode(BlobReader br)
		{
			MeasCond.Decode(br);
			for (int i = 0 ; i < IOCrv.Length ; i++)
				IOCrv[i].Decode(br);
		}
		//---------------------------------------------------------------
		internal void Encode(BlobWriter bw)
		{
			MeasCond.Encode(bw);
			for (int i = 0 ; i < IOCrv.Length ; i++)
				IOCrv[i].Encode(bw);
		}
		//---------------------------------------------------------------
		internal bool Encode(NoahXmlWriter stream)
		{
			bool result = false;

			stream.Begin();
			stream.WriteStartElement("MeasCond");
			MeasCond.Encode(stream);
			stream.WriteEndElement();
			for (int i = 0 ; i < IOCrv.Length ; i++)
			{
				// A point whose Input is unset ends the curve, even if its Output is set.
				if (IOCrv[i].Input == ~Int16.MaxValue) break;
				stream.WriteStartElement("Point");
				if (IOCrv[i].Encode(stream))
					result = true;
				stream.WriteEndElement();
			}

			// Comment out errors
			foreach (String e in parseerrors)
				stream.WriteComment(e);

			return stream.EndBegin(result);
		}
		//---------------------------------------------------------------
		internal  void Decode(XmlNode n, XmlNamespaceManager nsmgr)
		{
			if (n == null) return;

			MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);

			XmlNodeList subnodelist = n.SelectNodes("Point", nsmgr);
			if (subnodelist != null)
			{
				int i = 0;
				foreach (XmlNode subnode in subnodelist)
				{
					IOCrv[i++].Decode(subnode, nsmgr);
				}
				if (i < IOCrv.Length)
					IOCrv[i].Input = ~Int16.MaxValue;
			}
		}
		//---------------------------------------------------------------
		#endregion
	}

	/// <summary>
	/// Root record holding fixed-size arrays of each measurement kind, plus any bytes found after
	/// the known layout.
	/// </summary>
	public class RemData200
	{
		#region ''{member}''
		public TTargetCurve[] Target;
		public TFreqMeas REUR;
		public TFreqMeas REOR;
		public TFreqMeas[] REIR;
		public TFreqMeas[] REAR;
		public TIOMeas[] IOMeas;
		public TTHDDistMeas[] HrmDistortion;
		public TOcclMeas[] Occlusion;
		public TRECMeas RECoupler;
		public byte[] extensiondata;
		#endregion
		private List<String> parseerrors = null;

		#region ''{constructor}''
		public RemData200() // ''{constructor}''
		{
			// These sizes (3 targets, 5 REIR, 5 REAR, 5 IOMeas, 3 HrmDistortion, 3 Occlusion) fix
			// the binary layout. Changing any of them shifts every field read after it.
			Target = new TTargetCurve[3];
			REUR = new TFreqMeas();
			REOR = new TFreqMeas();
			REIR = new TFreqMeas[5];
			REAR = new TFreqMeas[5];
			IOMeas = new TIOMeas[5];
			HrmDistortion = new TTHDDistMeas[3];
			Occlusion = new TOcclMeas[3];
			RECoupler = new TRECMeas();
			parseerrors = new List<string>();
			for (int i = 0 ; i < Target.Length ; i++)
				Target[i] = new TTargetCurve();
			for (int i = 0 ; i < REIR.Length ; i++)
				REIR[i] = new TFreqMeas();
			for (int i = 0 ; i < REAR.Length ; i++)
				REAR[i] = new TFreqMeas();
			for (int i = 0 ; i < IOMeas.Length ; i++)
				IOMeas[i] = new TIOMeas();
			for (int i = 0 ; i < HrmDistortion.Length ; i++)
				HrmDistortion[i] = new TTHDDistMeas();
			for (int i = 0 ; i < Occlusion.Length ; i++)
				Occlusion[i] = new TOcclMeas();
		}
		#endregion

		#region ''{methods}''
		//---------------------------------------------------------------
		internal void Decode(BlobReader br)
		{
			// This read order is the binary layout and must match Encode(BlobWriter) exactly.
			for (int i = 0 ; i < Target.Length ; i++)
				Target[i].Decode(br);
			REUR.Decode(br);
			REOR.Decode(br);
			for (int i = 0 ; i < REIR.Length ; i++)
				REIR[i].Decode(br);
			for (int i = 0 ; i < REAR.Length ; i++)
				REAR[i].Decode(br);
			for (int i = 0 ; i < IOMeas.Length ; i++)
				IOMeas[i].Decode(br);
			for (int i = 0 ; i < HrmDistortion.Length ; i++)
				HrmDistortion[i].Decode(br);
			for (int i = 0 ; i < Occlusion.Length ; i++)
				Occlusion[i].Decode(br);
			RECoupler.Decode(br);

			// Whatever follows RECoupler is kept unparsed. Example: a 100-byte tail after the
			// known fields gives a 100-byte extensiondata, while a blob of exactly the known size
			// gives null.
			long exsize = br.BaseStream.Length - br.BaseStream.Position;
			if (exsize > 0)
				extensiondata = br.ReadBytes((int)exsize);
			else
				extensiondata = null;
		}
		//---------------------------------------------------------------
		internal void Encode(BlobWriter bw)
		{
			for (int i = 0 ; i < Target.Length ; i++)
				Target[i].Encode(bw);
			REUR.Encode(bw);
			REOR.Encode(bw);
			for (int i = 0 ; i < REIR.Length ; i++)
				REIR[i].Encode(bw);
			for (int i = 0 ; i < REAR.Length ; i++)
				REAR[i].Encode(bw);
			for (int i = 0 ; i < IOMeas.Length ; i++)
				IOMeas[i].Encode(bw);
			for (int i = 0 ; i < HrmDistortion.Length ; i++)
				HrmDistortion[i].Encode(bw);
			for (int i = 0 ; i < Occlusion.Length ; i++)
				Occlusion[i].Encode(bw);
			RECoupler.Encode(bw);
			// Writing the kept tail last puts the unknown bytes back where Decode found them.
			if (extensiondata != null)
				bw.Write(extensiondata);
		}
		//---------------------------------------------------------------
		internal bool Encode(NoahXmlWriter stream)
		{
			// Everything except the extension and the comments goes inside one Measurement
			// element.
			stream.WriteStartElement("Measurement");

			// element blocks are grouping officially if one at least have some data.
			bool groupresult = false;

			// Target
			stream.Begin();
			for (int i = 0 ; i < Target.Length ; i++)
			{
				bool curveresult = false;

				stream.Begin();
				stream.WriteStartElement("Target");
				if (Target[i].Encode(stream))
				{
					curveresult = true;
					groupresult = true;
				}
				stream.WriteEndElement();
				stream.EndBegin(curveresult);
			}
			stream.EndBegin(groupresult);

			// REUR
			stream.Begin();
			stream.WriteStartElement("REUR");
			// groupresult is overwritten here, so the Target outcome does not carry into this
			// block.
			groupresult = REUR.Encode(stream);
			stream.WriteEndElement();
			stream.EndBegin(groupresult);

			// REOR
			stream.Begin();
			stream.WriteStartElement("REOR");
			groupresult = REOR.Encode(stream);
			stream.WriteEndElement();
			stream.EndBegin(groupresult);

			// REIR
			groupresult = false;
			stream.Begin();
			for (int i = 0 ; i < REIR.Length ; i++)
			{
				bool curveresult = false;

				stream.Begin();
				stream.WriteStartElement("REIR");
				if (REIR[i].Encode(stream))
				{
					curveresult = true;
					groupresult = true;
				}
				stream.WriteEndElement();
				stream.EndBegin(curveresult);
			}
			stream.EndBegin(groupresult);

			// REAR
			groupresult = false;
			stream.Begin();
			for (int i = 0 ; i < REAR.Length ; i++)
			{
				bool curveresult = false;

				stream.Begin();
				stream.WriteStartElement("REAR");
				if (REAR[i].Encode(stream))
				{
					curveresult = true;
					groupresult = true;
				}
				stream.WriteEndElement();
				stream.EndBegin(curveresult);
			}
			stream.EndBegin(groupresult);

			// I/O
			groupresult = false;
			stream.Begin();
			for (int i = 0 ; i < IOMeas.Length ; i++)
			{
				bool curveresult = false;

				stream.Begin();
				// IOMeas entries are written as Limiting elements, the same name Decode looks for.
				stream.WriteStartElement("Limiting");
				if (IOMeas[i].Encode(stream))
				{
					curveresult = true;
					groupresult = true;
				}
				stream.WriteEndElement();
				stream.EndBegin(curveresult);
			}
			stream.EndBegin(groupresult);

			// Harmonic Distortion
			groupresult = false;
			stream.Begin();
			for (int i = 0 ; i < HrmDistortion.Length ; i++)
			{
				bool curveresult = false;

				stream.Begin();
				// Each TTHDDistMeas is written as a HarmonicDistortion element, the name Decode
				// reads back.
				stream.WriteStartElement("HarmonicDistortion");
				if (HrmDistortion[i].Encode(stream))
				{
					curveresult = true;
					groupresult = true;
				}
				stream.WriteEndElement();
				stream.EndBegin(curveresult);
			}
			stream.EndBegin(groupresult);

			// Occlusion
			groupresult = false;
			stream.Begin();
			for (int i = 0 ; i < Occlusion.Length ; i++)
			{
				bool curveresult = false;

				stream.Begin();
				stream.WriteStartElement("Occlusion");
				if (Occlusion[i].Encode(stream))
				{
					curveresult = true;
					groupresult = true;
				}
				stream.WriteEndElement();
				stream.EndBegin(curveresult);
			}
			stream.EndBegin(groupresult);

			// RECoupler
			groupresult = false;
			stream.Begin();
			stream.WriteStartElement("RECoupler");
			groupresult = RECoupler.Encode(stream);
			stream.WriteEndElement();
			stream.EndBegin(groupresult);

			// opaque section
			stream.WriteEndElement();

			// Null or empty extension data writes nothing; otherwise the bytes are written as
			// base64.
			if (extensiondata != null && extensiondata.Length > 0)
				stream.WriteBase64Element("extension", extensiondata);

			foreach (String e in parseerrors)
				stream.WriteComment(e);

			// Always returns true, unlike the child encoders, whatever the groups contained.
			return true;
		}
		//---------------------------------------------------------------
		internal void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
		{
			if (srcnode == null) return;

			XmlNodeList subnodelist;

			// Without a Measurement child, all fields keep their current values and only the
			// extension is looked for.
			XmlNode nodeMeasurement = srcnode.SelectSingleNode("Measurement", nsmgr);
			if(nodeMeasurement!=null)
			{
				subnodelist = nodeMeasurement.SelectNodes("Target", nsmgr);
				if(subnodelist != null)
				{
					int i=0;
					foreach (XmlNode subnode in subnodelist)
					{
						// Target nodes fill slots in document order. Unlike the curve classes, no
						// end marker is set, so slots with no matching node keep their prior
						// content.
						Target[i++].Decode(subnode, nsmgr);
					}
				}
				REUR.Decode(nodeMeasurement.SelectSingleNode("REUR", nsmgr), nsmgr);
				REOR.Decode(nodeMeasurement.SelectSingleNode("REOR", nsmgr), nsmgr);
				subnodelist = nodeMeasurement.SelectNodes("REIR", nsmgr);
				if(subnodelist != null)
				{
					int i=0;
					foreach (XmlNode subnode in subnodelist)
					{
						REIR[i++].Decode(subnode, nsmgr);
					}
				}
				subnodelist = nodeMeasurement.SelectNodes("REAR", nsmgr);
				if(subnodelist != null)
				{
					int i=0;
					foreach (XmlNode subnode in subnodelist)
					{
						REAR[i++].Decode(subnode, nsmgr);
					}
				}
				subnodelist = nodeMeasurement.SelectNodes("Limiting", nsmgr);
				if(subnodelist != null)
				{
					int i=0;
					foreach (XmlNode subnode in subnodelist)
					{
						// Limiting nodes are read into IOMeas, mirroring the element name Encode
						// uses.
						IOMeas[i++].Decode(subnode, nsmgr);
					}
				}
				subnodelist = nodeMeasurement.SelectNodes("HarmonicDistortion", nsmgr);
				if(subnodelist != null)
				{
					int i=0;
					foreach (XmlNode subnode in subnodelist)
					{
						HrmDistortion[i++].Decode(subnode, nsmgr);
					}
				}
				subnodelist = nodeMeasurement.SelectNodes("Occlusion", nsmgr);
				if(subnodelist != null)
				{
					int i=0;
					foreach (XmlNode subnode in subnodelist)
					{
						Occlusion[i++].Decode(subnode, nsmgr);
					}
				}
				RECoupler.Decode(nodeMeasurement.SelectSingleNode("RECoupler", nsmgr), nsmgr);
			}

			// Searched on srcnode itself, where Encode writes it after closing Measurement.
			XmlNode nodeDataStructure = srcnode.SelectSingleNode("extension", nsmgr);
			if(nodeDataStructure != null)
			{
				String strDataStructure = nodeDataStructure.InnerText;
				// Blank text leaves extensiondata unchanged. Otherwise the text is decoded as
				// base64, and Convert.FromBase64String throws FormatException on malformed input.
				if(!string.IsNullOrWhiteSpace(strDataStructure))
				    extensiondata = Convert.FromBase64String(strDataStructure);
			}
		}
		//---------------------------------------------------------------
		#endregion
	}

	/// <summary>
	/// Static entry points that convert between a raw byte array and a RemData200 through the
	/// binary layout.
	/// </summary>
	public class ParseRemData200
	{
		#region ''{methods}''
		//---------------------------------------------------------------
		public static RemData200 ParseData(byte[] _data)
		{
			// Any exception from reading is logged together with the exception, then rethrown with
			// throw; so the caller keeps the original stack trace.
			try
			{
				using (MemoryStream ms = new MemoryStream(_data))
					using (BlobReader br = new BlobReader(ms))
					{
						// Starts from constructor defaults and lets Decode overwrite every slot in
						// layout order.
						RemData200 result = new RemData200();
						result.Decode(br);
						return result;
					}
			}
			catch (Exception e)
			{
				ActionConverter.log.ErrorFormat("NoahI/O::RemData200::Failed to parse bolb data. {0}", e);
				throw;
			}
		}
		//---------------------------------------------------------------
		public static byte[] Encode(RemData200 _data)
		{
			try
			{
				using (MemoryStream ms = new MemoryStream())
				{
					using (BlobWriter bw = new BlobWriter(ms))
					{
						_data.Encode(bw);
					}
					// Called after the writer is disposed. MemoryStream.ToArray still returns the
					// contents once the stream is closed.
					return ms.ToArray();
				}
			}
			catch (Exception e)
			{
				// Logs the failure and rethrows it unchanged, so the caller still has to handle
				// it.
				ActionConverter.log.ErrorFormat("NoahI/O::RemData200::Failed to encode bolb data. {0}", e);
				throw;
			}
		}
		//---------------------------------------------------------------
		#endregion
	}
}

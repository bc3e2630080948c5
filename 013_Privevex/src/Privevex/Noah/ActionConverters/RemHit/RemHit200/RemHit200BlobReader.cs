/*
 * Binary and XML conversion for a Freq/Current point curve (TBatMeas) and for an attack/release
 * measurement (TARMeas) made of two TARCurve instances. Each type reads and writes its fields in a
 * fixed order with BlobReader and BlobWriter, and uses -32767 to mark an absent value or the end
 * of a curve. In XML, each Encode wraps its output in Begin and EndBegin and passes whether any
 * nested point produced data. Decode reads the elements back with the ns1 prefix, using a factor
 * of 10 where Encode divided by 10.
 */
namespace Privevex.Noah.ActionConverters.RemHit.RemHit200
{
	using System.Xml;

	using Privevex.Noah.ActionConverters.Utility;


	/// <summary>
	/// One point with Freq and Current, each -32767 when absent. The binary form is two 16-bit
	/// values, Freq first.
	/// </summary>
	public class TBatMeasPoint {
		public short Freq;
		public short Current;
		
		internal void Decode (BlobReader br) {
			Freq = br.ReadInt16();
			Current = br.ReadInt16();
		}
		
		internal void Encode (BlobWriter bw) {
			bw.Write(Freq);
			bw.Write(Current);
		}
		
		/// <summary>
		/// A point with no Freq writes nothing and reports no data, even if Current is set; Current
		/// is written as "level" only when it is present.
		/// </summary>
		internal bool Encode (NoahXmlWriter stream) {
			bool dataExists = false;
			stream.Begin();

			if (Freq != -32767) {
				dataExists = true;
				stream.WriteElementString ("frequency", Freq, false);
				// Current is written as a double with two decimal places, unscaled, matching the
				// factor 1 used by Decode.
				if (Current != -32767)
					stream.WriteElementString ("level", (double)Current, 2);
			}
			return stream.EndBegin(dataExists);
		}
		
		internal void Decode (XmlNode n, XmlNamespaceManager nsmgr) {
			if (null == n)
				return;
			
			// The -32767 argument matches the absence marker that Encode checks.
			Freq = Utility.NoahXmlReader.getShortElement (n, "ns1:frequency", nsmgr, -32767, 1);
			Current = Utility.NoahXmlReader.getShortElement (n, "ns1:level", nsmgr, -32767, 1);
		}

		public TBatMeasPoint() {
			Freq = -32767;
			Current = -32767;
		}
	}
	
	
	// *************************************************************************
	public class TBatMeas {
		public TRHMeasCond MeasCond;
		public TBatMeasPoint [] BatCrv;
		
		/// <summary>
		/// All 169 points are read and written in binary, so the count is part of the layout.
		/// </summary>
		public TBatMeas() {
			MeasCond = new TRHMeasCond();
			BatCrv = new TBatMeasPoint[169];
			
			for (int i = 0; i < BatCrv.Length; i++)
				BatCrv[i] = new TBatMeasPoint();
		}
		
		internal void Decode(BlobReader br) {
			MeasCond.Decode(br);
			for (int i = 0; i < BatCrv.Length; i++)
				BatCrv[i].Decode(br);
		}
		
		internal void Encode(BlobWriter bw) {
			MeasCond.Encode(bw);
			for (int i = 0; i < BatCrv.Length; i++)
				BatCrv[i].Encode(bw);
		}
		
		/// <summary>
		/// The conditions go inside "remhitbatt", then the points up to the first absent Freq. When
		/// Utility.Definitions.bDontStripUnusedData is set, every written point counts as data even
		/// if its own Encode reported none.
		/// </summary>
		internal bool Encode(NoahXmlWriter stream) {
			bool dataExists = false;
			stream.Begin();
			stream.WriteStartElement("remhitbatt");

			MeasCond.Encode(stream);

			stream.WriteEndElement();	// remhitbatt


			for (int i = 0; i < BatCrv.Length; i++) {
				// Abbrechen wenn aktueller Messpunkt nicht existiert
				if (BatCrv[i].Freq == -32767)
					break;
				
				stream.WriteStartElement("point");

				if (BatCrv[i].Encode (stream) || Utility.Definitions.bDontStripUnusedData)
					dataExists = true;

				stream.WriteEndElement();	// point
			}
			
			return stream.EndBegin(dataExists);
		}
		
		
		internal void Decode(XmlNode n, XmlNamespaceManager nsmgr) {
			if (n == null)
				return;
			MeasCond.Decode (n.SelectSingleNode ("ns1:remhitbatt", nsmgr), nsmgr);
			XmlNodeList nl = n.SelectNodes ("ns1:point", nsmgr);
			if (nl != null) {
				// Example: two point nodes fill slots 0 and 1 and set slot 2's Freq to -32767, so
				// a later XML encode writes two points.
				int i = 0;
				foreach(XmlNode nTmp in nl) {
					if (i >= BatCrv.Length)
						break;
					BatCrv[i++].Decode (nTmp, nsmgr);
				}

				// Außerhalb des gültigen Bereiches mit FAIL markieren
				if (i < BatCrv.Length)
					BatCrv[i].Freq = -32767;
			}
		}
	}



	// *************************************************************************
	public class TARMeasPoint {
		/// <summary>
		/// Stored in tenths; -32767 means absent and ends the curve in XML.
		/// </summary>
		public short Output;
		
		internal void Decode(BlobReader br) {
			Output = br.ReadInt16();
		}
		
		internal void Encode(BlobWriter bw) {
			bw.Write(Output);
		}

		internal bool Encode(NoahXmlWriter stream) {
			bool dataExists = false;
			stream.Begin();

			if (Output != -32767) {
				dataExists = true;

				// Example: an Output of 123 becomes 12.3, written with one decimal place.
				double tmp = Output / 10.0;
				stream.WriteElementString ("output", tmp, 1);
			}
						
			return stream.EndBegin(dataExists);
		}

		internal void Decode(XmlNode n, XmlNamespaceManager nsmgr) {
			if (n == null)
				return;
			
			// The factor 10 pairs with the division in Encode, so that "12.3" maps back to 123.
			Output = Utility.NoahXmlReader.getShortElement (n, "ns1:output", nsmgr, -32767, 10);
		}

		public TARMeasPoint() {
			Output = -32767;
		}
	}


	// *************************************************************************
	public class TARCurve {
		/// <summary>
		/// 256 output points followed by Result, Resolution and Predelay, in that order in the
		/// binary form.
		/// </summary>
		public TARMeasPoint [] Curve;
		public short Result;
		public short Resolution;
		public short Predelay;
		
		public TARCurve() {
			Curve = new TARMeasPoint[256];
			Result = -32767;
			Resolution = -32767;
			Predelay = -32767;

			for (int i = 0; i < Curve.Length; i++)
				Curve[i] = new TARMeasPoint(); 
			
		}
		
		internal void Decode(BlobReader br) {
			for (int i = 0; i < Curve.Length; i++)
				Curve[i].Decode (br);
			
			Result = br.ReadInt16();
			Resolution = br.ReadInt16();
			Predelay = br.ReadInt16();
		}
		
		internal void Encode(BlobWriter bw) {
			for (int i = 0; i < Curve.Length; i++)
				Curve[i].Encode (bw);
			
			bw.Write(Result);
			bw.Write(Resolution);
			bw.Write(Predelay);
		}
		
		/// <summary>
		/// Points are written until the first absent Output. Result, Resolution and Predelay are
		/// always written after them, but only the points decide the returned flag.
		/// </summary>
		internal bool Encode(NoahXmlWriter stream) {
			bool dataExists = false;
			stream.Begin();

			for (int i = 0; i < Curve.Length; i++)
			{
				// Abbrechen wenn aktueller Messpunkt nicht existiert
				if (Curve[i].Output == -32767)
					break;

				// One attack_release element for each point, as Decode reads them.
				stream.WriteStartElement ("attack_release");
				if (Curve[i].Encode (stream))
					dataExists = true;
				stream.WriteEndElement();	// attack_release
			}

			stream.WriteElementString ("result", Result, true);
			stream.WriteElementString ("resolution", Resolution, true);
			stream.WriteElementString ("predelay", Predelay, true);
						
			return stream.EndBegin(dataExists);
		}
		
		internal void Decode(XmlNode n, XmlNamespaceManager nsmgr) {
			if (n == null)
				return;
			
			// Example: 40 attack_release nodes fill slots 0 to 39 and mark slot 40 absent; with
			// more than 256 nodes, only the first 256 are read.
			XmlNodeList nl = n.SelectNodes ("ns1:attack_release", nsmgr);
			if (nl != null)
			{
				int i = 0;
				foreach(XmlNode nTmp in nl) {
					if (i >= Curve.Length)
						break;
					Curve[i++].Decode (nTmp, nsmgr);
				}

				// Außerhalb des gültigen Bereiches mit FAIL markieren
				if (i < Curve.Length)
					Curve[i].Output = -32767;
			}
			Result = Utility.NoahXmlReader.getShortElement (n, "ns1:result", nsmgr, -32767, 1);
			Resolution = Utility.NoahXmlReader.getShortElement (n, "ns1:resolution", nsmgr, -32767, 1);
			Predelay = Utility.NoahXmlReader.getShortElement (n, "ns1:predelay", nsmgr, -32767, 1);
		}
	}

	// *************************************************************************
	public class TARMeas {
		/// <summary>
		/// Conditions, a LevelStep in tenths, then the attack curve and the release curve, in
		/// exactly this order in binary.
		/// </summary>
		public TRHMeasCond MeasCond;
		public short LevelStep;
		public TARCurve AttackCrv;
		public TARCurve ReleaseCrv;
		
		internal void Decode(BlobReader br) {
			MeasCond.Decode(br);

			LevelStep = br.ReadInt16();

			AttackCrv.Decode (br);
			ReleaseCrv.Decode (br);
		}
		
		internal void Encode(BlobWriter bw) {
			MeasCond.Encode(bw);

			bw.Write (LevelStep);

			AttackCrv.Encode (bw);
			ReleaseCrv.Encode (bw);
		}
		
		/// <summary>
		/// LevelStep is written only when present, divided by 10. The conditions and LevelStep do
		/// not affect the returned flag, which is true only if either curve reported data.
		/// </summary>
		internal bool Encode(NoahXmlWriter stream) {
			bool dataExists = false;
			stream.Begin();

			stream.WriteStartElement("data");
			MeasCond.Encode(stream);
			stream.WriteEndElement();	// data

			if (LevelStep != -32767)
			{
				double tmp = LevelStep / 10.0;
				stream.WriteElementString ("level_step", tmp, 1);
			}
			
			stream.WriteStartElement("attack");
			if (AttackCrv.Encode (stream))
				dataExists = true;
			stream.WriteEndElement();	// attack

			stream.WriteStartElement("release");
			if (ReleaseCrv.Encode (stream))
				dataExists = true;
			stream.WriteEndElement();	// release
			
			return stream.EndBegin(dataExists);
		}
		
		internal void Decode(XmlNode n, XmlNamespaceManager nsmgr) {
			if (n == null)
				return;

			MeasCond.Decode (n.SelectSingleNode ("ns1:data", nsmgr), nsmgr);
			LevelStep = Utility.NoahXmlReader.getShortElement (n, "ns1:level_step",  nsmgr, -32767, 10);
			AttackCrv.Decode (n.SelectSingleNode ("ns1:attack", nsmgr), nsmgr);
			ReleaseCrv.Decode (n.SelectSingleNode ("ns1:release", nsmgr), nsmgr);
		}
		
		/// <summary>
		/// All parts are created here because both Decode methods call into them without null
		/// checks.
		/// </summary>
		public TARMeas() {
			MeasCond = new TRHMeasCond();
			LevelStep = -32767;
			AttackCrv = new TARCurve();
			ReleaseCrv = new TARCurve();
		}
	}
}

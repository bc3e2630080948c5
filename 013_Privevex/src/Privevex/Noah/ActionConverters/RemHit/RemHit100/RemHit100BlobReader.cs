/*
 * Converts a measurement record between a fixed-layout binary blob and an XML tree.
 * ParseRemData100.ParseData wraps the bytes in a BlobReader and has RemData100 decode every
 * section in a fixed order. ParseRemData100.Encode writes the same sections back in that same
 * order. RemData100 and TIOMeas also write XML through NoahXmlWriter and read it back from
 * XmlNode, where curve points marked with -32767 end the list of points written. Bytes left after
 * the last known section are kept as extensiondata and written back in both forms.
 */
namespace Privevex.Noah.ActionConverters.RemHit.RemHit100
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	using System.Xml;

	using Privevex.Noah.ActionConverters.Utility;


	#region IO-Messung
	/// <summary>
	/// One input/output measurement: its conditions followed by a fixed array of 61 curve points.
	/// The binary form holds all 61 points, while the XML form holds only the points before the
	/// first one whose Input is -32767.
	/// </summary>
	public class TIOMeas {
		public TRHMeasCond MeasCond;
		public TIOMeasPoint [] IOCrv;
		
		/// <summary>
		/// Only read by the XML encoder, which writes each entry as an XML comment.
		/// </summary>
		private List<string> parseerrors;
		
		public TIOMeas() {
			MeasCond = new TRHMeasCond();
			// The length 61 sets how many points Decode(BlobReader) reads and Encode(BlobWriter)
			// writes, so it is part of the binary layout.
			IOCrv = new TIOMeasPoint[61];
			parseerrors = new List<string>();
			
			// Every slot gets an object so the decode and encode loops can call into each point
			// without null checks.
			for (int i = 0; i < IOCrv.Length; i++)
				IOCrv[i] = new TIOMeasPoint();
		}

		
		/// <summary>
		/// Reads the conditions first, then the 61 points; this order must mirror
		/// Encode(BlobWriter) or the fields shift.
		/// </summary>
		internal void Decode(BlobReader br) {
			MeasCond.Decode(br);
			for (int i = 0; i < IOCrv.Length; i++)
				IOCrv[i].Decode(br);
		}
		
		internal void Encode(BlobWriter bw) {
			MeasCond.Encode(bw);
			for (int i = 0; i < IOCrv.Length; i++)
				IOCrv[i].Encode(bw);
		}


		/// <summary>
		/// Writes a "data" element with the conditions, then one "point" element per used point,
		/// and passes to EndBegin whether any point reported data; the conditions alone do not set
		/// that flag.
		/// </summary>
		internal bool Encode(NoahXmlWriter stream) {
			bool dataExists = false;
			stream.Begin();
			
			stream.WriteStartElement("data");

			MeasCond.Encode(stream);

			stream.WriteEndElement();	// data


			for (int i = 0; i < IOCrv.Length; i++) {
				// Abbrechen wenn aktueller Messpunkt nicht existiert
				if (IOCrv[i].Input == -32767)
					break;
				
				stream.WriteStartElement("point");

				// Example: with points 0 and 1 set and point 2 holding Input -32767, two point
				// elements are written and the loop stops, even if later slots hold values.
				if (IOCrv[i].Encode(stream))
					dataExists = true;

				stream.WriteEndElement();	// point
			}
			
			foreach(string err in parseerrors)
				stream.WriteComment(err);
			
			return stream.EndBegin(dataExists);
		}
		
		
		/// <summary>
		/// A null node leaves the object unchanged. Points are filled in document order up to 61,
		/// and any further point nodes are ignored.
		/// </summary>
		internal void Decode(XmlNode n, XmlNamespaceManager nsmgr) {
			if (n == null)
				return;

			MeasCond.Decode(n.SelectSingleNode ("ns1:data", nsmgr), nsmgr);
			XmlNodeList nl = n.SelectNodes ("point", nsmgr);
			if (nl != null) {
				// Example: three point nodes fill slots 0 to 2 and slot 3 gets Input -32767, so a
				// later XML encode stops after three points; slots after 3 keep their earlier
				// values.
				int i = 0;
				foreach(XmlNode nTmp in nl) {
					if (i >= IOCrv.Length)
						break;
					IOCrv[i++].Decode(nTmp, nsmgr);
				}

				// Außerhalb des gültigen Bereiches mit FAIL markieren
				if (i < IOCrv.Length)
					IOCrv[i].Input = -32767;
			}
		}
	}
	#endregion IO-Messung
	
	
	#region RemHit-Data
	/// <summary>
	/// The whole record: Target curves, REUR, REOR, the REIR and REAR arrays, IOMeas,
	/// HrmDistortion, Occlusion and RECoupler, plus any trailing bytes. The array lengths set in
	/// the constructor are part of the binary layout.
	/// </summary>
	public class RemData100 { 
		public TTargetCurve [] Target;
		public TFreqMeas REUR;
		public TFreqMeas REOR;
		public TFreqMeas [] REIR;
		public TFreqMeas [] REAR;
		public TIOMeas [] IOMeas;
		public TTHDDistMeas [] HrmDistortion;
		public TOcclMeas [] Occlusion;
		public TRECMeas RECoupler;

		/// <summary>
		/// Raw bytes found after RECoupler in the blob, or null when there were none. They are
		/// carried through the binary form and the XML form (as base64), so a round trip keeps
		/// them.
		/// </summary>
		public byte[] extensiondata;
		
		
		private List<string> parseerrors;
		
		public RemData100() {
			// Sizes: 3 targets, 5 each of REIR, REAR and IOMeas, 3 HrmDistortion and 3 Occlusion
			// entries. Changing any of them moves every later field in the blob.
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
			
			for (int i = 0; i < Target.Length; i++)
				Target[i] = new TTargetCurve();
			
			for (int i = 0; i < REIR.Length; i++)
				REIR[i] = new TFreqMeas();
			
			for (int i = 0; i < REAR.Length; i++)
				REAR[i] = new TFreqMeas();
			
			for (int i = 0; i < IOMeas.Length; i++)
				IOMeas[i] = new TIOMeas();			
			
			for (int i = 0; i < HrmDistortion.Length; i++)
				HrmDistortion[i] = new TTHDDistMeas();			
			
			for (int i = 0; i < Occlusion.Length; i++)
				Occlusion[i] = new TOcclMeas();			
		}
		
		/// <summary>
		/// Reads the sections in field order; Encode(BlobWriter) must use exactly the same order
		/// and counts or the bytes will not line up.
		/// </summary>
		internal void Decode(BlobReader br) {
			for (int i = 0; i < Target.Length; i++)
				Target[i].Decode(br);

			REUR.Decode(br);
			REOR.Decode(br);
			
			for (int i = 0; i < REIR.Length; i++)
				REIR[i].Decode(br);

			for (int i = 0; i < REAR.Length; i++)
				REAR[i].Decode(br);

			for (int i = 0; i < IOMeas.Length; i++)
				IOMeas[i].Decode(br);

			for (int i = 0; i < HrmDistortion.Length; i++)
				HrmDistortion[i].Decode(br);

			for (int i = 0; i < Occlusion.Length; i++)
				Occlusion[i].Decode(br);
			
			RECoupler.Decode(br);

			// Whatever remains after the last known section is read as extension data. Example: if
			// a 10,000-byte blob ends its sections at position 9,990, the last 10 bytes go into
			// extensiondata; if the sections end exactly at the end, it is set to null.
			long leftOverBytes = br.BaseStream.Length - br.BaseStream.Position;
			if (leftOverBytes > 0)
				extensiondata = br.ReadBytes ((int)leftOverBytes);
			else
				extensiondata = null;
		}

		
		internal void Encode(BlobWriter bw)
		{	
			for (int i = 0; i < Target.Length; i++)
				Target[i].Encode(bw);
			
			REUR.Encode(bw);
			REOR.Encode(bw);
			
			for (int i = 0; i < REIR.Length; i++)
				REIR[i].Encode(bw);

			for (int i = 0; i < REAR.Length; i++)
				REAR[i].Encode(bw);

			for (int i = 0; i < IOMeas.Length; i++)
				IOMeas[i].Encode(bw);

			for (int i = 0; i < HrmDistortion.Length; i++)
				HrmDistortion[i].Encode(bw);
			
			for (int i = 0; i < Occlusion.Length; i++)
				Occlusion[i].Encode(bw);
			
			RECoupler.Encode(bw);
			
			// The saved tail is appended last, which puts it back after RECoupler where it was
			// read.
			if (extensiondata != null)
				bw.Write (extensiondata);
		}

		
		/// <summary>
		/// Wraps all sections in a "remhit" element. Each array section is one Begin/EndBegin pair
		/// around a pair per entry; an entry's flag comes from its own Encode, and the section's
		/// flag is true if any entry reported data. The method returns true whatever the content.
		/// </summary>
		internal bool Encode(NoahXmlWriter stream)
		{
			stream.WriteStartElement("remhit");
			bool htModelExists = false;
			
			#region Target
			stream.Begin();

			for (int i = 0; i < Target.Length; i++)
			{
				bool curveExists = false;
				
				stream.Begin();
				
				stream.WriteStartElement("target");

				if (Target[i].Encode (stream)) {
					curveExists = true;
					htModelExists = true;
				}
				
				stream.WriteEndElement();

				stream.EndBegin(curveExists);
			}
			
			stream.EndBegin(htModelExists);
			#endregion
			
			#region REUR
			stream.Begin();
			stream.WriteStartElement("reur");
			// Single sections take their flag straight from their own Encode result.
			htModelExists = REUR.Encode(stream);
			stream.WriteEndElement();
			stream.EndBegin(htModelExists);
			#endregion

			#region REOR
			stream.Begin();
			stream.WriteStartElement("reor");
			htModelExists = REOR.Encode(stream);
			stream.WriteEndElement();
			stream.EndBegin(htModelExists);
			#endregion

			#region REIR
			// Reset because it still holds REOR's result, which would otherwise count for the REIR
			// section.
			htModelExists = false;
			stream.Begin();
			for (int i = 0; i < REIR.Length; i++)
			{
				bool curveExists = false;
				
				stream.Begin();
				
				stream.WriteStartElement("reir");

				if (REIR[i].Encode (stream)) {
					curveExists = true;
					htModelExists = true;
				}
				
				stream.WriteEndElement();

				stream.EndBegin(curveExists);
			}
			
			stream.EndBegin(htModelExists);
			#endregion
			
			#region REAR
			htModelExists = false;
			stream.Begin();
			for (int i = 0; i < REAR.Length; i++)
			{
				bool curveExists = false;
				
				stream.Begin();
				
				stream.WriteStartElement("rear");

				if (REAR[i].Encode (stream)) {
					curveExists = true;
					htModelExists = true;
				}
				
				stream.WriteEndElement();

				stream.EndBegin(curveExists);
			}
			
			stream.EndBegin(htModelExists);
			#endregion
			
			#region IO
			htModelExists = false;
			stream.Begin();
			for (int i = 0; i < IOMeas.Length; i++)
			{
				bool curveExists = false;
				
				stream.Begin();
				
				stream.WriteStartElement("io");

				if (IOMeas[i].Encode (stream)) {
					curveExists = true;
					htModelExists = true;
				}
				
				stream.WriteEndElement();

				stream.EndBegin(curveExists);
			}
			
			stream.EndBegin(htModelExists);
			#endregion
			
			#region HrmDist
			htModelExists = false;
			stream.Begin();
			for (int i = 0; i < HrmDistortion.Length; i++)
			{
				bool curveExists = false;
				
				stream.Begin();
				
				stream.WriteStartElement("thddist");

				if (HrmDistortion[i].Encode (stream)) {
					curveExists = true;
					htModelExists = true;
				}
				
				stream.WriteEndElement();

				stream.EndBegin(curveExists);
			}
			
			stream.EndBegin(htModelExists);
			#endregion
			
			#region Occlusion
			htModelExists = false;
			stream.Begin();
			for (int i = 0; i < Occlusion.Length; i++)
			{
				bool curveExists = false;
				
				stream.Begin();
				
				stream.WriteStartElement("occl");

				if (Occlusion[i].Encode (stream)) {
					curveExists = true;
					htModelExists = true;
				}
				
				stream.WriteEndElement();

				stream.EndBegin(curveExists);
			}
			
			stream.EndBegin(htModelExists);
			#endregion
			
			#region RECoupler
			stream.Begin();
			stream.WriteStartElement("rec");
			htModelExists = RECoupler.Encode(stream);
			stream.WriteEndElement();
			stream.EndBegin(htModelExists);
			#endregion
			
			stream.WriteEndElement();			// remhit


			// Written after "remhit" is closed, so it becomes a sibling of that element;
			// Decode(XmlNode) looks for it on the same parent node.
			if (extensiondata != null && extensiondata.Length > 0)
				stream.WriteBase64Element ("extensiondata", extensiondata);

			
			foreach(string err in parseerrors)
				stream.WriteComment(err);
			
			return true;
		}

		
		/// <summary>
		/// Looks for "remhit" below srcnode; if it is missing, only extensiondata is read. Array
		/// sections are filled in document order, nodes beyond the array length are ignored, and
		/// slots without a node keep their previous values.
		/// </summary>
		internal void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr) {
			if (srcnode == null)
				return;
			
			XmlNodeList nl;

			XmlNode nodeRemHitData = srcnode.SelectSingleNode ("ns1:remhit", nsmgr);
			if (nodeRemHitData != null) {				
				nl = nodeRemHitData.SelectNodes ("ns1:target", nsmgr);
				if (nl != null) {
					int i = 0;
					foreach (XmlNode n in nl) {
						if (i >= Target.Length)
							break;
						Target[i++].Decode (n, nsmgr);
					}
				}
				
				REUR.Decode (nodeRemHitData.SelectSingleNode ("ns1:reur", nsmgr), nsmgr);
				REOR.Decode (nodeRemHitData.SelectSingleNode ("ns1:reor", nsmgr), nsmgr);

				nl = nodeRemHitData.SelectNodes ("ns1:reir", nsmgr);
				if (nl != null) {
					int i = 0;
					foreach (XmlNode n in nl) {
						if (i >= REIR.Length)
							break;
						REIR[i++].Decode (n, nsmgr);
					}
				}
				
				nl = nodeRemHitData.SelectNodes ("ns1:rear", nsmgr);
				if (nl != null) {
					int i = 0;
					foreach (XmlNode n in nl) {
						if (i >= REAR.Length)
							break;
						REAR[i++].Decode (n, nsmgr);
					}
				}

				nl = nodeRemHitData.SelectNodes ("ns1:io", nsmgr);
				if (nl != null) {
					int i = 0;
					foreach (XmlNode n in nl)
					{
						if (i >= IOMeas.Length)
							break;
						IOMeas[i++].Decode (n, nsmgr);
					}
				}
				
				nl = nodeRemHitData.SelectNodes ("ns1:thddist", nsmgr);
				if (nl != null) {
					int i = 0;
					foreach (XmlNode n in nl) {
						if (i >= HrmDistortion.Length)
							break;
						HrmDistortion[i++].Decode (n, nsmgr);
					}
				}
				
				nl = nodeRemHitData.SelectNodes ("ns1:occl", nsmgr);
				if (nl != null) {
					int i = 0;
					foreach (XmlNode n in nl) {
						if (i >= Occlusion.Length)
							break;
						Occlusion[i++].Decode (n, nsmgr);
					}
				}
				
				RECoupler.Decode (nodeRemHitData.SelectSingleNode ("ns1:rec", nsmgr), nsmgr);
			}

			XmlNode extensiondatanode = srcnode.SelectSingleNode ("ns1:extensiondata", nsmgr);
			if (extensiondatanode != null) {
				string val = extensiondatanode.InnerText;
				// Empty or whitespace text leaves extensiondata as it was; other text must be
				// valid base64, or Convert.FromBase64String throws a FormatException.
				if (!string.IsNullOrWhiteSpace (val))
					extensiondata = System.Convert.FromBase64String (val);
			}
		}
	}
	#endregion RemHit-Data
	
	#region RemData-Blob
	/// <summary>
	/// Entry points that convert between a byte blob and RemData100; any exception is logged and
	/// then rethrown unchanged.
	/// </summary>
	public class ParseRemData100 {
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ParseRemData100));

		public static RemData100 ParseData(byte[] _data) {
			try {
				// A null _data makes the MemoryStream constructor throw ArgumentNullException,
				// which is logged and rethrown like any other error.
				using (MemoryStream tmpStream = new MemoryStream(_data)) {
					using (BlobReader br = new BlobReader(tmpStream)) {
						RemData100 tmp = new RemData100();
						tmp.Decode(br);
						return tmp;
					}
				}
			} catch (Exception ex) {
				log.ErrorFormat ("Fehler beim parsen des Akustik-Datenblob: {0}", ex);
				throw;
			}
		}
		
		/// <summary>
		/// Serialises the record in the same section order that Decode reads it.
		/// </summary>
		public static byte[] Encode(RemData100 _data) {
			try {
				using (MemoryStream tmpStream = new MemoryStream()) {
					using (BlobWriter bw = new BlobWriter(tmpStream)) {
						_data.Encode(bw);
					}
					// The array is taken after the writer's using block has ended;
					// MemoryStream.ToArray still returns the contents after the stream has been
					// closed.
					return tmpStream.ToArray();
				}
			} catch (Exception ex) {
				log.ErrorFormat ("Fehler beim encoden des Akustik-Datentbobls: {0}", ex);
				throw;
			}
		}
	}
	#endregion RemData-Blob

}

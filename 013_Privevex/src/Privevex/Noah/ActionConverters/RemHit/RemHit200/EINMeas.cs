/*
 * Holds one equivalent-input-noise measurement and converts it to and from a binary blob and XML.
 * It has a condition block, a fixed curve of 169 points and an RMS value in tenths. The binary
 * pair reads and writes every field in one fixed order. The XML pair uses -32767 as an unset
 * marker, both to end the curve early and to leave out the RMS.
 */
using Privevex.Noah.ActionConverters.Utility;
using System.Xml;

namespace Privevex.Noah.ActionConverters.RemHit.RemHit200
{
    /// <summary>
    /// Voor de FreqMeasRHears: murmel, tcmurmel en ambmurmel
    /// </summary>
    public class EINMeas
    {
        public TRHMeasCond MeasCond;            // Alle meetcondities voor een curve
        /// <summary>
        /// Always 169 slots. In XML form, the first point whose Freq is -32767 ends the curve.
        /// </summary>
        public TFreqMeasPoint[] EINCrv;                   // 169 meetpunten voor equivalent niveau
        public short EINRMS;                    // Rms waarde over de van 0.125 k-10 khz gemeten curve

        public EINMeas()
        {
            MeasCond = new TRHMeasCond();
            EINCrv = new TFreqMeasPoint[169];
            // -32767 means no RMS, and the XML encoder then leaves the rms element out.
            EINRMS = -32767;
            for (int i = 0; i < EINCrv.Length; i++)
            {
                EINCrv[i] = new TFreqMeasPoint();
            }
        }

        internal void Decode(BlobReader br)
        {
            MeasCond.Decode(br);
            for (int i = 0; i < EINCrv.Length; i++)
            {
                EINCrv[i].Decode(br);
            }
            EINRMS = br.ReadInt16();
        }

        internal void Encode(BlobWriter bw)
        {
            MeasCond.Encode(bw);
            for (int i = 0; i < EINCrv.Length; i++)
            {
                EINCrv[i].Encode(bw);
            }
            bw.Write(EINRMS);
        }

        internal bool Encode(NoahXmlWriter stream)
        {
            // Only filled points set this flag, so a block with conditions and an RMS but no
            // filled point ends with EndBegin(false).
            bool filled = false;
            stream.Begin();
            stream.WriteStartElement("MeasCond");
            MeasCond.Encode(stream);
            stream.WriteEndElement();
            for (int i = 0; i < EINCrv.Length; i++)
            {
                // End marker: points after the first -32767 frequency are not written, even if
                // they hold data.
                if (EINCrv[i].Freq == -32767)
                    break;
                stream.WriteStartElement("point");
                if (EINCrv[i].Encode(stream))
                    filled = true;
                stream.WriteEndElement();
            }
            if (EINRMS != -32767)
                stream.WriteElementString("rms", EINRMS / 10.0, 1);
            return stream.EndBegin(filled);
        }

        internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
        {
            if (n==null)
                return;
            MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);
            XmlNodeList l = n.SelectNodes("point", nsmgr);
            if (l != null)
            {
                int idx = 0;
                foreach (XmlNode n2 in l)
                { 
                    // Points go into slots by document order, starting at slot 0.
                    EINCrv[idx++].Decode(n2, nsmgr);
                }
                // Stop right after the end of the last point
                if (idx < EINCrv.Length)
                {
                    // Marking the slot after the last point read lets the XML encoder stop there.
                    // For example, reading 40 points sets slot 40 to -32767, while slots 41 to 168
                    // keep what they held.
                    EINCrv[idx].Freq = -32767;
                }
            }
            // Passes 10 as the scale to match the tenths written by Encode, with -32767 as the
            // value when rms is absent.
            EINRMS = NoahXmlReader.getShortElement(n, "rms", nsmgr, -32767, 10);
        }
    }
}

/*
 * Models a total-harmonic-distortion measurement: a condition block followed by a fixed array of
 * 161 frequency points, each converted to and from a binary record and XML. Binary decoding and
 * encoding walk the condition block and then every slot in order, so the record always carries all
 * 161 points. In XML the array acts as a list that ends at the first point whose Freq is -32767:
 * encoding stops there, and decoding writes that marker after the last node it read. Levels are
 * held in tenths and THDPct in hundredths.
 */
using System.Xml;
using System.Collections.Generic;
using Privevex.Noah.ActionConverters.Utility;


/* struct TTHDDistMeasPoint
{
    short Freq;             //周波数
    short Input;            //入力レベル
    short Output1Harm;      //一次ひずみ
    short Output2Harm;      //二次ひずみ
    short Output3Harm;      //三次ひずみ
    short THDPct;           //総ひずみ率
};

struct TTHDDistMeas
{
    TRHMeasCond  MeasCond;      //測定条件 24
    TTHDDistMeasPoint  DistCrv[161];    //総ひずみ率
};
*/

namespace Privevex.Noah.ActionConverters.RemHit.RemHit100
{
    public class TTHDDistMeasPoint
    {
        public short Freq;             //周波数
        public short Input;            //入力レベル
        public short Output1Harm;      //一次ひずみ
        public short Output2Harm;      //二次ひずみ
        public short Output3Harm;      //三次ひずみ
        public short THDPct;           //総ひずみ率

        // inline Ignore List
        List<string> parseerrors = new List<string>();

        /// <summary>
        /// Every field starts at -32767, the unset marker that the XML writer skips; a point whose
        /// Freq is unset also ends the list in TTHDDistMeas.
        /// </summary>
        public TTHDDistMeasPoint()
        {
            Freq = -32767;
            Input = -32767;
            Output1Harm = -32767;
            Output2Harm = -32767;
            Output3Harm = -32767;
            THDPct = -32767;
            Freq = -32767;
            Input = -32767;
        }

        /// <summary>
        /// Reads six 16-bit values in a fixed order, which Encode(BlobWriter) must match exactly.
        /// </summary>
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
            // Freq has no unset check because TTHDDistMeas only calls this method for points whose
            // Freq is set.
            stream.WriteElementString("Freq", Freq);

            if(Input != -32767) stream.WriteElementString("Input", Input / 10.0, 1);
            if(Output1Harm != -32767) stream.WriteElementString("Output1Harm", Output1Harm / 10.0, 1);
            if(Output2Harm != -32767) stream.WriteElementString("Output2Harm", Output2Harm / 10.0, 1);
            if(Output3Harm != -32767) stream.WriteElementString("Output3Harm", Output3Harm / 10.0, 1);
            // THDPct is held in hundredths, so 250 is written as 2.50.
            if(THDPct != -32767) stream.WriteElementString("THDPct", THDPct / 100.0, 2);

            foreach (string p in parseerrors)
                stream.WriteComment(p);

            return true;
        }

        internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
        {
            if (n == null) return;
            // Freq
            Freq = NoahXmlReader.getShortElement(n, "Freq", nsmgr, 0, 1);
            // Input
            Input = NoahXmlReader.getShortElement(n, "Input", nsmgr, -32767, 10);
            // Output1Harm
            Output1Harm = NoahXmlReader.getShortElement(n, "Output1Harm", nsmgr, -32767, 10);
            // Output2Harm
            Output2Harm = NoahXmlReader.getShortElement(n, "Output2Harm", nsmgr, -32767, 10);
            // Output3Harm
            Output3Harm = NoahXmlReader.getShortElement(n, "Output3Harm", nsmgr, -32767, 10);
            // THDPct
            THDPct = NoahXmlReader.getShortElement(n, "THDPct", nsmgr, -32767, 100);
        }
    }

    public class TTHDDistMeas
    {
        public TRHMeasCond MeasCond = new TRHMeasCond();
        /// <summary>
        /// The length is fixed at 161, and the constructor fills every slot, so the decoders never
        /// meet a null entry.
        /// </summary>
        public TTHDDistMeasPoint[] DistCrv = new TTHDDistMeasPoint[161];

        // inline Ignore List
        List<string> parseerrors = new List<string>();

        public TTHDDistMeas()
        {
            for (int i = 0; i < DistCrv.Length; i++)
            {
                DistCrv[i] = new TTHDDistMeasPoint();
            }
        }

        internal void Decode(BlobReader br)
        {
            MeasCond.Decode(br);
            // The points follow the condition block directly, and all 161 are read whether or not
            // they hold data.
            for (int i = 0; i < DistCrv.Length; i++)
            {
                DistCrv[i].Decode(br);
            }
        }

        internal void Encode(BlobWriter bw)
        {
            MeasCond.Encode(bw);
            for (int i = 0; i < DistCrv.Length; i++)
            {
                DistCrv[i].Encode(bw);
            }
        }

        internal bool Encode(NoahXmlWriter stream)
        {
            bool bResult = false;

            // Begin must be first
            stream.Begin();
            {
                stream.WriteStartElement("MeasCond");
                MeasCond.Encode(stream);
                stream.WriteEndElement();

                // Slots after the first unset Freq are not written even if they hold values. For
                // example, with Freq set in slots 0 to 2 and -32767 in slot 3, exactly three
                // DistMeasPoint elements are written.
                for (int i = 0; i < DistCrv.Length; i++)
                {
                    if (DistCrv[i].Freq == -32767)
                    {
                        break;
                    }
                    stream.WriteStartElement("DistMeasPoint");
                    {
                        // The point encoder always returns true, so bResult ends true exactly when
                        // at least one point was written.
                        if (DistCrv[i].Encode(stream))
                        {
                            bResult = true;
                        }
                    }
                    stream.WriteEndElement();
                }
            }

            foreach (string p in parseerrors)
                stream.WriteComment(p);

            return stream.EndBegin(bResult);
        }

        internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
        {
            if (n == null) return;

            // TRHMeasCond MeasCond
            MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);
            // TTHDDistMeasPoint DistCrv[161]
            XmlNodeList nl = n.SelectNodes("DistMeasPoint", nsmgr);
            if (nl != null)
            {
                int i = 0;
                foreach (XmlNode nT in nl)
                {
                    // DistMeasPoint nodes beyond the 161st are ignored.
                    if (i >= DistCrv.Length) break;
                    DistCrv[i++].Decode(nT, nsmgr);
                }
                // Marks the end of the decoded list so that XML encoding stops here. Later slots
                // keep whatever they held before but are no longer written. When all 161 slots are
                // filled, no marker is set.
                if (i < DistCrv.Length) DistCrv[i].Freq = -32767;
            }
        }
    }
}

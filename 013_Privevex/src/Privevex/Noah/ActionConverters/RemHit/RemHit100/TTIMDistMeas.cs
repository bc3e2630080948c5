/*
 * Models a distortion measurement made of two-tone points. Each point holds two frequencies, two
 * input levels, two output levels, two OutputDif values and TIMPct. TTIMDistMeas pairs a condition
 * block with 161 such points and converts them to and from two forms. In the binary record every
 * slot is always present. In XML the points form a list that ends at the first point whose Freq1
 * is -32767. Levels are stored in tenths and TIMPct in hundredths, and each XML field is divided
 * or scaled to match.
 */
using System.Xml;
using System.Collections.Generic;
using Privevex.Noah.ActionConverters.Utility;

/* スピーカ歪計測
 * struct TTIMDistMeasPoint
 * {
 *     short Freq1;            //周波数１
 *     short Freq2;            //周波数２
 *     short Input1;           //入力レベル１
 *     short Input2;           //入力レベル２
 *     short Output1;          //出力レベル１
 *     short Output2;          //出力レベル２
 *     short OutputDif1;       //差音出力レベル１
 *     short OutputDif2;       //差音出力レベル２
 *     short TIMPct;           //ＴＩＭひずみ率
 * };
 * 
 * struct TTIMDistMeas
 * {
 *     TRHMeasCond  MeasCond;      //測定条件 24
 *     TTIMDistMeasPoint  DistCrv[161];    //TIMひずみ 25
 * };
 */

namespace Privevex.Noah.ActionConverters.RemHit.RemHit100
{
    public class TTIMDistMeasPoint
    {
        public short Freq1;            //周波数１
        public short Freq2;            //周波数２
        public short Input1;           //入力レベル１
        public short Input2;           //入力レベル２
        public short Output1;          //出力レベル１
        public short Output2;          //出力レベル２
        public short OutputDif1;       //差音出力レベル１
        public short OutputDif2;       //差音出力レベル２
        public short TIMPct;           //ＴＩＭひずみ率

        // inline Ignore List
        List<string> parseerrors = new List<string>();

        /// <summary>
        /// All nine fields start at the -32767 unset marker. The XML writer skips unset levels, and
        /// TTIMDistMeas stops at a point whose Freq1 is unset.
        /// </summary>
        public TTIMDistMeasPoint()
        {
            Freq1 = -32767;
            Freq2 = -32767;
            Input1 = -32767;
            Input2 = -32767;
            Output1 = -32767;
            Output2 = -32767;
            OutputDif1 = -32767;
            OutputDif2 = -32767;
            TIMPct = -32767;
        }

        /// <summary>
        /// Reads nine 16-bit values in declaration order, which Encode(BlobWriter) mirrors;
        /// reordering either side breaks the round trip.
        /// </summary>
        internal void Decode(BlobReader br)
        {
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

        internal bool Encode(NoahXmlWriter stream)
        {
            // Freq1 and Freq2 are written as raw integers, without the unset check used for the
            // levels below.
            stream.WriteElementString("Freq1", Freq1);
            stream.WriteElementString("Freq2", Freq2);

            if (Input1 != -32767) stream.WriteElementString("Input1", Input1 / 10.0, 1);
            if (Input2 != -32767) stream.WriteElementString("Input2", Input2 / 10.0, 1);
            if (Output1 != -32767) stream.WriteElementString("Output1", Output1 / 10.0, 1);
            if (Output2 != -32767) stream.WriteElementString("Output2", Output2 / 10.0, 1);
            if (OutputDif1 != -32767) stream.WriteElementString("OutputDif1", OutputDif1 / 10.0, 1);
            if (OutputDif2 != -32767) stream.WriteElementString("OutputDif2", OutputDif2 / 10.0, 1);
            // TIMPct is in hundredths, so 1234 is written as 12.34.
            if (TIMPct != -32767) stream.WriteElementString("TIMPct", TIMPct / 100.0, 2);

            foreach (string p in parseerrors)
                stream.WriteComment(p);

            return true;
        }


        internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
        {
            if (n == null) return;
            // Freq1
            Freq1 = NoahXmlReader.getShortElement(n, "Freq1", nsmgr, 0, 1);
            // Freq2
            Freq2 = NoahXmlReader.getShortElement(n, "Freq2", nsmgr, 0, 1);
            // Input1
            Input1 = NoahXmlReader.getShortElement(n, "Input1", nsmgr, 0, 10);
            // Input2
            Input2 = NoahXmlReader.getShortElement(n, "Input2", nsmgr, 0, 10);
            // Output1
            Output1 = NoahXmlReader.getShortElement(n, "Output1", nsmgr, 0, 10);
            // Output2
            Output2 = NoahXmlReader.getShortElement(n, "Output2", nsmgr, 0, 10);
            // OutputDif1
            OutputDif1 = NoahXmlReader.getShortElement(n, "OutputDif1", nsmgr, 0, 10);
            // OutputDif2
            OutputDif2 = NoahXmlReader.getShortElement(n, "OutputDif2", nsmgr, 0, 10);
            // TIMPct
            TIMPct = NoahXmlReader.getShortElement(n, "TIMPct", nsmgr, 0, 100);
        }
    }

    public class TTIMDistMeas
    {
        public TRHMeasCond MeasCond = new TRHMeasCond();
        /// <summary>
        /// Always holds 161 slots, each filled in the constructor, so the binary record has a fixed
        /// size after MeasCond.
        /// </summary>
        public TTIMDistMeasPoint[] DistCrv = new TTIMDistMeasPoint[161];

        // inline Ignore List
        List<string> parseerrors = new List<string>();

        public TTIMDistMeas()
        {
            for (int i = 0; i < DistCrv.Length; i++)
            {
                DistCrv[i] = new TTIMDistMeasPoint();
            }
        }

        internal void Decode(BlobReader br)
        {
            MeasCond.Decode(br);
            // All 161 points are read straight after the condition block, in slot order, even when
            // they hold no data.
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

                // Walks the slots until the first one whose Freq1 is -32767; only the slots before
                // it become DistMeasPoint elements inside the Begin/EndBegin pair.
                for (int i = 0; i < DistCrv.Length; i++)
                {
                    if (DistCrv[i].Freq1 == -32767)
                    {
                        break;
                    }
                    stream.WriteStartElement("DistMeasPoint");
                    {
                        // Each point always reports success, so bResult becomes true once any
                        // point is written, and EndBegin receives false for an empty list.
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
            // TTIMDistMeasPoint DistCrv[161]
            XmlNodeList nl = n.SelectNodes("DistMeasPoint", nsmgr);
            if (nl != null)
            {
                int i = 0;
                foreach (XmlNode nT in nl)
                {
                    // Input beyond 161 DistMeasPoint nodes is dropped.
                    if (i >= DistCrv.Length) break;
                    DistCrv[i++].Decode(nT, nsmgr);
                }
                // Ends the list after the last decoded point. For example, five nodes fill slots 0
                // to 4 and set slot 5's Freq1 to -32767, so re-encoding writes five points. Older
                // data in slot 6 onward stays but is not written.
                if (i < DistCrv.Length) DistCrv[i].Freq1 = -32767;
            }
        }
    }
}

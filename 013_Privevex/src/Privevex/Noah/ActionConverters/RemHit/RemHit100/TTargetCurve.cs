/*
 * Describes a target curve: device and fitting settings, up to 24 target points and a rule name,
 * converted to and from a binary record and XML. Binary decoding reads the settings, all 24 points
 * and a 51-byte name in an order that Encode(BlobWriter) mirrors. Each enum field goes through a
 * helper with Undefined as the fallback, and the helper receives parseerrors by reference. The XML
 * writer emits parseerrors as comments. In XML the target points form a list that ends at the
 * first point whose TargetFreq is -32767.
 */
using System.Xml;
using System.Collections.Generic;
using Privevex.Noah.ActionConverters.Utility;

/* struct TTargetCurve
 * {
 *     short ManufCode;
 *     short DevTypeCode;
 *     TFittingRule FittingRule;
 *     THIType HIType;
 *     short VentDiam; // [mm]
 *     short VentLen;  // [mm]
 *     short ResGain;  // [dB]
 *     TCouplerType CouplerType;
 *     short SignalLevel; // [dB SPL]
 *     TTargetPoint Target[24];
 * };
 */

namespace Privevex.Noah.ActionConverters.RemHit.RemHit100
{
    public class TTargetCurve
    {
        public short ManufCode; // メーカーコード
        public short DevTypeCode; // 機種コード
        public TFittingRule FittingRule; // フィッティング側
        public THIType HIType; // 難聴型
        public short VentDiam; // ベント穴径(mm,1)
        public short VentLen; // ベント長(mm,1)
        public short ResGain; // 共振ピークゲイン(dB)
        public TCouplerType CouplerType; // イヤピースの種類
        public short SignalLevel; // 信号音レベル(dB SPL,1)
        public TTargetPoint[] Target = new TTargetPoint[24];
        public string RuleName;

        // inline Ignore List
        List<string> parseerrors = new List<string>();

        /// <summary>
        /// The short fields start at the -32767 unset marker and the enums at Undefined. All 24
        /// target slots are created here so that both decoders can call into them directly.
        /// </summary>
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
            for (int i = 0; i < Target.Length; i++)
            {
                Target[i] = new TTargetPoint();
            }
        }

        internal void Decode(BlobReader br)
        {
            ManufCode = br.ReadInt16();
            DevTypeCode = br.ReadInt16();
            FittingRule = Utils.TryParseEnumWithDefault<TFittingRule>(br.ReadInt16(), TFittingRule.Undefined, ref parseerrors);
            HIType = Utils.TryParseEnumWithDefault<THIType>(br.ReadInt16(), THIType.Undefined, ref parseerrors);
            VentDiam = br.ReadInt16();
            VentLen = br.ReadInt16();
            ResGain = br.ReadInt16();
            CouplerType = Utils.TryParseEnumWithDefault<TCouplerType>(br.ReadInt16(), TCouplerType.Undefined, ref parseerrors);
            SignalLevel = br.ReadInt16();
            for (int i = 0; i < Target.Length; i++)
            {
                Target[i].Decode(br);
            }
            // The name takes a fixed 51-byte field after the 24 target points, and Encode writes
            // the same width.
            RuleName = br.ReadStringBytes(51);
        }

        internal void Encode(BlobWriter bw)
        {
            bw.Write(ManufCode);
            bw.Write(DevTypeCode);
            // Each enum is cast back to a 16-bit value, so its numeric values must keep matching
            // the codes that Decode reads.
            bw.Write((short)FittingRule);
            bw.Write((short)HIType);
            bw.Write(VentDiam);
            bw.Write(VentLen);
            bw.Write(ResGain);
            bw.Write((short)CouplerType);
            bw.Write(SignalLevel);
            for (int i = 0; i < Target.Length; i++)
            {
                Target[i].Encode(bw);
            }
            bw.WriteStringBytes(RuleName, 51);
        }

        internal bool Encode(NoahXmlWriter stream)
        {
            bool bResult = false;

            // Begin must be first
            stream.Begin();
            stream.WriteElementString("ManufCode", ManufCode);
            stream.WriteElementString("DevTypeCode", DevTypeCode);
            // FittingRule and CouplerType are always written by name, even when Undefined, while
            // HIType is left out when Undefined.
            stream.WriteElementString("FittingRule", FittingRule.ToString());
            if (HIType != THIType.Undefined)
            {
                stream.WriteElementString("HIType", HIType.ToString());
            }
            // VentDiam, VentLen, ResGain and SignalLevel are held in tenths, so a stored 35 is
            // written as 3.5.
            if(VentDiam != -32767) stream.WriteElementString("VentDiam", VentDiam / 10.0, 1);
            if(VentLen != -32767) stream.WriteElementString("VentLen", VentLen / 10.0, 1);
            if(ResGain != -32767) stream.WriteElementString("ResGain", ResGain / 10.0, 1);
            stream.WriteElementString("CouplerType", CouplerType.ToString());
            if(SignalLevel != -32767) stream.WriteElementString("SignalLevel", SignalLevel / 10.0, 1);
            // Writes target points until the first whose TargetFreq is -32767. bResult becomes
            // true if any TargetPoint encoder returns true, and that value goes to EndBegin; the
            // scalar fields are written either way.
            for (int i = 0; i < Target.Length; i++)
            {
                if (Target[i].TargetFreq == -32767)
                {
                    break;
                }
                stream.WriteStartElement("TargetPoint");
                {
                    if (Target[i].Encode(stream))
                    {
                        bResult = true;
                    }
                }
                stream.WriteEndElement();
            }
            stream.WriteElementString("RuleName", RuleName);

            foreach (string p in parseerrors)
                stream.WriteComment(p);

            return stream.EndBegin(bResult);
        }


        internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
        {
            if (n == null) return;
            // short manuf_code
            ManufCode = NoahXmlReader.getShortElement(n, "ManufCode", nsmgr, -32767, 1);
            // short devtype_code
            DevTypeCode = NoahXmlReader.getShortElement(n, "DevTypeCode", nsmgr, -32767, 1);
            // EFittRule
            Utils.Try2Parse(FittingRule, NoahXmlReader.getElementData(n, "FittingRule", nsmgr), out FittingRule);
            // EHiDisType
            Utils.Try2Parse(HIType, NoahXmlReader.getElementData(n, "HIType", nsmgr), out HIType);
            // short vent_diam
            VentDiam = NoahXmlReader.getShortElement(n, "VentDiam", nsmgr, -32767, 10);

            // short vent_len
            VentLen = NoahXmlReader.getShortElement(n, "VentLen", nsmgr, -32767, 10);

            // short res_gain
            ResGain = NoahXmlReader.getShortElement(n, "ResGain", nsmgr, -32767, 10);

            // ECoupType
            Utils.Try2Parse(CouplerType, NoahXmlReader.getElementData(n, "CouplerType", nsmgr), out CouplerType);
            // short sig_level
            SignalLevel = NoahXmlReader.getShortElement(n, "SignalLevel", nsmgr, -32767, 10);
            // TTargetPoint target[24]
            XmlNodeList nl = n.SelectNodes("TargetPoint", nsmgr);
            if (nl != null)
            {
                int i = 0;
                foreach (XmlNode nT in nl)
                {
                    // Only the first 24 TargetPoint nodes are used.
                    if (i >= Target.Length) break;
                    Target[i++].Decode(nT, nsmgr);
                }
                // Marks the end of the decoded list for the XML writer. For example, three nodes
                // fill slots 0 to 2 and set slot 3's TargetFreq to -32767.
                if (i < Target.Length) Target[i].TargetFreq = -32767;
            }

            // string rule_name[51]
            RuleName = NoahXmlReader.getElementData(n, "RuleName", nsmgr);
        }
    }
}

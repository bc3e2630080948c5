/*
 * Converts measurement records between a fixed-layout binary blob and XML elements. TRHMeasCond
 * holds the measurement conditions, and TFreqMeasPoint and TTargetPoint hold single curve points.
 * TFreqMeas, TRECMeas and TOcclMeas pair one condition record with 169-slot curve arrays. Each
 * type has a binary Decode/Encode pair that must read and write the same fields in the same order,
 * and an XML pair that works through NoahXmlWriter and NoahXmlReader. Fields start at sentinels
 * (-32767 for short, 32769 for ushort, Undefined for enums), and the XML writers use these
 * sentinels to leave out unset values or to end a curve.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Privevex.Noah.ActionConverters.Utility;

namespace Privevex.Noah.ActionConverters.RemHit.RemHit100
{
    /// <summary>
    /// Condition record: 13 16-bit values in binary, and one flat group of child elements in XML.
    /// </summary>
    public class TRHMeasCond
    {
        public short               ManufCode;
        public short               DevTypeCode;             // {1=RemFit, 2=REAG, 3=RemUni, 4=REModule}

        public TSignalType         SignalType;
        public TSignalOutput       SignalOutput;
        public short               SignalLevel;             // dB HL, will be converted to tenth of dB
        public short               SignalFreq;              // Hz

        public TBattType           BattType;
        public TBattPill           BattPill;
        public ushort              BattVoltage;             // V
        public ushort              BattImp;

        public short               UseRECoupler;

        public TMeasMode           MeasMode;

        public TMeasurement        Measurement;

        /// <summary>
        /// Filled only by the binary Decode, through the ref argument of TryParseEnumWithDefault;
        /// the XML Encode writes each entry out as an XML comment.
        /// </summary>
        List<string> parseerrors ;
        /// <summary>
        /// Reads the fields in exactly the order Encode(BlobWriter) writes them; reordering either
        /// method shifts every later field in the blob.
        /// </summary>
        internal void Decode(BlobReader br)
        {
            ManufCode            = br.ReadInt16();
            DevTypeCode          = br.ReadInt16();
            // A raw value that does not parse as the enum becomes Undefined, and a message is
            // added to parseerrors.
            SignalType           = Utils.TryParseEnumWithDefault<TSignalType>(br.ReadInt16(), TSignalType.Undefined, ref parseerrors);
            SignalOutput         = Utils.TryParseEnumWithDefault<TSignalOutput>(br.ReadInt16(), TSignalOutput.Undefined, ref parseerrors);
            SignalLevel          = br.ReadInt16();
            SignalFreq           = br.ReadInt16();
            BattType             = Utils.TryParseEnumWithDefault<TBattType>(br.ReadInt16(), TBattType.Undefined, ref parseerrors);
            BattPill             = Utils.TryParseEnumWithDefault<TBattPill>(br.ReadInt16(), TBattPill.Undefined, ref parseerrors);
            BattVoltage          = br.ReadUInt16();
            BattImp              = br.ReadUInt16();
            UseRECoupler         = br.ReadInt16();
            MeasMode             = Utils.TryParseEnumWithDefault<TMeasMode>(br.ReadInt16(), TMeasMode.Undefined, ref parseerrors);
            Measurement          = Utils.TryParseEnumWithDefault<TMeasurement>(br.ReadInt16(), TMeasurement.Undefined, ref parseerrors);
        }

        /// <summary>
        /// Mirror of Decode(BlobReader); enums are cast back to short so each field takes the same
        /// 16-bit slot it was read from.
        /// </summary>
        internal void Encode(BlobWriter bw)
        {
            bw.Write(ManufCode);
            bw.Write(DevTypeCode);
            bw.Write((short)SignalType);
            bw.Write((short)SignalOutput);
            bw.Write(SignalLevel);
            bw.Write(SignalFreq);
            bw.Write((short)BattType);
            bw.Write((short)BattPill);
            bw.Write(BattVoltage);
            bw.Write(BattImp);
            bw.Write(UseRECoupler);
            bw.Write((short)MeasMode);
            bw.Write((short)Measurement);
        }
        /// <summary>
        /// ManufCode, DevTypeCode and SignalFreq are always written, even at their -32767 default.
        /// SignalLevel, BattVoltage, BattImpedance and MeasMethod are left out when unset. The
        /// method always returns true.
        /// </summary>
        internal bool Encode(NoahXmlWriter stream)
        {
            // Insert fields start
            stream.WriteElementString("ManufCode",   (int)ManufCode,    true);
            stream.WriteElementString("DevTypeCode", (int)DevTypeCode,  true);

            // Insert fields, odd-1
            stream.WriteElementString("SignalType",       SignalType.ToString(),                         false);
            stream.WriteElementString("SignalOutput",     SignalOutput.ToString(),                       false);
            // SignalLevel is held in tenths, so a stored 655 is written as 65.5; the -32767
            // sentinel suppresses the element.
            if (SignalLevel != -32767) stream.WriteElementString("SignalLevel", SignalLevel / 10.0,1);
            stream.WriteElementString("SignalFreq",            (int)SignalFreq,                          true);
            stream.WriteElementString("BattType",         BattType.ToString(),                           false);
            stream.WriteElementString("BattPill",         BattPill.ToString(),                           false);
            // 32769 is the ushort "unset" value set by the constructor; only other values are
            // written.
            if (BattVoltage != 32769) stream.WriteElementString("BattVoltage",   (double)BattVoltage,3);
            if (BattImp!=32769) stream.WriteElementString("BattImpedance", (double)BattImp,   3);
            // Only an exact 1 gives "Yes"; 0 and the -32767 default both give "No".
            stream.WriteElementString("UseRECoupler",     UseRECoupler == (short)1 ? "Yes":"No", false);
            // The XML element name is MeasMethod, not MeasMode; Decode(XmlNode) reads the same
            // name.
            if (MeasMode != TMeasMode.Undefined)  stream.WriteElementString("MeasMethod",  MeasMode.ToString(),  false);
            stream.WriteElementString("Measurement",Measurement.ToString(), false);

            // Insert fields end
            foreach (String s in parseerrors)
                stream.WriteComment(s);
            return true;
        }
        /// <summary>
        /// A null node returns at once, so the fields keep their current values, which are the
        /// constructor defaults on a fresh object.
        /// </summary>
        internal void Decode(XmlNode n,XmlNamespaceManager nsmgr)
        {
            if (n==null) return;

            // -32767 is passed as the default for a missing element, so an absent element leaves
            // the same sentinel Encode checks for.
            ManufCode          = NoahXmlReader.getShortElement (n, "ManufCode"      , nsmgr,                         -32767,       1);
            DevTypeCode        = NoahXmlReader.getShortElement (n, "DevTypeCode"    , nsmgr,                         -32767,       1);

            // Each enum is parsed from the element text through Utils.Try2Parse, with the field's
            // current value passed in alongside the out target.
            Utils.Try2Parse      (SignalType,   NoahXmlReader.getElementData (n,"SignalType",   nsmgr),    out SignalType);
            Utils.Try2Parse      (SignalOutput, NoahXmlReader.getElementData (n,"SignalOutput", nsmgr),    out SignalOutput);
            // The 10 here pairs with the division by 10.0 in Encode, so a written 65.5 returns to
            // the tenths scale that Encode expects.
            SignalLevel        = NoahXmlReader.getShortElement (n, "SignalLevel"    , nsmgr,                         -32767,      10);
            SignalFreq         = NoahXmlReader.getShortElement (n, "SignalFreq"     , nsmgr,                         -32767,       1);

            Utils.Try2Parse      (BattType, NoahXmlReader.getElementData (n,"BattType", nsmgr),                   out BattType);
            Utils.Try2Parse      (BattPill, NoahXmlReader.getElementData (n,"BattPill", nsmgr),                   out BattPill);
            BattVoltage        = NoahXmlReader.getUShortElement(n, "BattVoltage"    , nsmgr,                          32769,       1);
            BattImp            = NoahXmlReader.getUShortElement(n, "BattImpedance"  , nsmgr,                          32769,       1);
                                 
            // Decoding gives only 1 or 0, so a -32767 default that was written as "No" comes back
            // as 0.
            UseRECoupler       = (short)(NoahXmlReader.getBooleanElement(n, "UseRECoupler", nsmgr, false) ? 1 : 0);
            Utils.Try2Parse      (MeasMode, NoahXmlReader.getElementData (n,"MeasMethod", nsmgr), out MeasMode);
            Utils.Try2Parse      (Measurement, NoahXmlReader.getElementData (n,"Measurement", nsmgr), out Measurement);
        }

        /// <summary>
        /// Sets every field to its unset sentinel. The XML writers test for these exact values, so
        /// changing one here also means changing the matching checks. BattType and BattPill keep
        /// the enum's zero value.
        /// </summary>
        public  TRHMeasCond()
        {
            ManufCode          = -32767; // int    
            DevTypeCode                = -32767; // int    
            SignalType                 = TSignalType.Undefined;
            SignalOutput               = TSignalOutput.Undefined;
            SignalLevel                = -32767; // int    
            SignalFreq                 = -32767; // int    
            BattVoltage        = 32769 ; // ushort
            BattImp            = 32769 ; // ushort
            UseRECoupler       = -32767; // int    
            MeasMode           = TMeasMode.Undefined;
            Measurement        = TMeasurement.Undefined;

            parseerrors = new List<string>();
        }
    }

    /// <summary>
    /// One curve point: a frequency plus input and output levels in tenths.
    /// </summary>
    public class TFreqMeasPoint
    {
        public short            Freq;
        public short            Input;
        public short            Output   ;

        readonly List<string> parseerrors ;
        internal void Decode(BlobReader br)
        {
            Freq    = br.ReadInt16();
            Input   = br.ReadInt16();
            Output  = br.ReadInt16();
        }

        /// <summary>
        /// Unlike TTargetPoint, missing elements decode as 0, not -32767. A point with no Frequency
        /// element therefore does not act as a curve terminator.
        /// </summary>
        internal void Decode(XmlNode n,XmlNamespaceManager nsmgr)
        {
            if (n==null) return;

            Freq    = NoahXmlReader.getShortElement(n,"Frequency"    , nsmgr,      0,       1);
            // Input and Output pass 10, matching the division by 10.0 in Encode(NoahXmlWriter).
            Input   = NoahXmlReader.getShortElement(n,"Input"        , nsmgr,      0,      10);
            Output  = NoahXmlReader.getShortElement(n,"Output"       , nsmgr,      0,      10);
        }
        internal void Encode(BlobWriter bw)
        {
            bw.Write(Freq);
            bw.Write(Input);
            bw.Write(Output);
        }
        /// <summary>
        /// Frequency is always written. Input and Output are left out at -32767. The method always
        /// returns true, which the curve writers count as written data.
        /// </summary>
        internal bool Encode(NoahXmlWriter stream)
        {
            stream.WriteElementString("Frequency",(int)Freq,true);
            if (Input !=-32767)    stream.WriteElementString("Input" ,           Input/10.0,        1);
            if (Output!=-32767)    stream.WriteElementString("Output",          Output/10.0,        1);
            foreach (String s in parseerrors)
                stream.WriteComment(s);

            return true;
        }

        public TFreqMeasPoint()
        {
            Freq    = -32767;
            Input   = -32767;
            Output  = -32767;

            parseerrors = new List<string>();
        }
    }

    /// <summary>
    /// Frequency-response measurement: one condition record followed by a 169-point curve.
    /// </summary>
    public class TFreqMeas
    {
        public TRHMeasCond         MeasCond;
        public TFreqMeasPoint[]    FreqCrv;

        List<string>     parseerrors ;
        public TFreqMeas()
        {
            MeasCond = new TRHMeasCond();
            // The size is fixed because the binary layout always holds all 169 points. Every slot
            // is filled below so Decode and Encode never meet a null entry.
            FreqCrv  = new TFreqMeasPoint[169];

            parseerrors = new List<string>();
            for (int i = 0; i < FreqCrv.Length; i++)  FreqCrv[i] = new TFreqMeasPoint();
        }
        
        /// <summary>
        /// Binary layout: the 13 condition values, then 169 × 3 point values, so 520 16-bit values
        /// in all.
        /// </summary>
        internal void Decode(BlobReader br)
        {
            MeasCond.Decode(br);
            for (int i = 0; i < FreqCrv.Length; i++) FreqCrv[i].Decode(br);
        }
        internal void Encode(BlobWriter bw)
        {
            MeasCond.Encode(bw);
            for (int i = 0; i < FreqCrv.Length; i++) FreqCrv[i].Encode(bw);
       }
        /// <summary>
        /// Conditions are written first, then points in order until the first slot whose Freq is
        /// -32767. Because point Encode always returns true, dataWritten is true exactly when slot
        /// 0 holds a real frequency.
        /// </summary>
        internal bool Encode(NoahXmlWriter stream)
        {
            bool dataWritten = false;
            
            stream.Begin();
            stream.WriteStartElement("MeasCondition");
            MeasCond.Encode(stream);
            stream.WriteEndElement();
                                                       
            for (int i = 0; i < FreqCrv.Length; i++)
            {
                // -32767 in Freq marks the end of the curve; slots after it are never written,
                // even if they hold data.
                if (FreqCrv[i].Freq ==-32767) break;
                stream.WriteStartElement("FrequencyPoint");
                if (FreqCrv[i].Encode(stream)) dataWritten = true;
                stream.WriteEndElement();
            }
            foreach (String s in parseerrors)
            stream.WriteComment(s);

            // The method returns whatever EndBegin gives for the flag, closing the section opened
            // by Begin.
            return stream.EndBegin(dataWritten);
        }

        /// <summary>
        /// SelectSingleNode may return null when MeasCondition is absent; TRHMeasCond.Decode
        /// handles this by returning early.
        /// </summary>
        internal void Decode(XmlNode n,XmlNamespaceManager nsmgr)
        {
            if (n==null) return;
            MeasCond.Decode(n.SelectSingleNode("MeasCondition" , nsmgr), nsmgr);
            XmlNodeList nl =                      n.SelectNodes("FrequencyPoint", nsmgr);
            if (nl!=null)
                {
                int i = 0;
                foreach(XmlNode nn in nl)
                {
                    // Extra FrequencyPoint nodes beyond the 169 slots are dropped.
                    if (i >= FreqCrv.Length) break;
                    FreqCrv[i++].Decode(nn,nsmgr);
                }
                // Marks the end of the curve. With 3 FrequencyPoint nodes, slots 0 to 2 are
                // filled, slot 3 gets Freq -32767, and Encode then stops after three points. Later
                // slots keep their earlier contents. When all 169 slots are filled, no marker is
                // set.
                if (i<FreqCrv.Length)
                    FreqCrv[i].Freq=-32767;
                }
        }
    }

    /// <summary>
    /// Occlusion measurement: one condition record plus an open-ear curve and an occluded-ear
    /// curve, both 169 points long.
    /// </summary>
    public class TOcclMeas
    {
        public TRHMeasCond         MeasCond;
        public TFreqMeasPoint[]    OpenEarCrv;
        public TFreqMeasPoint[]    OcclEarCrv;

        List<string>  parseerrors ;
        public TOcclMeas()
        {
            MeasCond   = new TRHMeasCond();
            OpenEarCrv = new TFreqMeasPoint[169];
            OcclEarCrv = new TFreqMeasPoint[169];

            parseerrors = new List<string>();
            for (int i = 0; i < OpenEarCrv.Length; i++) OpenEarCrv[i] = new TFreqMeasPoint();
            for (int i = 0; i < OcclEarCrv.Length; i++) OcclEarCrv[i] = new TFreqMeasPoint();
        }
        /// <summary>
        /// The open-ear curve fully comes before the occluded-ear curve in the blob, giving 13 + 2
        /// × 507 = 1027 16-bit values.
        /// </summary>
        internal void Decode(BlobReader br)
        {
            MeasCond.Decode(br);
            for (int i = 0; i < OpenEarCrv.Length; i++) OpenEarCrv[i].Decode(br);
            for (int i = 0; i < OcclEarCrv.Length; i++) OcclEarCrv[i].Decode(br);
        }
        internal void Encode(BlobWriter bw)
        {
            MeasCond.Encode(bw);
            for (int i = 0; i < OpenEarCrv.Length; i++) OpenEarCrv[i].Encode(bw);
            for (int i = 0; i < OcclEarCrv.Length; i++) OcclEarCrv[i].Encode(bw);
        }
        /// <summary>
        /// Each curve is written until its first -32767 frequency. dataWritten records whether
        /// either curve produced a point, and b1 tracks the current curve alone.
        /// </summary>
        internal bool Encode(NoahXmlWriter stream)
        {
            bool   dataWritten = false;
            bool b1 = false;

            stream.Begin();
            stream.WriteStartElement("MeasCondition");
            MeasCond.Encode(stream);
            stream.WriteEndElement();
                                                       
            for (int i = 0; i < OpenEarCrv.Length; i++)
            {
                if (OpenEarCrv[i].Freq ==-32767) break;
                stream.WriteStartElement("OpenEarCurve");
                if (OpenEarCrv[i].Encode(stream)) { dataWritten = true; b1 = true; }
                stream.WriteEndElement();
            }
            // When the open-ear curve is empty, one OpenEarCurve element is still written from
            // slot 0, so the element is always present. This does not set dataWritten.
            if (!b1)
            {
                stream.WriteStartElement("OpenEarCurve");
                OpenEarCrv[0].Encode(stream);
                stream.WriteEndElement();
            }

            // b1 is reset so the occluded-ear curve gets its own placeholder test.
            b1 = false;
            for (int i = 0; i < OcclEarCrv.Length; i++)
            {
                if (OcclEarCrv[i].Freq ==-32767) break;
                stream.WriteStartElement("OccludedEarCurve");
                if (OcclEarCrv[i].Encode(stream)) { dataWritten = true;b1 = true; }
                stream.WriteEndElement();
            }
            if (!b1)
            {
                stream.WriteStartElement("OccludedEarCurve");
                OcclEarCrv[0].Encode(stream);
                stream.WriteEndElement();
            }
            foreach (String s in parseerrors)
                stream.WriteComment(s);

            // As in TFreqMeas, the result is EndBegin's value for dataWritten.
            return stream.EndBegin(dataWritten);
        }

        /// <summary>
        /// The two curves are decoded independently. Each gets its own 169-slot cap and its own
        /// -32767 end marker after its last decoded node.
        /// </summary>
        internal void Decode(XmlNode n,XmlNamespaceManager nsmgr)
        {
            if (n==null) return;
            MeasCond.Decode(n.SelectSingleNode("MeasCondition", nsmgr), nsmgr);
            XmlNodeList nl =n.SelectNodes("OpenEarCurve"     , nsmgr);
            if (nl!=null)
                {
                int i = 0;
                foreach(XmlNode nn in nl)
                {
                    if (i >= OpenEarCrv.Length) break;
                    OpenEarCrv[i++].Decode(nn, nsmgr);
                }
                if (i<OpenEarCrv.Length)
                    OpenEarCrv[i].Freq=-32767;
                }
            nl =n.SelectNodes("OccludedEarCurve", nsmgr);
            if (nl!=null)
                {
                int i = 0;
                foreach(XmlNode nn in nl)
                {
                    if (i >= OcclEarCrv.Length) break;
                    OcclEarCrv[i++].Decode(nn, nsmgr);
                }
                if (i<OcclEarCrv.Length)
                    OcclEarCrv[i].Freq=-32767;
                }
        }
    }

    /// <summary>
    /// Measurement of the same shape as TFreqMeas, with its curve held in RECDCrv and written as
    /// FrequencyPoint elements.
    /// </summary>
    public class TRECMeas
    {
        public TRHMeasCond         MeasCond;
        public TFreqMeasPoint[]    RECDCrv;

        List<string>     parseerrors ;
        public TRECMeas()
        {
            MeasCond = new TRHMeasCond();
            RECDCrv  = new TFreqMeasPoint[169];

            parseerrors = new List<string>();
            for (int i = 0; i < RECDCrv.Length; i++)  RECDCrv[i] = new TFreqMeasPoint();
        }
        internal void Decode(BlobReader br)
        {
            MeasCond.Decode(br);
            for (int i = 0; i < RECDCrv.Length; i++) RECDCrv[i].Decode(br);
        }
        internal void Encode(BlobWriter bw)
        {
            MeasCond.Encode(bw);
            for (int i = 0; i < RECDCrv.Length; i++) RECDCrv[i].Encode(bw);
        }
        /// <summary>
        /// The writing order matches TFreqMeas: conditions, then points up to the first -32767
        /// frequency, then parseerrors as comments.
        /// </summary>
        internal bool Encode(NoahXmlWriter stream)
        {
            bool dataWritten = false;
            
            stream.Begin();
            stream.WriteStartElement("MeasCondition");
            MeasCond.Encode(stream);
            stream.WriteEndElement();
                                                       
            for (int i = 0; i < RECDCrv.Length; i++)
            {
                if (RECDCrv[i].Freq ==-32767) break;
                stream.WriteStartElement("FrequencyPoint");
                if (RECDCrv[i].Encode(stream)) dataWritten = true;
                stream.WriteEndElement();
            }
            foreach (String s in parseerrors)
                stream.WriteComment(s);

            // EndBegin is still called to close the section. The method returns dataWritten
            // itself, not EndBegin's result, unlike TFreqMeas and TOcclMeas.
            stream.EndBegin(dataWritten);
            return dataWritten;
        }
        internal void Decode(XmlNode n,XmlNamespaceManager nsmgr)
        {
            if (n==null) return;
            MeasCond.Decode(n.SelectSingleNode("MeasCondition", nsmgr), nsmgr);
            XmlNodeList nl =n.SelectNodes("FrequencyPoint", nsmgr);
            if (nl!=null)
                {
                int i = 0;
                foreach(XmlNode nn in nl)
                {
                    if (i >= RECDCrv.Length) break;
                    RECDCrv[i++].Decode(nn, nsmgr);
                }
                if (i<RECDCrv.Length)
                    RECDCrv[i].Freq=-32767;
                }
        }
    }

    /// <summary>
    /// Target point: a frequency and a gain held in tenths, two 16-bit values in binary.
    /// </summary>
    public class TTargetPoint
    {
        public   short    TargetFreq;
        public   short    TargetGain;

        List<string>     parseerrors ;

        internal void Decode(BlobReader br)
        {
            TargetFreq  = br.ReadInt16();
            TargetGain  = br.ReadInt16();
        }

        internal void Encode(BlobWriter bw)
        {
            bw.Write(TargetFreq);
            bw.Write(TargetGain);
        }
        internal bool Encode(NoahXmlWriter stream)
        {
            stream.WriteElementString("Frequency"   ,(int)TargetFreq ,true);
            if (TargetGain!=-32767) stream.WriteElementString("TargetGain" ,TargetGain/10.0 ,1);
            foreach (String s in parseerrors)
                stream.WriteComment(s);
            return true;
        }
        /// <summary>
        /// A null node leaves both fields at their current values.
        /// </summary>
        internal void Decode(XmlNode n,XmlNamespaceManager nsmgr)
        {
            if (n==null) return;

            // Missing elements decode to -32767, so a decoded point without TargetGain is also
            // left out when written again.
            TargetFreq    = NoahXmlReader.getShortElement(n,"Frequency"   ,nsmgr,-32767,1);
            TargetGain    = NoahXmlReader.getShortElement(n,"TargetGain"  ,nsmgr,-32767,10);
        }

        /// <summary>
        /// Both fields start at -32767; Encode always writes Frequency but drops TargetGain at this
        /// value.
        /// </summary>
        public   TTargetPoint()
        {
            TargetFreq    = -32767;
            TargetGain    = -32767;

            parseerrors = new List<string>();
        }
    }
}

/*
 * Holds the measurement conditions attached to one curve and converts them to and from a binary
 * blob and XML. The conditions cover device codes, signal and battery settings, coupler use and
 * the kind of measurement. Numeric fields start at an unset marker: -32767 for signed values and
 * 32769 for the unsigned battery values. Enum fields start at Undefined. Binary Decode passes a
 * private error list to the enum parsing helper, and XML Encode writes each entry of that list as
 * a comment.
 */
using Privevex.Noah.ActionConverters.Utility;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Privevex.Noah.ActionConverters.RemHit.RemHit200
{
    public class TRHMeasCond
    {
        public short ManufCode;
        public short DevTypeCode;
        public TSignalType SignalType;
        public TSignalOutput SignalOutput;
        public short SignalLevel;
        public short SignalFreq;
        public TBattType BattType;
        public TBattPill BattPill;
        public UInt16 BattVoltage;
        public UInt16 BattImp;
        public short UseRECoupler;
        public TMeasMode MeasMode;
        public TMeasurement Measurement;

        /// <summary>
        /// Passed by ref to the enum helper in binary Decode and written out as XML comments by
        /// Encode. XML Decode never touches it.
        /// </summary>
        List<String> parseerrors;

        public TRHMeasCond()
        {
            ManufCode = -32767;
            DevTypeCode = -32767;
            SignalType = TSignalType.Undefined;
            SignalOutput = TSignalOutput.Undefined;
            SignalLevel = -32767;
            SignalFreq = -32767;
            BattType = TBattType.Undefined;
            BattPill = TBattPill.Undefined;
            // UInt16 fields cannot hold -32767, so 32769 is their unset marker.
            BattVoltage = 32769;
            BattImp = 32769;
            UseRECoupler = -32767;
            MeasMode = TMeasMode.Undefined;
            Measurement = TMeasurement.Undefined;
            parseerrors = new List<String>();
        }

        internal void Decode(BlobReader br)
        {
            // Thirteen 16-bit values in this fixed order. Encode writes the same sequence, so both
            // methods must change together.
            ManufCode = br.ReadInt16();
            DevTypeCode = br.ReadInt16();
            // Each enum code goes through Utils.TryParseEnumWithDefault, with Undefined as the
            // default and parseerrors passed by ref.
            SignalType = Utils.TryParseEnumWithDefault(br.ReadInt16(), TSignalType.Undefined, ref parseerrors);
            SignalOutput = Utils.TryParseEnumWithDefault(br.ReadInt16(), TSignalOutput.Undefined, ref parseerrors);
            SignalLevel = br.ReadInt16();
            SignalFreq = br.ReadInt16();
            BattType = Utils.TryParseEnumWithDefault(br.ReadInt16(), TBattType.Undefined, ref parseerrors);
            BattPill = Utils.TryParseEnumWithDefault(br.ReadInt16(), TBattPill.Undefined, ref parseerrors);
            BattVoltage = br.ReadUInt16();
            BattImp = br.ReadUInt16();
            UseRECoupler = br.ReadInt16();
            MeasMode = Utils.TryParseEnumWithDefault(br.ReadInt16(), TMeasMode.Undefined, ref parseerrors);
            Measurement = Utils.TryParseEnumWithDefault(br.ReadInt16(), TMeasurement.Undefined, ref parseerrors);
        }

        internal void Encode(BlobWriter bw)
        {
            bw.Write(ManufCode);
            bw.Write(DevTypeCode);
            // Enums are written as their numeric value cast to short, the same width Decode reads.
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

        internal bool Encode(NoahXmlWriter stream)
        {
            stream.Begin();
            // manufcode, devtypecode and signalfreq go through an overload with a true flag.
            // signallevel and the battery values are instead skipped here when they hold their
            // unset marker.
            stream.WriteElementString("manufcode", ManufCode, true);
            stream.WriteElementString("devtypecode", DevTypeCode, true);
            stream.WriteElementString("signaltype", SignalType.ToString(), false);
            stream.WriteElementString("signaloutput", SignalOutput.ToString(), false);
            if (SignalLevel != -32767)
                stream.WriteElementString("signallevel", SignalLevel / 10.0, 1);
            stream.WriteElementString("signalfreq", SignalFreq, true);
            stream.WriteElementString("batttype", BattType.ToString(), false);
            stream.WriteElementString("battpill", BattPill.ToString(), false);
            if (BattVoltage != 32769)
                stream.WriteElementString("battvoltage", BattVoltage, 3);
            if (BattImp != 32769)
                stream.WriteElementString("battimp", BattImp, 3);
            // Only 1 becomes yes. Zero, the -32767 marker and any other value become no, and
            // Decode turns these back into 1 or 0.
            stream.WriteElementString("usereceoupler", UseRECoupler == 1 ? "yes" : "no", false);
            // An Undefined measmode is left out, unlike the other enums, which are always written
            // by name.
            if (MeasMode != TMeasMode.Undefined)
                stream.WriteElementString("measmode", MeasMode.ToString(), false);
            stream.WriteElementString("measurement", Measurement.ToString(), false);
            foreach (var i in parseerrors)
                stream.WriteComment(i);
            // Passing true keeps the conditions element even when every field is unset.
            return stream.EndBegin(true);
        }

        internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
        {
            if (n == null)
                return;
            ManufCode = NoahXmlReader.getShortElement(n, "manufcode", nsmgr, -32767, 1);
            DevTypeCode = NoahXmlReader.getShortElement(n, "devtypecode", nsmgr, -32767, 1);
            // Enum elements are parsed from their name text, with the field's current value,
            // Undefined on a fresh object, passed first.
            Utils.Try2Parse<TSignalType>(SignalType, NoahXmlReader.getElementData(n, "signaltype", nsmgr), out SignalType);
            Utils.Try2Parse<TSignalOutput>(SignalOutput, NoahXmlReader.getElementData(n, "signaloutput", nsmgr), out SignalOutput);
            SignalLevel = NoahXmlReader.getShortElement(n, "signallevel", nsmgr, -32767, 10);
            SignalFreq = NoahXmlReader.getShortElement(n, "signalfreq", nsmgr, -32767, 1);
            Utils.Try2Parse<TBattType>(BattType, NoahXmlReader.getElementData(n, "batttype", nsmgr),out BattType);
            Utils.Try2Parse<TBattPill>(BattPill, NoahXmlReader.getElementData(n, "battpill", nsmgr), out BattPill);
            // Battery values are read with scale 1, and 32769 is used when the element is absent.
            BattVoltage = NoahXmlReader.getUShortElement(n, "battvoltage", nsmgr, 32769, 1);
            BattImp = NoahXmlReader.getUShortElement(n, "battimp", nsmgr, 32769, 1);
            UseRECoupler = NoahXmlReader.getBooleanElement(n,"usereceoupler", nsmgr, false) ? (short) 1 : (short) 0;
            Utils.Try2Parse<TMeasMode>(MeasMode, NoahXmlReader.getElementData(n, "measmode", nsmgr), out MeasMode);
            Utils.Try2Parse<TMeasurement>(Measurement, NoahXmlReader.getElementData(n, "measurement", nsmgr), out Measurement);
        }
    }
}

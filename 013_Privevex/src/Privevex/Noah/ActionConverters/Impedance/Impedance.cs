/*
 * Converts a nested record of test results between format 100 and format 500, and hands 500-to-501
 * and 501-to-500 requests to separate converters. Format 100 is a fixed layout of 16-bit fields
 * read by BlobReader and written by BlobWriter; format 500 is an XML document rooted at Imp100.
 * ConvertData picks the direction and drives Imped100, the root of nested record classes. Each
 * class pairs a binary Decode/Encode, whose call order is the byte layout, with an XML
 * Decode/Encode keyed by element names. Absent values hold the NoValue sentinel, and
 * DecodedDataFound and each XML Encode's bool result tell parents whether a section holds data.
 * Unit defaults sit in static fields shared by every decode.
 */
using Privevex.Noah.ActionConverters.Utility;
using log4net;
using NoahActionConverters.Impedance;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Privevex.Noah.ActionConverters.Impedance
{
    using static Utils;

    public class Impedance
    {
        /// <summary>
        /// Sentinel for an absent 16-bit value. Most fields start at it and are compared against it
        /// to decide what to write. Enum fields hold it through a cast, although none of the enums
        /// below has a member with this value.
        /// </summary>
        const short NoValue = -32767;

        static readonly ILog log = LogManager.GetLogger(typeof(Impedance));

        /// <summary>
        /// The xsi namespace declared on the root of the XML written from format 100.
        /// </summary>
        const string xmlnsPrefix500 = "xsi";
        /// <summary>
        /// Builds the attribute name xmlns:xsi. ConvertData writes it on the Imp100 root, and
        /// registers the same prefix and URI in the namespace manager it uses when reading.
        /// </summary>
        const string xsins500 = "xmlns:" + xmlnsPrefix500;
        const string xmlnsUrl500 = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// Public and mutable, and written into XML when a unit field holds NoValue. TComplUnit's
        /// binary Decode replaces it with each real unit it reads, so its value depends on every
        /// earlier decode in the process, not just the current record.
        /// </summary>
        public static short? DefaultArgumentUnitValue = (short)TUnit.CubicCentimetrer;
        /// <summary>
        /// Used by TGradient.Encode when the gradient unit is NoValue. Nothing in this file assigns
        /// it, so it stays DekaPascal unless code elsewhere changes it.
        /// </summary>
        public static short? DefaultGradientUnitValue = (short)TUnit.DekaPascal;

        /// <summary>
        /// Scales between stored integers and real quantities, with the unit picking the factor.
        /// CubicCentimetrer, MilliLiter and MilliMho use 100, Degree uses 10, and DekaPascal and
        /// any other value use 1.
        /// </summary>
        internal static class ImpedanceUtility
        {
            /// <summary>
            /// The int is copied into a double first, so the division is not integer division.
            /// Example: CubicCentimetrer with 150 gives 1.5, and Degree with 123 gives 12.3. The
            /// DekaPascal and default branches return the int unchanged.
            /// </summary>
            internal static double ConvertFrom100(TUnit unit, int val)
            {
                double ret = val;
                switch (unit)
                {
                    case TUnit.CubicCentimetrer: return ret / 100;
                    case TUnit.Degree:           return ret / 10;
                    case TUnit.DekaPascal:       return val;
                    case TUnit.MilliLiter:       return ret / 100;
                    case TUnit.MilliMho:         return ret / 100;
                    default:                     return val;
                }
            }
            /// <summary>
            /// Inverse of ConvertFrom100. The cast to int truncates toward zero, so
            /// CubicCentimetrer 0.999 becomes 99.9 and then 99, and Degree 12.34 becomes 123.4 and
            /// then 123.
            /// </summary>
            internal static int ConvertTo100(TUnit unit, double val)
            {
                switch (unit)
                {
                    case TUnit.CubicCentimetrer: return (int)(val * 100);
                    case TUnit.Degree:           return (int)(val * 10);
                    case TUnit.DekaPascal:       return (int)(val);
                    case TUnit.MilliLiter:       return (int)(val * 100);
                    case TUnit.MilliMho:         return (int)(val * 100);
                    default:                     return (int)(val);
                }
            }
        }

        /// <summary>
        /// Stored as a raw short in the blob and written to XML by member name under Res; a raw 4,
        /// for example, is written as B.
        /// </summary>
        public enum TTympResult : short
        {
            A = 1,
            AD = 2,
            AS = 3,
            B = 4,
            C = 5,
            D = 6,
            E = 7,
        }

        public enum TRecordMode : short
        {
            Compensated = 1,
            NonCompensated = 2,
        }

        public enum TSignalType : short
        {
            PureTone = 1,
            MultiTone = 2,
            NarrowBandNoise = 3,
            BroadBandNoise = 4,
            LowPassNoise = 5,
            HighPassNoise = 6,
        }

        public enum TSignalOutput : short
        {
            Ipsilateral = 1,
            Contralateral = 2,
        }

        /// <summary>
        /// Written by name as the Mode element of TImpMeasCond.
        /// </summary>
        public enum TRflxTestType : short
        {
            FixedLevel = 1,
            AutoThresholdSearch = 2,
            Sequence = 3,
            Multiplexed = 4,
            Reflex = 5,
            Decay = 6,
            Latency = 7,
        }

        /// <summary>
        /// Stored as raw shorts; XML carries the member name from ToString, so 3 is written as the
        /// text MilliMho. CubicCentimetrer is the initial DefaultArgumentUnitValue.
        /// </summary>
        public enum TUnit : short
        {
            CubicCentimetrer = 1,
            MilliLiter = 2,
            MilliMho = 3,
            Degree = 4,
            DekaPascal = 5,
        }

        /// <summary>
        /// Lets a parent ask whether a child holds real data. Parents OR their children's answers
        /// together, and Imped100.Encode skips any test whose answer is false.
        /// </summary>
        public interface IDecodeInfo
        {
            bool DecodedDataFound { get; }
        }

        /// <summary>
        /// A pair of shorts, 4 bytes in the blob, written to XML as Val1 and Val2. It is the value
        /// part of curve points, compliance sections and gradients.
        /// </summary>
        public class TComplVal : IDecodeInfo
        {
            public short ArgCompl1 = NoValue;
            public short ArgCompl2 = NoValue;

            /// <summary>
            /// Any messages here are emitted as XML comments after this record's elements; the
            /// other classes pass their own list by ref to Utils.TryParseEnumWithDefault.
            /// </summary>
            List<string> parseerrors = new List<string>();

            /// <summary>
            /// Set only by the binary Decode, and only ever to true; the XML Decode leaves it as it
            /// was.
            /// </summary>
            public bool DecodedDataFound { get; private set; }

            /// <summary>
            /// Maps both NoValue and 0 to 0, so a blob re-encoded after decoding carries 0 where
            /// the source held -32767. DecodedDataFound turns true if either value is non-zero.
            /// Example: reading -32767 then 57 gives ArgCompl1 0, ArgCompl2 57 and found true.
            /// </summary>
            internal void Decode(BlobReader br)
            {
                ArgCompl1 = br.ReadInt16();
                if (ArgCompl1 == NoValue || ArgCompl1 == 0)
                {
                    ArgCompl1 = 0;
                }
                else
                {
                    DecodedDataFound = true;
                }
                ArgCompl2 = br.ReadInt16();
                if (ArgCompl2 == NoValue || ArgCompl2 == 0)
                {
                    ArgCompl2 = 0;
                }
                else
                {
                    DecodedDataFound = true;
                }
            }
            /// <summary>
            /// Writes both shorts back in the order Decode read them.
            /// </summary>
            internal void Encode(BlobWriter bw)
            {
                bw.Write(ArgCompl1);
                bw.Write(ArgCompl2);
            }

            /// <summary>
            /// Writes each value that is not NoValue, including 0, but reports data only for
            /// non-zero values. After a binary Decode neither value can be NoValue, so both
            /// elements are always written then. Example: 0 and 57 write Val1 0 and Val2 57 and
            /// return true.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                if (ArgCompl1 != NoValue)
                {
                    if (ArgCompl1 != 0)
                    {
                        foundData = true;
                    }
                    stream.WriteElementString("Val1", ArgCompl1);
                }
                if (ArgCompl2 != NoValue)
                {
                    if (ArgCompl2 != 0)
                    {
                        foundData = true;
                    }
                    stream.WriteElementString("Val2", ArgCompl2);
                }
                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }
                return foundData;
            }

            /// <summary>
            /// A null node, as when the parent lacks this element, leaves both values untouched.
            /// Otherwise a missing Val1 or Val2 is read back with NoValue passed as the fallback.
            /// </summary>
            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                ArgCompl1 = NoahXmlReader.getShortElement(n, "Val1", nsmgr, NoValue);
                ArgCompl2 = NoahXmlReader.getShortElement(n, "Val2", nsmgr, NoValue);
            }
        }

        /// <summary>
        /// One curve sample: a pressure short followed by a TComplVal, 6 bytes in the blob, written
        /// to XML as a Point element holding Press and Compl.
        /// </summary>
        public class TComplPoint : IDecodeInfo
        {
            public short Pressure = NoValue;
            public TComplVal Compliance = new TComplVal();

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                // A point counts as data when its pressure is set or its values were non-zero in
                // the blob.
                get { return Pressure != NoValue || Compliance.DecodedDataFound; }
            }

            internal void Decode(BlobReader br)
            {
                Pressure = br.ReadInt16();
                Compliance.Decode(br);
            }
            internal void Encode(BlobWriter bw)
            {
                bw.Write(Pressure);
                Compliance.Encode(bw);
            }

            /// <summary>
            /// Writes nothing at all when Pressure is NoValue, so a point without a pressure is
            /// absent from the XML even if its values were set. Otherwise it always returns true,
            /// whatever the compliance values are.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                if (Pressure != NoValue)
                {
                    stream.WriteStartElement("Point");
                    foundData = true;
                    stream.WriteElementString("Press", Pressure);

                    stream.WriteStartElement("Compl");
                    Compliance.Encode(stream);
                    stream.WriteEndElement();

                    foreach (var s in parseerrors)
                    {
                        stream.WriteComment(s);
                    }

                    stream.WriteEndElement();
                }
                return foundData;
            }

            /// <summary>
            /// Compl is looked up under this Point node. If it is absent, Compliance.Decode
            /// receives null and keeps its current values.
            /// </summary>
            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                Pressure = NoahXmlReader.getShortElement(n, "Press", nsmgr, NoValue);
                Compliance.Decode(n.SelectSingleNode("Compl", nsmgr), nsmgr);
            }
        }

        /// <summary>
        /// A curve of 250 points plus a unit pair: 250 × 6 + 4 = 1504 bytes in the blob. Both
        /// fields are readonly and filled in the constructor, so Decode overwrites each slot in
        /// place rather than replacing it.
        /// </summary>
        public class TComplCrv : IDecodeInfo
        {
            public readonly TComplPoint[] ComplPoint;
            public readonly TComplUnit ComplUnit;

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                get
                {
                    var found = false;
                    // The unit pair counts too, so a curve whose only set data is its units still
                    // reports data.
                    found |= ComplPoint.Any(x => x.DecodedDataFound);
                    found |= ComplUnit.DecodedDataFound;
                    return found;
                }
            }

            public TComplCrv()
            {
                ComplPoint = new TComplPoint[250];
                for (int i = 0; i < ComplPoint.Length; i++)
                {
                    ComplPoint[i] = new TComplPoint();
                }
                ComplUnit = new TComplUnit();
            }

            internal void Decode(BlobReader br)
            {
                for (int i = 0; i < ComplPoint.Length; i++)
                {
                    ComplPoint[i].Decode(br);
                }
                ComplUnit.Decode(br);
            }
            internal void Encode(BlobWriter bw)
            {
                for (int i = 0; i < ComplPoint.Length; i++)
                {
                    ComplPoint[i].Encode(bw);
                }
                ComplUnit.Encode(bw);
            }

            /// <summary>
            /// When DecodedDataFound is false only index 0 is visited; otherwise all 250 points
            /// are. Each point is bracketed by stream.Begin and stream.EndBegin, and the value
            /// EndBegin returns decides foundData. If no bracket reported data,
            /// ComplPoint[0].Encode runs once more outside any bracket; by TComplPoint.Encode, that
            /// writes something only when point 0 has a pressure.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                // Example: a curve with a set unit but no point data has DecodedDataFound true, so
                // all 250 slots are visited, and each without a pressure writes nothing.
                int count = DecodedDataFound ? ComplPoint.Length : 1;
                for (int i = 0; i < count; i++)
                {
                    stream.Begin();
                    bool foundPoint = false;
                    if (ComplPoint[i].Encode(stream))
                    {
                        foundPoint = true;
                    }
                    if (stream.EndBegin(foundPoint))
                    {
                        foundData = true;
                    }
                }
                if (!foundData)
                {
                    ComplPoint[0].Encode(stream);
                }

                // CUnit is always written here, with DefaultArgumentUnitValue standing in for
                // missing units.
                ComplUnit.Encode(stream);

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }
                return foundData;
            }

            /// <summary>
            /// Point nodes fill slots 0, 1, 2 and so on in document order, and slots without a node
            /// keep their previous values. The array holds 250 points, so at most 250 Point nodes
            /// fit.
            /// </summary>
            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                var nl = n.SelectNodes("Point", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode nn in nl)
                    {
                        ComplPoint[cnt++].Decode(nn, nsmgr);
                    }
                }
                ComplUnit.Decode(n.SelectSingleNode("CUnit", nsmgr), nsmgr);
            }
        }

        /// <summary>
        /// Two unit shorts, 4 bytes in the blob, written as a CUnit element with Unit1 and Unit2.
        /// It is shared by curves, reflex curves and compliance sections.
        /// </summary>
        public class TComplUnit : IDecodeInfo
        {
            public TUnit ArgUnit1 = (TUnit)NoValue;
            public TUnit ArgUnit2 = (TUnit)NoValue;

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                // True when either unit is not NoValue.
                get { return ArgUnit1 != (TUnit)NoValue || ArgUnit2 != (TUnit)NoValue; }
            }

            /// <summary>
            /// Each raw short goes through TryParseEnumWithDefault with NoValue as fallback, this
            /// record's error list and the current shared default. Every unit that ends up other
            /// than NoValue becomes the new DefaultArgumentUnitValue. So if Unit1 reads MilliMho,
            /// Unit2 is parsed with MilliMho as the default, and so is every later TComplUnit
            /// decoded anywhere.
            /// </summary>
            internal void Decode(BlobReader br)
            {
                ArgUnit1 = Utils.TryParseEnumWithDefault<TUnit>(br.ReadInt16(), (TUnit)NoValue, ref parseerrors, DefaultArgumentUnitValue);
                if (ArgUnit1 != (TUnit)NoValue)
                {
                    DefaultArgumentUnitValue = (short)ArgUnit1;
                }
                ArgUnit2 = Utils.TryParseEnumWithDefault<TUnit>(br.ReadInt16(), (TUnit)NoValue, ref parseerrors, DefaultArgumentUnitValue);
                if (ArgUnit2 != (TUnit)NoValue)
                {
                    DefaultArgumentUnitValue = (short)ArgUnit2;
                }
            }
            /// <summary>
            /// Writes the enum values as raw shorts, so NoValue units are written back as -32767.
            /// </summary>
            internal void Encode(BlobWriter bw)
            {
                bw.Write((short)ArgUnit1);
                bw.Write((short)ArgUnit2);
            }

            /// <summary>
            /// Always writes CUnit with both children. A NoValue unit is written as the name of
            /// DefaultArgumentUnitValue, for example CubicCentimetrer if no decode has changed it.
            /// Only real units make the result true.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                stream.WriteStartElement("CUnit");

                if (ArgUnit1 != (TUnit)NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("Unit1", ArgUnit1.ToString());
                }
                else
                {
                    stream.WriteElementString("Unit1", ((TUnit)DefaultArgumentUnitValue).ToString());
                }

                if (ArgUnit2 != (TUnit)NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("Unit2", ArgUnit2.ToString());
                }
                else
                {
                    stream.WriteElementString("Unit2", ((TUnit)DefaultArgumentUnitValue).ToString());
                }

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                stream.WriteEndElement();

                return foundData;
            }

            /// <summary>
            /// Try2Parse receives the current unit and the element text, and the out argument
            /// replaces the field; unlike the binary path, the shared default is not updated here.
            /// </summary>
            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }

                Utils.Try2Parse(ArgUnit1, NoahXmlReader.getElementData(n, "Unit1", nsmgr), out ArgUnit1);
                Utils.Try2Parse(ArgUnit2, NoahXmlReader.getElementData(n, "Unit2", nsmgr), out ArgUnit2);
            }
        }

        /// <summary>
        /// A value pair followed by a unit pair, 8 bytes in the blob; in XML, a Compl element
        /// followed by a sibling CUnit.
        /// </summary>
        public class TCompliance : IDecodeInfo
        {
            public TComplVal ComplVal = new TComplVal();
            public TComplUnit ComplUnit = new TComplUnit();

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                // Only the value pair decides; a set unit on its own does not make this section
                // count.
                get
                {
                    var found = false;
                    found |= ComplVal.DecodedDataFound;
                    return found;
                }
            }

            internal void Decode(BlobReader br)
            {
                ComplVal.Decode(br);
                ComplUnit.Decode(br);
            }
            internal void Encode(BlobWriter bw)
            {
                ComplVal.Encode(bw);
                ComplUnit.Encode(bw);
            }

            /// <summary>
            /// Compl is bracketed by Begin and EndBegin, which receives whether the values were
            /// non-zero, and that bracket's result seeds foundData. CUnit is then written outside
            /// the bracket, and a real unit there also sets foundData.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                bool foundPartial = false;
                stream.Begin();
                stream.WriteStartElement("Compl");

                if (ComplVal.Encode(stream))
                {
                    foundPartial = true;
                }

                stream.WriteEndElement();
                foundData = stream.EndBegin(foundPartial);

                if (ComplUnit.Encode(stream))
                {
                    foundData = true;
                }

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                return foundData;
            }

            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                ComplVal.Decode(n.SelectSingleNode("Compl", nsmgr), nsmgr);
                ComplUnit.Decode(n.SelectSingleNode("CUnit", nsmgr), nsmgr);
            }
        }

        /// <summary>
        /// A value pair followed by one unit short, 6 bytes in the blob; in XML, a Gradient element
        /// followed by a sibling Unit.
        /// </summary>
        public class TGradient : IDecodeInfo
        {
            public TComplVal GradientVal = new TComplVal();
            public TUnit GradientUnit = (TUnit)NoValue;

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                get
                {
                    var found = false;
                    found |= GradientVal.DecodedDataFound;
                    found |= GradientUnit != (TUnit)NoValue;
                    return found;
                }
            }

            internal void Decode(BlobReader br)
            {
                GradientVal.Decode(br);
                // Passes no default to TryParseEnumWithDefault and leaves the shared unit defaults
                // alone, unlike TComplUnit.
                GradientUnit = Utils.TryParseEnumWithDefault<TUnit>(br.ReadInt16(), (TUnit)NoValue, ref parseerrors);
            }
            internal void Encode(BlobWriter bw)
            {
                GradientVal.Encode(bw);
                bw.Write((short)GradientUnit);
            }

            /// <summary>
            /// The result rests on the value pair alone; the unit, real or default, is written but
            /// never sets foundData.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                stream.WriteStartElement("Gradient");

                if (GradientVal.Encode(stream))
                {
                    foundData = true;
                }

                stream.WriteEndElement();

                if (GradientUnit != (TUnit)NoValue)
                {
                    stream.WriteElementString("Unit", GradientUnit.ToString());
                }
                else
                {
                    // A NoValue unit is written as the name of DefaultGradientUnitValue,
                    // DekaPascal unless changed elsewhere.
                    stream.WriteElementString("Unit", ((TUnit)DefaultGradientUnitValue).ToString());
                }

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                return foundData;
            }

            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }

                GradientVal.Decode(n.SelectSingleNode("Gradient", nsmgr), nsmgr);
                Utils.Try2Parse(GradientUnit, NoahXmlReader.getElementData(n, "Unit", nsmgr), out GradientUnit);
            }
        }

        /// <summary>
        /// One test record: curve, two compliance sections, gradient, three shorts and conditions.
        /// That is 1504 + 8 + 8 + 6 + 2 + 2 + 2 + 6 = 1538 bytes.
        /// </summary>
        public class TTympTest : IDecodeInfo
        {
            public TComplCrv ComplCrv = new TComplCrv();
            public TCompliance MaxCompl = new TCompliance();
            public TCompliance CanalVolume = new TCompliance();
            public TGradient Gradient = new TGradient();
            public short Pressure = NoValue;
            public short ResFreq = NoValue;
            public TTympResult Result = (TTympResult)NoValue;
            public TTyMeassCond MeasCond = new TTyMeassCond();

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                get
                {
                    var found = false;
                    found |= ComplCrv.DecodedDataFound;
                    found |= MaxCompl.DecodedDataFound;
                    found |= CanalVolume.DecodedDataFound;
                    found |= Gradient.DecodedDataFound;
                    found |= Pressure != NoValue;
                    found |= ResFreq != NoValue;
                    found |= Result != (TTympResult)NoValue;
                    found |= MeasCond.DecodedDataFound;
                    return found;
                }
            }

            /// <summary>
            /// This field order is the byte layout. Encode(BlobWriter) must keep the same order, or
            /// every later field and test shifts.
            /// </summary>
            internal void Decode(BlobReader br)
            {
                ComplCrv.Decode(br);
                MaxCompl.Decode(br);
                CanalVolume.Decode(br);
                Gradient.Decode(br);
                Pressure = br.ReadInt16();
                ResFreq = br.ReadInt16();
                Result = Utils.TryParseEnumWithDefault<TTympResult>(br.ReadInt16(), (TTympResult)NoValue, ref parseerrors);
                MeasCond.Decode(br);
            }
            internal void Encode(BlobWriter bw)
            {
                ComplCrv.Encode(bw);
                MaxCompl.Encode(bw);
                CanalVolume.Encode(bw);
                Gradient.Encode(bw);
                bw.Write(Pressure);
                bw.Write(ResFreq);
                bw.Write((short)Result);
                MeasCond.Encode(bw);
            }

            /// <summary>
            /// Everything sits in one Result element inside an outer bracket, and the bracket's
            /// verdict is the return value. Only the curve and MCompl feed that verdict. CCompl and
            /// Grad each get their own inner bracket whose result is discarded, and pressure,
            /// frequency, result and conditions never affect it.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                bool foundMinor = false;

                stream.Begin();
                stream.WriteStartElement("Result");

                stream.WriteStartElement("C");
                if (ComplCrv.Encode(stream))
                {
                    foundData = true;
                }
                stream.WriteEndElement();

                stream.WriteStartElement("MCompl");
                if (MaxCompl.Encode(stream))
                {
                    foundData = true;
                }
                stream.WriteEndElement();

                stream.Begin();
                foundMinor = false;
                stream.WriteStartElement("CCompl");
                if (CanalVolume.Encode(stream))
                {
                    foundMinor = true;
                }
                stream.WriteEndElement();
                stream.EndBegin(foundMinor);

                stream.Begin();
                foundMinor = false;
                stream.WriteStartElement("Grad");
                if (Gradient.Encode(stream))
                {
                    foundMinor = true;
                }
                stream.WriteEndElement();
                stream.EndBegin(foundMinor);

                stream.WriteElementString("Press", Pressure, true);
                stream.WriteElementString("ResFreq", ResFreq, true);
                // Res appears only when a result was read, and it is written by enum name, so a
                // raw 4 becomes B.
                if (Result != (TTympResult)NoValue)
                {
                    stream.WriteElementString("Res", Result.ToString());
                }

                stream.WriteStartElement("MeasCond");
                MeasCond.Encode(stream);
                stream.WriteEndElement();

                stream.WriteEndElement();
                // Parse-error comments follow the closing Result tag but come before the outer
                // bracket is closed.
                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }
                foundData = stream.EndBegin(foundData);

                return foundData;
            }

            /// <summary>
            /// Each child looks up its own element under this Result node. Children whose element
            /// is missing keep their values.
            /// </summary>
            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }

                ComplCrv.Decode(n.SelectSingleNode("C", nsmgr), nsmgr);
                MaxCompl.Decode(n.SelectSingleNode("MCompl", nsmgr), nsmgr);
                CanalVolume.Decode(n.SelectSingleNode("CCompl", nsmgr), nsmgr);
                Gradient.Decode(n.SelectSingleNode("Grad", nsmgr), nsmgr);
                Pressure = NoahXmlReader.getShortElement(n, "Press", nsmgr, NoValue);
                ResFreq = NoahXmlReader.getShortElement(n, "ResFreq", nsmgr, NoValue);
                Utils.Try2Parse(Result, NoahXmlReader.getElementData(n, "Res", nsmgr), out Result);
                MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);
            }
        }

        /// <summary>
        /// Three shorts, 6 bytes in the blob, written to XML as Sweep, Mode and PrbFreq.
        /// </summary>
        public class TTyMeassCond : IDecodeInfo
        {
            public short SweepSpeed = NoValue;
            public TRecordMode RecordMode = (TRecordMode)NoValue;
            public short ProbeFreq = NoValue;

            List<string> parseerrors = new List<string>();

            /// <summary>
            /// Records whether ProbeFreq came from the blob rather than the 226 substitute, so the
            /// substitute alone does not mark the section as data. Only the binary Decode sets it.
            /// </summary>
            bool _probeFreqFound = false;

            public bool DecodedDataFound
            {
                get
                {
                    return SweepSpeed != NoValue ||
                        RecordMode != (TRecordMode)NoValue ||
                        _probeFreqFound;
                }
            }

            /// <summary>
            /// A stored NoValue probe frequency becomes 226, so re-encoding writes 226 where the
            /// source held NoValue.
            /// </summary>
            internal void Decode(BlobReader br)
            {
                SweepSpeed = br.ReadInt16();
                RecordMode = Utils.TryParseEnumWithDefault<TRecordMode>(br.ReadInt16(), (TRecordMode)NoValue, ref parseerrors);
                ProbeFreq = br.ReadInt16();
                if (ProbeFreq == NoValue)
                {
                    ProbeFreq = 226;
                }
                else
                {
                    _probeFreqFound = true;
                }
            }
            internal void Encode(BlobWriter bw)
            {
                bw.Write(SweepSpeed);
                bw.Write((short)RecordMode);
                bw.Write(ProbeFreq);
            }

            /// <summary>
            /// Sweep is always written, as NoValue when unset, and Mode falls back to Compensated;
            /// neither fallback counts as data. PrbFreq is written and sets foundData whenever it
            /// is not NoValue. After a binary Decode that is always the case, even when the value
            /// is the 226 substitute.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;

                if (SweepSpeed != NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("Sweep", SweepSpeed);
                }
                else
                {
                    stream.WriteElementString("Sweep", NoValue);
                }

                if (RecordMode != (TRecordMode)NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("Mode", RecordMode.ToString());
                }
                else
                {
                    stream.WriteElementString("Mode", TRecordMode.Compensated.ToString());
                }

                if (ProbeFreq != NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("PrbFreq", ProbeFreq);
                }

                return foundData;
            }

            /// <summary>
            /// Missing Sweep and PrbFreq become NoValue. The 226 substitute applies only on the
            /// blob path.
            /// </summary>
            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                SweepSpeed = NoahXmlReader.getShortElement(n, "Sweep", nsmgr, NoValue);
                Utils.Try2Parse(RecordMode, NoahXmlReader.getElementData(n, "Mode", nsmgr), out RecordMode);
                ProbeFreq = NoahXmlReader.getShortElement(n, "PrbFreq", nsmgr, NoValue);
            }
        }

        /// <summary>
        /// Three curves, three pressures, a compliance section and conditions: 3 × 1504 + 3 × 2 + 8
        /// + 6 = 4532 bytes in the blob.
        /// </summary>
        public class TEtfIntactTest : IDecodeInfo
        {
            public TComplCrv[] ComplCrv = new TComplCrv[3];
            public short[] Pressure = new short[3];
            public TCompliance CanalVolume = new TCompliance();
            public TTyMeassCond MeasCond = new TTyMeassCond();

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                get
                {
                    var found = false;
                    found |= ComplCrv.Any(x => x.DecodedDataFound);
                    found |= Pressure.Any(x => x != NoValue);
                    found |= CanalVolume.DecodedDataFound;
                    found |= MeasCond.DecodedDataFound;
                    return found;
                }
            }

            /// <summary>
            /// Pressures start at NoValue because a new short array holds zeros, which
            /// DecodedDataFound would otherwise count as data.
            /// </summary>
            public TEtfIntactTest()
            {
                for (int i = 0; i < ComplCrv.Length; i++)
                {
                    ComplCrv[i] = new TComplCrv();
                }
                for (int i = 0; i < Pressure.Length; i++)
                {
                    Pressure[i] = NoValue;
                }
            }

            internal void Decode(BlobReader br)
            {
                for (int i = 0; i < ComplCrv.Length; i++)
                {
                    ComplCrv[i].Decode(br);
                }
                for (int i = 0; i < Pressure.Length; i++)
                {
                    Pressure[i] = br.ReadInt16();
                }
                CanalVolume.Decode(br);
                MeasCond.Decode(br);
            }
            internal void Encode(BlobWriter bw)
            {
                for (int i = 0; i < ComplCrv.Length; i++)
                {
                    ComplCrv[i].Encode(bw);
                }
                for (int i = 0; i < Pressure.Length; i++)
                {
                    bw.Write(Pressure[i]);
                }
                CanalVolume.Encode(bw);
                MeasCond.Encode(bw);
            }

            /// <summary>
            /// Curves are written as c elements. Because foundData never goes back to false, the
            /// loop can stop early only after the first curve, and only when that curve had no
            /// data. Pressures, Compl and MeasCond follow only when some curve had data or
            /// Definitions.bDontStripUnusedData is set. The outer bracket then receives foundData,
            /// and its result is returned.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                stream.Begin();

                stream.WriteStartElement("Intact1000Hz");

                for (int i = 0; i < ComplCrv.Length; i++)
                {
                    stream.WriteStartElement("c");
                    if (ComplCrv[i].Encode(stream))
                    {
                        foundData = true;
                    }
                    stream.WriteEndElement();

                    if (!foundData)
                    {
                        break;
                    }
                }

                if (foundData || Definitions.bDontStripUnusedData)
                {
                    for (int i = 0; i < Pressure.Length; i++)
                    {
                        // Three Press elements in array order, which Decode reads back by
                        // position.
                        stream.WriteElementString("Press", Pressure[i], true);
                    }

                    stream.WriteStartElement("Compl");
                    CanalVolume.Encode(stream);
                    stream.WriteEndElement();

                    stream.WriteStartElement("MeasCond");
                    MeasCond.Encode(stream);
                    stream.WriteEndElement();
                }

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                stream.WriteEndElement();

                return stream.EndBegin(foundData);
            }

            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }

                // At most three c nodes and three Press nodes fit the arrays. Slots without a
                // matching node keep their earlier values.
                var nl = n.SelectNodes("c", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode nn in nl)
                    {
                        ComplCrv[cnt++].Decode(nn, nsmgr);
                    }
                }

                nl = n.SelectNodes("Press", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode nn in nl)
                    {
                        Pressure[cnt++] = NoahXmlReader.getShortElement(nn, null, nsmgr, NoValue);
                    }
                }

                CanalVolume.Decode(n.SelectSingleNode("Compl", nsmgr), nsmgr);
                MeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);
            }
        }

        /// <summary>
        /// A time short then a pressure short, 4 bytes in the blob. Time is scaled by 100 in XML.
        /// </summary>
        public class TPressurePoint : IDecodeInfo
        {
            public short Time = NoValue;
            public short Pressure = NoValue;

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                get { return Time != NoValue || Pressure != NoValue; }
            }

            internal void Decode(BlobReader br)
            {
                Time = br.ReadInt16();
                Pressure = br.ReadInt16();
            }
            internal void Encode(BlobWriter bw)
            {
                bw.Write(Time);
                bw.Write(Pressure);
            }

            /// <summary>
            /// A zero or NoValue Time is written as 0 and does not count as data. Otherwise it is
            /// divided by 100, so 150 is written as 1.5 with the extra argument 2. Press is always
            /// written, and the result depends on Time alone.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                stream.WriteStartElement("Point");

                if (Time != NoValue && Time != 0)
                {
                    foundData = true;
                    stream.WriteElementString("Time", Time / 100.0, 2);
                }
                else
                {
                    stream.WriteElementString("Time", 0, false);
                }
                stream.WriteElementString("Press", Pressure, true);

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                stream.WriteEndElement();

                return foundData;
            }

            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                // The extra 100 pairs with the division by 100.0 in Encode.
                Time = NoahXmlReader.getShortElement(n, "Time", nsmgr, NoValue, 100);
                Pressure = NoahXmlReader.getShortElement(n, "Press", nsmgr, NoValue);
            }
        }

        /// <summary>
        /// 200 time/pressure points, three open and three close shorts, and a trailing TimeBase.
        /// That is 800 + 6 + 6 + 2 = 814 bytes when TimeBase is present.
        /// </summary>
        public class TEtfPerfTest : IDecodeInfo
        {
            public TPressurePoint[] PressurePoint = new TPressurePoint[200];
            public short[] OpenPoint = new short[3];
            public short[] ClosePoint = new short[3];
            public short TimeBase;

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                get
                {
                    var found = false;
                    found |= PressurePoint.Any(x => x.DecodedDataFound);
                    found |= OpenPoint.Any(x => x != NoValue);
                    found |= ClosePoint.Any(x => x != NoValue);
                    // TimeBase counts only when it is neither NoValue nor 0, since 0 is both its
                    // initial value and the value used when it is missing.
                    found |= TimeBase != NoValue && TimeBase != 0;
                    return found;
                }
            }

            /// <summary>
            /// Open and close points start at NoValue because a new short array holds zeros, which
            /// DecodedDataFound would read as data.
            /// </summary>
            public TEtfPerfTest()
            {
                for (int i = 0; i < PressurePoint.Length; i++)
                {
                    PressurePoint[i] = new TPressurePoint();
                }
                for (int i = 0; i < OpenPoint.Length; i++)
                {
                    OpenPoint[i] = NoValue;
                }
                for (int i = 0; i < ClosePoint.Length; i++)
                {
                    ClosePoint[i] = NoValue;
                }
                TimeBase = 0;
            }

            internal void Decode(BlobReader br)
            {
                for (int i = 0; i < PressurePoint.Length; i++)
                {
                    PressurePoint[i].Decode(br);
                }
                for (int i = 0; i < OpenPoint.Length; i++)
                {
                    OpenPoint[i] = br.ReadInt16();
                }
                for (int i = 0; i < ClosePoint.Length; i++)
                {
                    ClosePoint[i] = br.ReadInt16();
                }
                // TimeBase is read only if bytes remain, and a blob ending after the close points
                // gives 0. This test is the last fixed record Imped100 decodes, so if extension
                // bytes follow, their first two are read here as TimeBase.
                if (br.BaseStream.Position < br.BaseStream.Length)
                {
                    TimeBase = br.ReadInt16();
                }
                else
                {
                    TimeBase = 0;
                }
            }

            internal void Encode(BlobWriter bw)
            {
                for (int i = 0; i < PressurePoint.Length; i++)
                {
                    PressurePoint[i].Encode(bw);
                }
                for (int i = 0; i < OpenPoint.Length; i++)
                {
                    bw.Write(OpenPoint[i]);
                }
                for (int i = 0; i < ClosePoint.Length; i++)
                {
                    bw.Write(ClosePoint[i]);
                }
                // TimeBase is always written. A blob read without it therefore grows by two bytes
                // on re-encoding, for example from 22694 to 22696.
                bw.Write(TimeBase);
            }

            /// <summary>
            /// Each point is bracketed, and the loop stops at the first point whose Encode reports
            /// no data, meaning its Time is 0 or NoValue, so later points are not written. If no
            /// point had data, point 0 is encoded once more outside a bracket, and
            /// TPressurePoint.Encode always emits a Point element.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;

                stream.WriteStartElement("PerfTest");

                for (int i = 0; i < PressurePoint.Length; i++)
                {
                    stream.Begin();

                    var foundPoint = false;
                    if (PressurePoint[i].Encode(stream))
                    {
                        foundPoint = true;
                    }
                    if (stream.EndBegin(foundPoint))
                    {
                        foundData = true;
                    }

                    if (!foundPoint)
                    {
                        break;
                    }
                }

                if (!foundData)
                {
                    PressurePoint[0].Encode(stream);
                }

                // Open and Close are written for all three slots, set or not, and do not affect
                // foundData.
                for (int i = 0; i < OpenPoint.Length; i++)
                {
                    stream.WriteElementString("Open", OpenPoint[i], true);
                }
                for (int i = 0; i < ClosePoint.Length; i++)
                {
                    stream.WriteElementString("Close", ClosePoint[i], true);
                }

                // A set TimeBase such as 250 is written as 2.5 and counts as data; otherwise 0 is
                // written.
                if (TimeBase != NoValue && TimeBase != 0)
                {
                    foundData = true;
                    stream.WriteElementString("TimeBase", TimeBase / 100.0, 2);
                }
                else
                {
                    stream.WriteElementString("TimeBase", 0, false);
                }

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                stream.WriteEndElement();

                return foundData;
            }

            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }

                var nl = n.SelectNodes("Point", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode nn in nl)
                    {
                        PressurePoint[cnt++].Decode(nn, nsmgr);
                    }
                }

                nl = n.SelectNodes("Open", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode nn in nl)
                    {
                        OpenPoint[cnt++] = NoahXmlReader.getShortElement(nn, null, nsmgr, NoValue);
                    }
                }

                nl = n.SelectNodes("Close", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode nn in nl)
                    {
                        ClosePoint[cnt++] = NoahXmlReader.getShortElement(nn, null, nsmgr, NoValue);
                    }
                }

                // A missing TimeBase falls back to 0 rather than NoValue, matching the blob path.
                TimeBase = NoahXmlReader.getShortElement(n, "TimeBase", nsmgr, 0, 100);
            }
        }

        /// <summary>
        /// Seven shorts followed by a compliance section: 7 × 2 + 8 = 22 bytes, read and written in
        /// declaration order.
        /// </summary>
        public class TImpMeasCond : IDecodeInfo
        {
            public short SignalLevel = NoValue;
            public TSignalType SignalType = (TSignalType)NoValue;
            public TSignalOutput SignalOutput = (TSignalOutput)NoValue;
            public short Frequency = NoValue;
            public short Pressure = NoValue;
            public short ProbeFreq = NoValue;
            public TRflxTestType TestType = (TRflxTestType)NoValue;
            public TCompliance CanalVol = new TCompliance();

            List<string> parseerrors = new List<string>();

            /// <summary>
            /// Tracks whether ProbeFreq was really stored, as in TTyMeassCond, so the 226
            /// substitute does not count as data.
            /// </summary>
            bool _probeFreqFound = false;

            public bool DecodedDataFound
            {
                get
                {
                    return SignalLevel != NoValue ||
                        SignalType != (TSignalType)NoValue ||
                        SignalOutput != (TSignalOutput)NoValue ||
                        Frequency != NoValue ||
                        Pressure != NoValue ||
                        _probeFreqFound ||
                        TestType != (TRflxTestType)NoValue ||
                        CanalVol.DecodedDataFound;
                }
            }

            internal void Decode(BlobReader br)
            {
                SignalLevel = br.ReadInt16();
                SignalType = Utils.TryParseEnumWithDefault<TSignalType>(br.ReadInt16(), (TSignalType)NoValue, ref parseerrors);
                SignalOutput = Utils.TryParseEnumWithDefault<TSignalOutput>(br.ReadInt16(), (TSignalOutput)NoValue, ref parseerrors);
                Frequency = br.ReadInt16();
                Pressure = br.ReadInt16();
                ProbeFreq = br.ReadInt16();
                // A NoValue probe frequency becomes 226, and re-encoding the blob then writes 226.
                if (ProbeFreq == NoValue)
                {
                    ProbeFreq = 226;
                }
                else
                {
                    _probeFreqFound = true;
                }
                TestType = Utils.TryParseEnumWithDefault<TRflxTestType>(br.ReadInt16(), (TRflxTestType)NoValue, ref parseerrors);
                CanalVol.Decode(br);
            }
            internal void Encode(BlobWriter bw)
            {
                bw.Write(SignalLevel);
                bw.Write((short)SignalType);
                bw.Write((short)SignalOutput);
                bw.Write(Frequency);
                bw.Write(Pressure);
                bw.Write(ProbeFreq);
                bw.Write((short)TestType);
                CanalVol.Encode(bw);
            }

            /// <summary>
            /// Signal is divided by 10, so 655 is written as 65.5 with the extra argument 1. Press
            /// is always written, as NoValue when unset; the other values are written only when
            /// set. Compl is opened before CanalVol and closed after the parse-error comments, so
            /// those comments end up inside Compl.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;

                if (SignalLevel != NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("Signal", SignalLevel / 10.0, 1);
                }

                if (SignalType != (TSignalType)NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("SigType", SignalType.ToString());
                }

                if (SignalOutput != (TSignalOutput)NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("SigOut", SignalOutput.ToString());
                }

                if (Frequency != NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("Freq", Frequency);
                }

                if (Pressure != NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("Press", Pressure);
                }
                else
                {
                    stream.WriteElementString("Press", NoValue);
                }

                if (ProbeFreq != NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("PrbFreq", ProbeFreq);
                }

                if (TestType != (TRflxTestType)NoValue)
                {
                    foundData = true;
                    stream.WriteElementString("Mode", TestType.ToString());
                }

                stream.WriteStartElement("Compl");
                if (CanalVol.Encode(stream))
                {
                    foundData = true;
                }

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                stream.WriteEndElement();

                return foundData;
            }

            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                // The extra 10 pairs with the division by 10.0 in Encode.
                SignalLevel = NoahXmlReader.getShortElement(n, "Signal", nsmgr, NoValue, 10);
                Utils.Try2Parse(SignalType, NoahXmlReader.getElementData(n, "SigType", nsmgr), out SignalType);
                Utils.Try2Parse(SignalOutput, NoahXmlReader.getElementData(n, "SigOut", nsmgr), out SignalOutput);
                Frequency = NoahXmlReader.getShortElement(n, "Freq", nsmgr, NoValue);
                Pressure = NoahXmlReader.getShortElement(n, "Press", nsmgr, NoValue);
                ProbeFreq = NoahXmlReader.getShortElement(n, "PrbFreq", nsmgr, NoValue);
                Utils.Try2Parse(TestType, NoahXmlReader.getElementData(n, "Mode", nsmgr), out TestType);
                CanalVol.Decode(n.SelectSingleNode("Compl", nsmgr), nsmgr);
            }
        }

        /// <summary>
        /// A time short and a value pair, 6 bytes in the blob. Time is scaled by 1000 in XML.
        /// </summary>
        public class TReflexPoint : IDecodeInfo
        {
            public short Time = NoValue;
            public TComplVal Compliance = new TComplVal();

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                get { return Time != NoValue || Compliance.DecodedDataFound; }
            }

            internal void Decode(BlobReader br)
            {
                Time = br.ReadInt16();
                Compliance.Decode(br);
            }
            internal void Encode(BlobWriter bw)
            {
                bw.Write(Time);
                Compliance.Encode(bw);
            }

            /// <summary>
            /// A Time of 0 or NoValue is written as 0 and does not count as data; otherwise 1250,
            /// for example, is written as 1.25 with the extra argument 3. Compl is bracketed, but
            /// that bracket's verdict is dropped, so the result rests on Time alone.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                stream.WriteStartElement("Point");

                if (Time != NoValue && Time != 0)
                {
                    foundData = true;
                    stream.WriteElementString("Time", Time / 1000.0, 3);
                }
                else
                {
                    stream.WriteElementString("Time", 0, false);
                }

                stream.Begin();

                stream.WriteStartElement("Compl");
                var foundPartial = false;
                if (Compliance.Encode(stream))
                {
                    foundPartial = true;
                }
                stream.WriteEndElement();
                stream.EndBegin(foundPartial);

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                stream.WriteEndElement();

                return foundData;
            }

            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                Time = NoahXmlReader.getShortElement(n, "Time", nsmgr, NoValue, 1000);
                Compliance.Decode(n.SelectSingleNode("Compl", nsmgr), nsmgr);
            }
        }

        /// <summary>
        /// 128 reflex points plus a unit pair: 128 × 6 + 4 = 772 bytes in the blob.
        /// </summary>
        public class TReflexCrv : IDecodeInfo
        {
            public TReflexPoint[] ReflexPoint;
            public TComplUnit ComplUnit;

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                get
                {
                    var found = false;
                    found |= ReflexPoint.Any(x => x.DecodedDataFound);
                    found |= ComplUnit.DecodedDataFound;
                    return found;
                }
            }

            public TReflexCrv()
            {
                ReflexPoint = new TReflexPoint[128];
                for (int i = 0; i < ReflexPoint.Length; i++)
                {
                    ReflexPoint[i] = new TReflexPoint();
                }
                ComplUnit = new TComplUnit();
            }

            internal void Decode(BlobReader br)
            {
                for (int i = 0; i < ReflexPoint.Length; i++)
                {
                    ReflexPoint[i].Decode(br);
                }
                ComplUnit.Decode(br);
            }
            internal void Encode(BlobWriter bw)
            {
                for (int i = 0; i < ReflexPoint.Length; i++)
                {
                    ReflexPoint[i].Encode(bw);
                }
                ComplUnit.Encode(bw);
            }

            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;

                stream.WriteStartElement("CCurve");
                // Stops at the first point whose Time is NoValue. A stored 0 does not stop the
                // loop; it writes a point that reports no data.
                for (int i = 0; i < ReflexPoint.Length && ReflexPoint[i].Time != NoValue; i++)
                {
                    var foundPartial = false;
                    stream.Begin();
                    if (ReflexPoint[i].Encode(stream))
                    {
                        foundPartial = true;
                    }
                    if (stream.EndBegin(foundPartial))
                    {
                        foundData = true;
                    }
                }
                // If no bracket reported data, point 0 is encoded again outside a bracket, and
                // TReflexPoint.Encode always emits a Point element.
                if (!foundData)
                {
                    ReflexPoint[0].Encode(stream);
                }

                // CUnit is written only when a unit is set, unlike TComplCrv, which always writes
                // it.
                if (ComplUnit.DecodedDataFound)
                {
                    ComplUnit.Encode(stream);
                }

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                stream.WriteEndElement();
                return foundData;
            }

            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                // At most 128 Point nodes fit. Slots without a node keep their values.
                var nl = n.SelectNodes("Point", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode nn in nl)
                    {
                        ReflexPoint[cnt++].Decode(nn, nsmgr);
                    }
                }

                ComplUnit.Decode(n.SelectSingleNode("CUnit", nsmgr), nsmgr);
            }
        }

        /// <summary>
        /// A reflex curve, one result short and conditions: 772 + 2 + 22 = 796 bytes in the blob.
        /// </summary>
        public class TReflexTest : IDecodeInfo
        {
            public TReflexCrv ReflexCrv = new TReflexCrv();
            public short Result = NoValue;
            public TImpMeasCond ImpMeasCond = new TImpMeasCond();

            List<string> parseerrors = new List<string>();

            public bool DecodedDataFound
            {
                get
                {
                    var found = false;
                    found |= ReflexCrv.DecodedDataFound;
                    found |= Result != NoValue;
                    found |= ImpMeasCond.DecodedDataFound;
                    return found;
                }
            }

            internal void Decode(BlobReader br)
            {
                ReflexCrv.Decode(br);
                Result = br.ReadInt16();
                ImpMeasCond.Decode(br);
            }
            internal void Encode(BlobWriter bw)
            {
                ReflexCrv.Encode(bw);
                bw.Write(Result);
                ImpMeasCond.Encode(bw);
            }

            /// <summary>
            /// The whole ReflexResult is written only when the conditions have a signal type or
            /// output. Otherwise nothing is emitted and false is returned, even if the curve holds
            /// data. Res is written as a raw number, not an enum name.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;
                if (ImpMeasCond.SignalType != (TSignalType)NoValue || ImpMeasCond.SignalOutput != (TSignalOutput)NoValue)
                {
                    stream.Begin();
                    stream.WriteStartElement("ReflexResult");
                    if (ReflexCrv.Encode(stream))
                    {
                        foundData = true;
                    }
                    if (Result != NoValue)
                    {
                        stream.WriteElementString("Res", Result);
                    }
                    stream.WriteStartElement("MeasCond");
                    if (ImpMeasCond.Encode(stream))
                    {
                        foundData = true;
                    }
                    stream.WriteEndElement();
                    foreach (var s in parseerrors)
                    {
                        stream.WriteComment(s);
                    }
                    stream.WriteEndElement();
                    foundData = stream.EndBegin(foundData);
                }
                return foundData;
            }

            internal void Decode(XmlNode n, XmlNamespaceManager nsmgr)
            {
                if (n == null)
                {
                    return;
                }
                ReflexCrv.Decode(n.SelectSingleNode("CCurve", nsmgr), nsmgr);
                Result = NoahXmlReader.getShortElement(n, "Res", nsmgr, NoValue);
                ImpMeasCond.Decode(n.SelectSingleNode("MeasCond", nsmgr), nsmgr);
            }
        }

        /// <summary>
        /// Root record: 3 TTympTest, 16 TReflexTest, one TEtfIntactTest and one TEtfPerfTest, in
        /// that order. That is 3 × 1538 + 16 × 796 + 4532 + 814 = 22696 bytes, and any further
        /// bytes are extension data.
        /// </summary>
        public class Imped100
        {
            public TTympTest[] TympTest;
            public TReflexTest[] ReflexTest;
            public TEtfIntactTest[] EtfIntactTest;
            public TEtfPerfTest[] EtfPerforatedTest;
            /// <summary>
            /// Bytes that follow the fixed records. They are written back unchanged into the blob
            /// and carried in XML as a base64 Extension element.
            /// </summary>
            public byte[] extensiondata = null;

            List<string> parseerrors = new List<string>();

            public Imped100()
            {
                TympTest = new TTympTest[3];
                ReflexTest = new TReflexTest[16];
                EtfIntactTest = new TEtfIntactTest[1];
                EtfPerforatedTest = new TEtfPerfTest[1];
                for (int i = 0; i < TympTest.Length; i++)
                {
                    TympTest[i] = new TTympTest();
                }
                for (int i = 0; i < ReflexTest.Length; i++)
                {
                    ReflexTest[i] = new TReflexTest();
                }
                for (int i = 0; i < EtfIntactTest.Length; i++)
                {
                    EtfIntactTest[i] = new TEtfIntactTest();
                }
                for (int i = 0; i < EtfPerforatedTest.Length; i++)
                {
                    EtfPerforatedTest[i] = new TEtfPerfTest();
                }
            }

            /// <summary>
            /// The test arrays are decoded in the same group order that Encode(BlobWriter) writes
            /// them.
            /// </summary>
            internal void Decode(BlobReader br)
            {
                for (int i = 0; i < TympTest.Length; i++)
                {
                    TympTest[i].Decode(br);
                }
                for (int i = 0; i < ReflexTest.Length; i++)
                {
                    ReflexTest[i].Decode(br);
                }
                for (int i = 0; i < EtfIntactTest.Length; i++)
                {
                    EtfIntactTest[i].Decode(br);
                }
                for (int i = 0; i < EtfPerforatedTest.Length; i++)
                {
                    EtfPerforatedTest[i].Decode(br);
                }
                // Whatever remains after the fixed records becomes extensiondata; nothing
                // remaining leaves it null. A 22694-byte blob therefore yields TimeBase 0 and no
                // extension.
                var n = br.BaseStream.Length - br.BaseStream.Position;
                if (n > 0)
                {
                    extensiondata = br.ReadBytes((int)n);
                }
                else
                {
                    extensiondata = null;
                }
            }
            internal void Encode(BlobWriter bw)
            {
                for (int i = 0; i < TympTest.Length; i++)
                {
                    TympTest[i].Encode(bw);
                }
                for (int i = 0; i < ReflexTest.Length; i++)
                {
                    ReflexTest[i].Encode(bw);
                }
                for (int i = 0; i < EtfIntactTest.Length; i++)
                {
                    EtfIntactTest[i].Encode(bw);
                }
                for (int i = 0; i < EtfPerforatedTest.Length; i++)
                {
                    EtfPerforatedTest[i].Encode(bw);
                }
                if (extensiondata != null)
                {
                    bw.Write(extensiondata);
                }
            }

            /// <summary>
            /// Result, ReflexResult, Intact1000Hz and PerfTest nodes fill their arrays in document
            /// order. The arrays hold 3, 16, 1 and 1 entries, so no more nodes than that fit.
            /// </summary>
            internal void Decode(XmlNode srcnode, XmlNamespaceManager nsmgr)
            {
                if (srcnode == null)
                {
                    return;
                }
                var nl = srcnode.SelectNodes("Result", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode n in nl)
                    {
                        TympTest[cnt++].Decode(n, nsmgr);
                    }
                }

                nl = srcnode.SelectNodes("ReflexResult", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode n in nl)
                    {
                        ReflexTest[cnt++].Decode(n, nsmgr);
                    }
                }

                nl = srcnode.SelectNodes("Intact1000Hz", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode n in nl)
                    {
                        EtfIntactTest[cnt++].Decode(n, nsmgr);
                    }
                }

                nl = srcnode.SelectNodes("PerfTest", nsmgr);
                if (nl != null)
                {
                    int cnt = 0;
                    foreach (XmlNode n in nl)
                    {
                        EtfPerforatedTest[cnt++].Decode(n, nsmgr);
                    }
                }

                extensiondata = NoahXmlReader.GetBlobData(srcnode, "Extension", nsmgr);
            }

            /// <summary>
            /// Each group of tests sits in its own outer bracket, and each test whose
            /// DecodedDataFound is true gets an inner one. Tests without data are skipped before
            /// their Encode is called. The groups come in the same order Decode looks them up. The
            /// method returns true in every case, and ConvertData does not look at the result.
            /// </summary>
            internal bool Encode(NoahXmlWriter stream)
            {
                bool foundData = false;

                stream.Begin();
                for (int i = 0; i < TympTest.Length; i++)
                {
                    if (TympTest[i].DecodedDataFound)
                    {
                        bool foundPartial = false;
                        stream.Begin();
                        if (TympTest[i].Encode(stream))
                        {
                            foundPartial = true;
                        }
                        if (stream.EndBegin(foundPartial))
                        {
                            foundData = true;
                        }
                    }
                }
                stream.EndBegin(foundData);

                stream.Begin();
                for (int i = 0; i < ReflexTest.Length; i++)
                {
                    if (ReflexTest[i].DecodedDataFound)
                    {
                        bool foundPartial = false;
                        stream.Begin();
                        if (ReflexTest[i].Encode(stream))
                        {
                            foundPartial = true;
                        }
                        if (stream.EndBegin(foundPartial))
                        {
                            foundData = true;
                        }
                    }
                }
                stream.EndBegin(foundData);

                stream.Begin();
                for (int i = 0; i < EtfIntactTest.Length; i++)
                {
                    if (EtfIntactTest[i].DecodedDataFound)
                    {
                        bool foundPartial = false;
                        stream.Begin();
                        if (EtfIntactTest[i].Encode(stream))
                        {
                            foundPartial = true;
                        }
                        if (stream.EndBegin(foundPartial))
                        {
                            foundData = true;
                        }
                    }
                }
                stream.EndBegin(foundData);

                stream.Begin();
                for (int i = 0; i < EtfPerforatedTest.Length; i++)
                {
                    if (EtfPerforatedTest[i].DecodedDataFound)
                    {
                        bool foundPartial = false;
                        stream.Begin();
                        if (EtfPerforatedTest[i].Encode(stream))
                        {
                            foundPartial = true;
                        }
                        if (stream.EndBegin(foundPartial))
                        {
                            foundData = true;
                        }
                    }
                }
                stream.EndBegin(foundData);

                // Extension comes after all tests, as base64, and is written only for a non-empty
                // array.
                if (extensiondata != null && extensiondata.Length > 0)
                {
                    stream.WriteBase64Element("Extension", extensiondata);
                }

                foreach (var s in parseerrors)
                {
                    stream.WriteComment(s);
                }

                return true;
            }
        }

        /// <summary>
        /// Decodes a format 100 blob into a new Imped100 without converting it. The reader is
        /// disposed before the object is returned.
        /// </summary>
        public static Imped100 GetNoahObject(byte[] publicData)
        {
            Imped100 info100;
            using (var br = new BlobReader(new MemoryStream(publicData)))
            {
                info100 = new Imped100();
                info100.Decode(br);
            }
            return info100;
        }

        /// <summary>
        /// Only dataType 15 or 16 is accepted; other values throw ArgumentOutOfRangeException. The
        /// check runs before the empty-data test, so a bad type throws even for null data. Null or
        /// empty data returns null. The format pair then picks one of four paths, and any other
        /// pair returns null.
        /// </summary>
        public static byte[] ConvertData(short dataType, short fromFormat, short toFormat, byte[] publicData)
        {
            if (dataType != 15 && dataType != 16)
            {
                throw new ArgumentOutOfRangeException($"IMP ConvertData does not handle dataType {dataType}");
            }

            if (publicData == null || publicData.Length == 0)
            {
                return null;
            }

            // Binary to XML. The Imp100 root carries the xsi declaration and the attributes
            // TargetFormat 500, BigEndian false and the caller's fromFormat as SourceFormat.
            if (Utils.IsOfDataFormat(fromFormat, 100) && toFormat == 500)
            {
                Imped100 info100;
                using (var br = new BlobReader(new MemoryStream(publicData)))
                {
                    info100 = new Imped100();
                    info100.Decode(br);
                    using (var noahss100 = new MemoryStream())
                    using (var stream100 = new NoahXmlWriter(noahss100))
                    {
                        stream100.WriteStartDocument();
                        stream100.WriteStartElement("Imp100");
                        stream100.WriteNS(xsins500, xmlnsUrl500);
                        stream100.WriteAttributeString("TargetFormat", 500);
                        stream100.WriteAttributeString("BigEndian", false);
                        stream100.WriteAttributeString("SourceFormat", fromFormat);
                        info100.Encode(stream100);
                        stream100.WriteEndElement();
                        stream100.WriteEndDocument();
                        // The writer is closed before ToArray so that the copied bytes hold all
                        // written output.
                        stream100.Close();
                        return noahss100.ToArray();
                    }
                }
            }

            // XML to binary: the document is parsed into a new Imped100, and that object is
            // written with BlobWriter.
            if (Utils.IsOfDataFormat(fromFormat, 500) && toFormat == 100)
            {
                Imped100 info100 = new Imped100();
                using (var xmlreader = new MemoryStream(publicData))
                {
                    var xmldoc = new XmlDocument();
                    // With a null XmlResolver, XmlDocument does not resolve external resources
                    // that the input refers to, such as an external DTD.
                    xmldoc.XmlResolver = null;
                    xmldoc.Load(xmlreader);
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmldoc.NameTable);
                    nsmgr.AddNamespace(xmlnsPrefix500, xmlnsUrl500);

                    var srcnode = xmldoc.SelectSingleNode("Imp100", nsmgr);
                    // A missing Imp100 root is only logged. Decode(null) then returns at once, so
                    // the output is the blob of a new Imped100: 22696 bytes of initial values and
                    // no extension.
                    if (srcnode == null)
                    {
                        log.WarnFormat("IMP - Noah5 data with dataType {0}, fromFormat {1}, toFormat {2} has an unexpected format.", dataType, fromFormat, toFormat);
                    }
                    info100.Decode(srcnode, nsmgr);
                }
                using (var noahss500 = new MemoryStream())
                {
                    // The BlobWriter is disposed before ToArray so that its output is complete in
                    // noahss500.
                    using (var stream100 = new BlobWriter(noahss500))
                    {
                        info100.Encode(stream100);
                    }
                    return noahss500.ToArray();
                }
            }

            // These names bind to Privevex.Noah.ActionConverters' converters (the enclosing namespace
            // comes before the using directives), which carry the Imp100 document written above.
            if (Utils.IsOfDataFormat(fromFormat, 500) && toFormat == 501)
            {
                return new Converter500To501().Convert(publicData);
            }

            if (Utils.IsOfDataFormat(fromFormat, 501) && toFormat == 500)
            {
                return new Converter501To500().Convert(publicData);
            }

            // Reached by any format pair not matched above.
            return null;
        }
    }
}

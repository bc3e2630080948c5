/*
 * Tests ConvertAction through IConvert.ConvertData(dataType, fromFormat, toFormat, data). Binary
 * records are built from the converter's own record classes and encoded with BlobWriter, or laid
 * out by hand as byte arrays. XML records are built with LINQ to XML or XmlSerializer. Most tests
 * convert a binary record to format 500 XML, check that it parses, convert it back, and require
 * exactly the same bytes. Others check how the 500, 501 and 502 XML formats rename namespaces and
 * add, move or drop elements, and which calls throw or return null.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using NoahDataInterfaces;
using Privevex.Noah.ActionConverters;
using Privevex.Noah.ActionConverters.Impedance;
using Privevex.Noah.ActionConverters.RemHit;
using Privevex.Noah.ActionConverters.Utility;
using Xunit;
using R100 = Privevex.Noah.ActionConverters.RemHit.RemHit100;
using R200 = Privevex.Noah.ActionConverters.RemHit.RemHit200;
using S500 = Privevex.Noah.ActionConverters.RemHit.PRIVEVEXRemStandard500;

namespace Privevex.Noah.ActionConverters.Tests
{
    /// <summary>
    /// Each job goes through ConvertAction.ConvertData, the call the host makes on the plug-in.
    /// </summary>
    public class ConvertActionTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own converter and
        /// no state carries over.
        /// </summary>
        private readonly IConvert converter = new ConvertAction();

        /// <summary>
        /// Runs a record's Encode against a BlobWriter over a memory stream. The writer is disposed
        /// before ToArray, so its output is finished before the bytes are taken.
        /// </summary>
        private static byte[] Blob(Action<BlobWriter> encode)
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BlobWriter(ms))
                    encode(bw);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Parsing fails the test by throwing if a conversion returned malformed XML.
        /// </summary>
        private static XDocument Xml(byte[] data)
        {
            using (var ms = new MemoryStream(data))
                return XDocument.Load(ms);
        }

        /// <summary>
        /// Converts format to 500 and back under the same data type. Callers compare the result
        /// with the input byte for byte, so any field that is lost, reordered or rescaled on either
        /// leg fails.
        /// </summary>
        private byte[] RoundTrip(short dataType, short format, byte[] input)
        {
            var xml = converter.ConvertData(dataType, format, 500, input);
            Assert.NotNull(xml);
            // The parsed document is thrown away; this call only checks that the 500 output is
            // well-formed XML.
            Xml(xml);
            return converter.ConvertData(dataType, 500, format, xml);
        }

        [Fact]
        public void Audiogram500To502AddsCommentsAndMovesNamespace()
        {
            // A 500 audiogram that holds only one empty SpeechLeftMaskingIntervals element, so any
            // UserComment in the result must have been added by the conversion.
            var doc = new XDocument(new XElement(XNamespace.Get("http://www.rkb.com/NOAH/Data/5.0.0") + "Audiogram",
                new XAttribute("PublicSchemaVersion", "5.20.1"),
                new XElement(XNamespace.Get("http://www.rkb.com/NOAH/Data/5.0.0") + "SpeechLeftMaskingIntervals")));

            var result = Xml(converter.ConvertData(1, 500, 502, Encoding.UTF8.GetBytes(doc.ToString())));

            XNamespace ns = "http://www.rkb.com/API/Fitting/Noah/Data/1.1.0";
            // Going to 502 renames the root into the 1.1.0 namespace and rewrites
            // PublicSchemaVersion from "5.20.1" to "2.0.1".
            Assert.Equal(ns + "Audiogram", result.Root.Name);
            Assert.Equal("2.0.1", (string)result.Root.Attribute("PublicSchemaVersion"));
            Assert.NotNull(result.Root.Element(ns + "SpeechLeftMaskingIntervals").Element(ns + "UserComment"));
        }

        [Fact]
        public void Audiogram502To500MovesTheAdditionalMaskingPointAndDropsNewElements()
        {
            XNamespace ns = "http://www.rkb.com/API/Fitting/Noah/Data/1.1.0";
            // A 502 record whose intervals have main levels 50/30 and an additional masking point
            // of 55/35.
            var doc = new XDocument(new XElement(ns + "Audiogram",
                new XAttribute("PublicSchemaVersion", "2.0.1"),
                new XElement(ns + "SpeechLeftMaskingIntervals",
                    new XElement(ns + "SpeechStimulusLevel", "50"),
                    new XElement(ns + "SpeechMaskingLevel", "30"),
                    new XElement(ns + "SpeechLeftStatus", "Measured"),
                    new XElement(ns + "UserComment", "note"),
                    new XElement(ns + "SpeechAdditionalMaskingPoint",
                        new XElement(ns + "AdditionalStimulusLevel", "55"),
                        new XElement(ns + "AdditionalMaskingLevel", "35")))));

            var result = Xml(converter.ConvertData(1, 502, 500, Encoding.UTF8.GetBytes(doc.ToString())));

            XNamespace ns500 = "http://www.rkb.com/NOAH/Data/5.0.0";
            var intervals = result.Root.Element(ns500 + "SpeechLeftMaskingIntervals");
            Assert.Equal("5.20.1", (string)result.Root.Attribute("PublicSchemaVersion"));
            // The additional point's levels replace the main ones (50 becomes 55, 30 becomes 35).
            // The elements that 500 does not have are removed, and the version goes back to
            // "5.20.1".
            Assert.Equal("55", (string)intervals.Element(ns500 + "SpeechStimulusLevel"));
            Assert.Equal("35", (string)intervals.Element(ns500 + "SpeechMaskingLevel"));
            Assert.Null(intervals.Element(ns500 + "UserComment"));
            Assert.Null(intervals.Element(ns500 + "SpeechAdditionalMaskingPoint"));
        }

        /// <summary>
        /// Fills the first tympanometry test with three curve points, with pressures -200, -100 and
        /// 0 (-200 + 100 * i) and compliances 50–52 and 10–12, plus its summary values. It also
        /// fills the first reflex test and the first perforated-ear test, and leaves every other
        /// entry at its default.
        /// </summary>
        private static Impedance.Impedance.Imped100 ImpedanceRecord()
        {
            var imp = new Impedance.Impedance.Imped100();
            var tymp = imp.TympTest[0];
            for (int i = 0; i < 3; i++)
            {
                tymp.ComplCrv.ComplPoint[i].Pressure = (short)(-200 + 100 * i);
                tymp.ComplCrv.ComplPoint[i].Compliance.ArgCompl1 = (short)(50 + i);
                tymp.ComplCrv.ComplPoint[i].Compliance.ArgCompl2 = (short)(10 + i);
            }
            tymp.ComplCrv.ComplUnit.ArgUnit1 = Impedance.Impedance.TUnit.MilliLiter;
            tymp.ComplCrv.ComplUnit.ArgUnit2 = Impedance.Impedance.TUnit.MilliLiter;
            tymp.MaxCompl.ComplVal.ArgCompl1 = 55;
            tymp.MaxCompl.ComplVal.ArgCompl2 = 0;
            tymp.MaxCompl.ComplUnit.ArgUnit1 = Impedance.Impedance.TUnit.MilliLiter;
            tymp.MaxCompl.ComplUnit.ArgUnit2 = Impedance.Impedance.TUnit.MilliLiter;
            tymp.Gradient.GradientVal.ArgCompl1 = 70;
            tymp.Gradient.GradientVal.ArgCompl2 = 0;
            tymp.Gradient.GradientUnit = Impedance.Impedance.TUnit.DekaPascal;
            tymp.Pressure = -15;
            tymp.ResFreq = 800;
            tymp.Result = Impedance.Impedance.TTympResult.AS;
            tymp.MeasCond.ProbeFreq = 226;
            tymp.MeasCond.SweepSpeed = 50;
            tymp.MeasCond.RecordMode = Impedance.Impedance.TRecordMode.Compensated;
            var reflex = imp.ReflexTest[0];
            reflex.ReflexCrv.ReflexPoint[0].Time = 100;
            reflex.ReflexCrv.ReflexPoint[0].Compliance.ArgCompl1 = 3;
            reflex.ReflexCrv.ReflexPoint[0].Compliance.ArgCompl2 = 0;
            reflex.Result = 1;
            reflex.ImpMeasCond.Frequency = 1000;
            reflex.ImpMeasCond.ProbeFreq = 226;
            reflex.ImpMeasCond.SignalLevel = 90;
            reflex.ImpMeasCond.SignalType = Impedance.Impedance.TSignalType.PureTone;
            reflex.ImpMeasCond.SignalOutput = Impedance.Impedance.TSignalOutput.Ipsilateral;
            reflex.ImpMeasCond.TestType = Impedance.Impedance.TRflxTestType.FixedLevel;
            reflex.ImpMeasCond.CanalVol.ComplUnit.ArgUnit1 = Impedance.Impedance.TUnit.MilliLiter;
            reflex.ImpMeasCond.CanalVol.ComplUnit.ArgUnit2 = Impedance.Impedance.TUnit.MilliLiter;
            var perf = imp.EtfPerforatedTest[0];
            perf.PressurePoint[0].Time = 150;
            perf.PressurePoint[0].Pressure = 100;
            perf.TimeBase = 100;
            return imp;
        }

        [Fact]
        public void Impedance100To500AndBackGivesTheRecordBack()
        {
            var input = Blob(ImpedanceRecord().Encode);

            // Format 500 for this record has no XML namespace, which is why only the local name is
            // compared. The count of 3 matches the three compliance points filled in
            // ImpedanceRecord.
            var xml = Xml(converter.ConvertData(15, 100, 500, input));
            Assert.Equal("Imp100", xml.Root.Name.LocalName);
            Assert.Equal(3, xml.Root.Element("Result").Element("C").Elements("Point").Count());

            // The round trip runs under data type 16 although the conversion above used 15, so 16
            // must accept the same binary record.
            Assert.Equal(input, RoundTrip(16, 100, input));
        }

        [Fact]
        public void Impedance500To501MovesTheRecordIntoThe501Namespace()
        {
            // The 500 input is produced by the converter from the binary record, not written by
            // hand.
            var xml500 = converter.ConvertData(15, 100, 500, Blob(ImpedanceRecord().Encode));

            var result = Xml(converter.ConvertData(15, 500, 501, xml500));

            XNamespace ns501 = "http://www.privevex.com/standards/13887-2/1/1";
            Assert.Equal(ns501 + "Imp100", result.Root.Name);
            // The -15 is tymp.Pressure from ImpedanceRecord, carried through both conversions into
            // the 501 namespace.
            Assert.Equal("-15", (string)result.Root.Element(ns501 + "Result").Element(ns501 + "Press"));
        }

        [Fact]
        public void Impedance501To500DropsThe501ElementsAndTakesTheWorstProbe()
        {
            XNamespace ns = "http://www.privevex.com/standards/13887-2/1/1";
            // A 501 test whose probe location is Left but whose worst probe is Right, with two
            // 501-only values: Level, and a pass/fail result of "Other".
            var doc = new XDocument(new XElement(ns + "Imp100", new XAttribute("Version", "501"),
                new XElement(ns + "Test",
                    new XElement(ns + "PROBELocationValue", "Left"),
                    new XElement(ns + "WorstProbe", new XElement(ns + "WP", "Right")),
                    new XElement(ns + "Level", "3"),
                    new XElement(ns + "LFSIPassFailResult", "Other"))));

            var result = Xml(converter.ConvertData(16, 501, 500, Encoding.UTF8.GetBytes(doc.ToString())));

            XNamespace ns500 = "http://www.privevex.com/standards/13887-2/1";
            var test = result.Root.Element(ns500 + "Test");
            Assert.Equal("500", (string)result.Root.Attribute("Version"));
            // The 500 probe location takes the worst probe's value (Left becomes Right), and the
            // version attribute changes from "501" to "500".
            Assert.Equal("Right", (string)test.Element(ns500 + "PROBELocationValue"));
            Assert.Null(test.Element(ns500 + "WorstProbe"));
            Assert.Null(test.Element(ns500 + "Level"));
            // "Other" has no 500 counterpart here and comes out as "None".
            Assert.Equal("None", (string)test.Element(ns500 + "LFSIPassFailResult"));
        }

        /// <summary>
        /// Fills one entry each of REUR, Target, RECoupler and HrmDistortion, and leaves every
        /// other slot empty.
        /// </summary>
        private static R100.RemData100 Rem100Record()
        {
            var rem = new R100.RemData100();
            rem.REUR.MeasCond.SignalType = TSignalType.Warble;
            rem.REUR.MeasCond.SignalLevel = 655;
            rem.REUR.MeasCond.UseRECoupler = 1;
            rem.REUR.FreqCrv[0].Freq = 250;
            rem.REUR.FreqCrv[0].Input = 600;
            rem.REUR.FreqCrv[0].Output = 712;
            rem.Target[0].FittingRule = TFittingRule.NAL;
            rem.Target[0].Target[0].TargetFreq = 1000;
            rem.Target[0].Target[0].TargetGain = 205;
            rem.Target[0].RuleName = "NAL-R";
            rem.RECoupler.MeasCond.UseRECoupler = 0;
            rem.RECoupler.RECDCrv[0].Freq = 2000;
            rem.RECoupler.RECDCrv[0].Input = 100;
            rem.RECoupler.RECDCrv[0].Output = 150;
            // Harmonic outputs left unset, and a percentage whose scaled value is not exact in binary.
            rem.HrmDistortion[0].MeasCond.UseRECoupler = 0;
            rem.HrmDistortion[0].DistCrv[0].Freq = 1000;
            rem.HrmDistortion[0].DistCrv[0].Input = 600;
            rem.HrmDistortion[0].DistCrv[0].THDPct = 435;
            return rem;
        }

        [Fact]
        public void Rem100To500AndBackGivesTheRecordBack()
        {
            var input = Blob(Rem100Record().Encode);

            var xml = Xml(converter.ConvertData(3, 100, 500, input));
            // The SignalType enum value is written by name under remhit/reur/MeasCondition.
            Assert.Equal("Warble", (string)xml.Root.Element("remhit").Element("reur").Element("MeasCondition").Element("SignalType"));

            // Unlike the impedance test, the round trip runs under the same data type, 3, as the
            // conversion above.
            Assert.Equal(input, RoundTrip(3, 100, input));
        }

        [Fact]
        public void Rem200To500AndBackGivesTheRecordBack()
        {
            // Only REAR[0] is filled. Its second point has no input, which checks how an unset
            // value is written and read back.
            var rem = new R200.RemData200();
            rem.REAR[0].MeasCond.SignalType = TSignalType.Tone;
            rem.REAR[0].MeasCond.UseRECoupler = 0;
            rem.REAR[0].FreqCrv[0].Freq = 1000;
            rem.REAR[0].FreqCrv[0].Input = 500;
            rem.REAR[0].FreqCrv[0].Output = 800;
            // An input left unset is written as the marker and read back as it.
            rem.REAR[0].FreqCrv[1].Freq = 2000;
            rem.REAR[0].FreqCrv[1].Output = 700;
            rem.Target[0].FittingRule = TFittingRule.DSL;
            rem.Target[0].VentDiam = 20;
            rem.Target[0].SignalLevel = 650;
            rem.Target[0].Target[0].TargetFreq = 500;
            // Harmonic distortion curves are always written, and "no" reads back as 0.
            foreach (var thd in rem.HrmDistortion)
                thd.MeasCond.UseRECoupler = 0;
            var input = Blob(rem.Encode);

            // The 200 record round trips under data type 4.
            Assert.Equal(input, RoundTrip(4, 200, input));
        }

        [Theory]
        [InlineData(3)]
        [InlineData(6)]
        public void Format100And200ShareTheBinaryLayout(short dataType)
        {
            // For data types 3 and 6, formats 100 and 200 must give back the same bytes in both
            // directions, so no field may be touched.
            var input = Blob(Rem100Record().Encode);

            Assert.Equal(input, converter.ConvertData(dataType, 100, 200, input));
            Assert.Equal(input, converter.ConvertData(dataType, 200, 100, input));
        }

        [Fact]
        public void Rem500To501AndBackKeepsTheMeasurement()
        {
            // A 500 record built through the XmlSerializer object model, with an unaided response,
            // one aided response, a target and an input-output curve.
            var rem = new S500.PRIVEVEXRemStandard { Version = "500", RealEarData = new S500.PRIVEVEXRemStandardRealEarData() };
            rem.RealEarData.RealEarUnaidedResponse = new S500.FrequencyMeasurement
            {
                MeasurementConditions = new S500.MeasurementConditions { SignalType = S500.SignalType.Warble, SignalOutput = S500.SignalOutputType.FreeField, MeasurementIdentification = S500.MeasurementIdentification.UnaidedResponse },
                Point = new[] { new S500.FrequencyMeasurementPoint { Frequency = "1000", Input = 65m, Output = 70.5m } }
            };
            // An aided response with its target but no insertion response, beside an input-output curve.
            var conditions = new S500.MeasurementConditions { SignalType = S500.SignalType.Warble, SignalLevel = 65m, SignalLevelSpecified = true, MeasurementIdentification = S500.MeasurementIdentification.AidedResponse };
            rem.RealEarData.RealEarAidedResponse = new[] { new S500.FrequencyMeasurement { MeasurementConditions = conditions, Point = new[] { new S500.FrequencyMeasurementPoint { Frequency = "2000", Input = 65m, Output = 90m } } } };
            rem.RealEarData.Targets = new[] { new S500.FullTargetCurve { SignalLevel = 65m, SignalLevelSpecified = true, Target = new[] { new S500.TargetPoint { TargetFrequency = "2000", TargetGain = 20m } } } };
            rem.RealEarData.InputOutputMeasurement = new[] { new S500.InputOutputMeasurement { MeasurementConditions = conditions, Point = new[] { new S500.InputOutputPoint { Input = 50m, Output = 80m } } } };
            byte[] input;
            using (var ms = new MemoryStream())
            {
                // Serialized to bytes, the form in which ConvertData receives XML.
                new XmlSerializer(typeof(S500.PRIVEVEXRemStandard)).Serialize(ms, rem);
                input = ms.ToArray();
            }

            // Converting under data type 3 puts the unaided response under RealEarData/Unaided in
            // the 501 namespace.
            var x501 = converter.ConvertData(3, 500, 501, input);
            XNamespace ns501 = "http://www.privevex.com/Measurement/RealEar/501";
            var unaided = Xml(x501).Root.Element(ns501 + "RealEarData").Element(ns501 + "Unaided");
            Assert.Equal("Warble", (string)unaided.Element(ns501 + "MeasurementConditions").Element(ns501 + "SignalType"));

            // The way back runs under data type 4, and its output must deserialize into the same
            // 500 object model.
            var back = (S500.PRIVEVEXRemStandard)new XmlSerializer(typeof(S500.PRIVEVEXRemStandard)).Deserialize(new MemoryStream(converter.ConvertData(4, 501, 500, x501)));
            var response = back.RealEarData.RealEarUnaidedResponse;
            Assert.Equal(S500.SignalOutputType.FreeField, response.MeasurementConditions.SignalOutput);
            // The decimal 70.5 survives both legs exactly, as do the aided output of 90 and the
            // target frequency "2000".
            Assert.Equal(70.5m, response.Point.Single().Output);
            Assert.Equal(90m, back.RealEarData.RealEarAidedResponse.Single().Point.Single().Output);
            Assert.Equal("2000", back.RealEarData.Targets.Single().Target.Single().TargetFrequency);

            // The insertion response of the aided curve gives its points their insertion gain.
            rem.RealEarData.RealEarInsertionResponse = new[] { new S500.FrequencyMeasurement { MeasurementConditions = conditions, Point = new[] { new S500.FrequencyMeasurementPoint { Frequency = "2000", Input = 65m, Output = 87m } } } };
            using (var ms = new MemoryStream())
            {
                new XmlSerializer(typeof(S500.PRIVEVEXRemStandard)).Serialize(ms, rem);
                input = ms.ToArray();
            }
            // Single selects the Points element whose parent is Aided, so the unaided points are
            // left out. It throws if the aided response produced more than one Points element.
            var point = Xml(converter.ConvertData(3, 500, 501, input)).Descendants(ns501 + "Points").Single(p => p.Parent.Name == ns501 + "Aided");
            // 22 matches the insertion response's output minus its input at 2000 (87 − 65). Using
            // the aided output would give 25.
            Assert.Equal(22m, (decimal)point.Element(ns501 + "InsertionGain"));
        }

        [Fact]
        public void RemXmlThatIsNotA500RecordGivesNull()
        {
            // Well-formed XML whose root is not a 500 record returns null instead of throwing.
            Assert.Null(converter.ConvertData(3, 500, 501, Encoding.UTF8.GetBytes("<Other />")));
        }

        /// <summary>
        /// Fills the first FreqResp and Battery entries and every HarmDistortion entry. SPL90 and
        /// AttackRecover have only their second entry filled, with the first left empty.
        /// </summary>
        private static R200.HitData200 HitRecord()
        {
            var hit = new R200.HitData200();
            hit.FreqResp[0].MeasCond.SignalOutput = TSignalOutput.FreeField;
            hit.FreqResp[0].MeasCond.UseRECoupler = 1;
            hit.FreqResp[0].FreqCrv[0].Freq = 2000;
            hit.FreqResp[0].FreqCrv[0].Input = 600;
            hit.FreqResp[0].FreqCrv[0].Output = 900;
            hit.Battery[0].MeasCond.UseRECoupler = 0;
            hit.Battery[0].BatCrv[0].Freq = 1000;
            hit.Battery[0].BatCrv[0].Current = 12;
            foreach (var thd in hit.HarmDistortion)
                thd.MeasCond.UseRECoupler = 0;
            // An entry after an empty one keeps its slot, and an attack curve all its points.
            hit.SPL90[1].MeasCond.UseRECoupler = 0;
            hit.SPL90[1].FreqCrv[0].Freq = 1000;
            hit.SPL90[1].FreqCrv[0].Output = 1100;
            hit.AttackRecover[1].MeasCond.UseRECoupler = 0;
            hit.AttackRecover[1].AttackCrv.Curve[0].Output = 100;
            hit.AttackRecover[1].AttackCrv.Curve[1].Output = 200;
            return hit;
        }

        [Theory]
        [InlineData(5, 200)]
        [InlineData(6, 100)]
        public void Hit100And200To500AndBackGiveTheRecordBack(short dataType, short format)
        {
            // Data type 5 is tested with format 200 and data type 6 with format 100; both must
            // round trip the same record.
            var input = Blob(HitRecord().Encode);

            Assert.Equal(input, RoundTrip(dataType, format, input));
        }

        [Fact]
        public void HearingInstrumentSelection100To500AndBackGivesTheRecordBack()
        {
            // A hand-built 150-byte record with text and short values at fixed offsets and zeros
            // everywhere else. The round trip must also give back the zero bytes between the
            // fields.
            var input = new byte[150];
            Encoding.Default.GetBytes("Model X").CopyTo(input, 0);
            BitConverter.GetBytes((short)2).CopyTo(input, 41);
            BitConverter.GetBytes((short)3).CopyTo(input, 43);
            BitConverter.GetBytes((short)675).CopyTo(input, 49);
            Encoding.Default.GetBytes("Mold").CopyTo(input, 51);
            Encoding.Default.GetBytes("SN123").CopyTo(input, 112);
            input[140] = 9;
            input[149] = 7;

            Assert.Equal(input, RoundTrip(129, 100, input));
        }

        [Fact]
        public void HearingInstrumentFitting100To500AndBackGivesTheRecordBack()
        {
            // A 24-byte record in which only two bytes are non-zero.
            var input = new byte[24];
            input[9] = 1;
            input[22] = 5;

            Assert.Equal(input, RoundTrip(132, 100, input));
        }

        [Fact]
        public void RemoteControlSelection100To500AndBackGivesTheRecordBack()
        {
            // A 75-byte record holding two text fields and the short 4 at offset 62.
            var input = new byte[75];
            Encoding.Default.GetBytes("RC 1").CopyTo(input, 0);
            Encoding.Default.GetBytes("77").CopyTo(input, 41);
            BitConverter.GetBytes((short)4).CopyTo(input, 62);

            var xml = Xml(converter.ConvertData(133, 100, 500, input));
            // The short at offset 62 appears in the XML as the text "4" under
            // BatteryType/BatteryType.
            Assert.Equal("4", (string)xml.Root.Element("BatteryType").Element("BatteryType"));

            Assert.Equal(input, RoundTrip(133, 100, input));
        }

        [Fact]
        public void UndeclaredTypesAreRefusedAndUndeclaredFormatPairsGiveNull()
        {
            // Data type 2 is not declared at all and throws ArgumentOutOfRangeException. The
            // declared types below return null for a format pair they do not list, including a
            // conversion from 500 to 500.
            Assert.Throws<ArgumentOutOfRangeException>(() => converter.ConvertData(2, 100, 500, new byte[] { 1 }));
            Assert.Null(converter.ConvertData(1, 500, 500, new byte[] { 1 }));
            Assert.Null(converter.ConvertData(3, 100, 300, new byte[] { 1 }));
            Assert.Null(converter.ConvertData(5, 500, 501, new byte[] { 1 }));
            Assert.Null(converter.ConvertData(129, 200, 500, new byte[] { 1 }));
        }
    }
}

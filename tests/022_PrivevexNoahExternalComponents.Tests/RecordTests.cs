/*
 * Round-trips every record type of the component library through its binary blob, in both the
 * current and the older 100 format, and through XML. For each, it checks that re-encoding the
 * decoded copy gives identical bytes or text. Records supplies one factory per record type, and
 * the helpers fill each record with non-default conditions and points before the theory encodes
 * it. Three behaviours get their own tests: decoding sorts tone points by frequency, a DLF point
 * with zero frequency and intensity is dropped, and the 100 format keeps no condition description
 * texts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Privevex.Noah.ActionConverters.Utility;
using Privevex.Noah.ExternalComponents;
using Xunit;
using BlobReader = Privevex.Noah.ExternalComponents.BlobReader;

namespace Privevex.Noah.ExternalComponents.Tests
{
    public class RecordTests
    {
        /// <summary>
        /// Sets a non-default value on each shown condition field in place and returns the same
        /// object, so the round trip would catch any field an encoder drops. The two texts matter
        /// for MeasCond100_CarriesNoDescriptionTexts, which expects them to be lost in the 100
        /// format.
        /// </summary>
        private static TMeasCond Cond(TMeasCond mc)
        {
            mc.StimulusSignalType = TSignalType.PureTone;
            mc.MaskingSignalType = TSignalType.NarrowBandNoise;
            mc.StimulusSignalOutput = TSignalOutput.AirConductorRight;
            mc.StimulusdBWeighting = TdBWeighting.HL;
            mc.StimulusTransducerType = TTransType.TDH39;
            mc.StimulusPulseCycle = 200;
            mc.MaskingOnTime = -32767;
            mc.TransducerDescription = "TDH39 right";
            mc.WordListName = "List 1";
            return mc;
        }

        private static TTonePoint Tone(short freq, short level, TPointStatus status)
        {
            return new TTonePoint { Freq1 = freq, Intensity1 = level, Freq2 = 0, Intensity2 = -32767, Status = status };
        }

        private static TSpeechPoint Speech(short level, short score)
        {
            return new TSpeechPoint { Intensity1 = level, Intensity2 = 0, ScorePct = score, Words = 25 };
        }

        /// <summary>
        /// Record types expose MeasCond and Curve as their own members, so callers pass them in
        /// next to the record and get the record back typed. Points go in ascending frequency (500,
        /// then 2000) because decoding a tone record sorts by frequency, as the sort test shows.
        /// Out-of-order points would make the re-encoded blob differ.
        /// </summary>
        private static T Tones<T>(T rec, TMeasCond mc, ICollection<TTonePoint> curve) where T : NoahObjectsCommon
        {
            Cond(mc);
            curve.Add(Tone(500, 20, TPointStatus.Normal));
            curve.Add(Tone(2000, 45, TPointStatus.NoResponse));
            return rec;
        }

        private static T Speeches<T>(T rec, TMeasCond mc, ICollection<TSpeechPoint> curve) where T : NoahObjectsCommon
        {
            Cond(mc);
            curve.Add(Speech(30, 40));
            curve.Add(Speech(50, 90));
            return rec;
        }

        /// <summary>
        /// Each row is the type's short name plus its factory rather than an instance, so every
        /// encode and decode in the theory starts from a fresh record. The name is also used to
        /// rebuild the type for decoding.
        /// </summary>
        public static IEnumerable<object[]> Records()
        {
            Func<NoahObjectsCommon>[] makers =
            {
                () => { var r = new TToneTHRAudiogram(); return Tones(r, r.MeasCond, r.Curve); },
                () => { var r = new TToneMCLAudiogram(); return Tones(r, r.MeasCond, r.Curve); },
                () => { var r = new TToneUCLAudiogram(); return Tones(r, r.MeasCond, r.Curve); },
                () => { var r = new TABLBAudiogram(); return Tones(r, r.MeasCond, r.Curve); },
                () => { var r = new TStengerAudiogram(); return Tones(r, r.MeasCond, r.Curve); },
                () => { var r = new TSpeechDLAudiogram(); return Speeches(r, r.MeasCond, r.Curve); },
                () => { var r = new TSpeechSRTAudiogram(); return Speeches(r, r.MeasCond, r.Curve); },
                () => { var r = new TSpeechMCLAudiogram(); return Speeches(r, r.MeasCond, r.Curve); },
                () => { var r = new TSpeechUCLAudiogram(); return Speeches(r, r.MeasCond, r.Curve); },
                () =>
                {
                    var r = new TDLIAudiogram();
                    Cond(r.MeasCond);
                    r.Curve.Add(new TDLIPoint { Freq1 = 1000, Intensity1 = 40, ModSize = 2, Status = TPointStatus.Normal });
                    r.Curve.Add(new TDLIPoint { Freq1 = 4000, Intensity1 = 60, ModSize = 1, Status = TPointStatus.NotMeasurable });
                    return r;
                },
                () =>
                {
                    var r = new TDLFAudiogram();
                    Cond(r.MeasCond);
                    // Frequency and intensity must be non-zero here, since decoding a DLF record
                    // drops points that lack both.
                    r.Curve.Add(new TDLFPoint { Freq1 = 1000, Intensity1 = 40, ModSize = 3, Status = TPointStatus.Normal });
                    return r;
                },
                () =>
                {
                    var r = new TSiSiAudiogram();
                    Cond(r.MeasCond);
                    r.Curve.Add(new TSiSiPoint { Freq1 = 1000, Intensity1 = 60, ModSize = 1, NOFHits = 18, NOFIncrements = 20 });
                    r.Curve.Add(new TSiSiPoint { Freq1 = 4000, Intensity1 = 70, ModSize = 1, NOFHits = 5, NOFIncrements = 20 });
                    return r;
                },
                () =>
                {
                    var r = new TDecayAudiogram();
                    Cond(r.MeasCond);
                    r.Curve.Add(new TDecayPoint { Freq1 = 500, Intensity1 = 70, StartTimeSec = 0, EndTimeSec = 60 });
                    r.Curve.Add(new TDecayPoint { Freq1 = 2000, Intensity1 = 75, StartTimeSec = 10, EndTimeSec = 45 });
                    return r;
                },
                () => Cond(new TMeasCond()),
                () => new TNOAHDateAndTime { DateAndTime = new DateTime(2011, 5, 3, 10, 20, 30), TimeDifferential = "+0100" },
                () => new TNOAHDateAndTime { DateAndTime = new DateTime(2014, 5, 3, 10, 20, 30) },
                () => new TMeasurementNotes
                {
                    MakeModel = "AD629", SerialNo = "12345", TestMethod = "Hughson-Westlake", TestReliability = "good",
                    DateOfLastCalibration = new TNOAHDateAndTime { DateAndTime = new DateTime(2012, 1, 31) }
                },
                () => new TToneAvgCalcValues { LeftEar1 = TToneAvg._500 | TToneAvg._1000 | TToneAvg._2000, RightEar2 = TToneAvg._4000 | TToneAvg.User3 },
            };
            // make() is called once only to read the type name; the theory calls it again for each
            // record it needs.
            foreach (var make in makers)
                yield return new object[] { make().GetType().Name, make };
        }

        /// <summary>
        /// Encode100 writes the older format. Flush is needed before ToArray so that anything the
        /// writer buffers reaches the stream.
        /// </summary>
        private static byte[] Blob(NoahObjectsCommon rec, bool v100)
        {
            var ms = new MemoryStream();
            var bw = new BlobWriter(ms);
            if (v100) rec.Encode100(bw); else rec.Encode(bw);
            bw.Flush();
            return ms.ToArray();
        }

        /// <summary>
        /// Encode writes only the record's content, so it is wrapped in a record element to give
        /// LoadXml a single root. Close finishes the document before the bytes are read back as
        /// UTF-8 text.
        /// </summary>
        private static string Xml(NoahObjectsCommon rec)
        {
            var ms = new MemoryStream();
            var stream = new NoahXmlWriter(ms);
            stream.WriteStartElement("record");
            Assert.True(rec.Encode(stream));
            stream.WriteEndElement();
            stream.Close();
            return new StreamReader(new MemoryStream(ms.ToArray()), Encoding.UTF8).ReadToEnd();
        }

        [Theory]
        [MemberData(nameof(Records))]
        public void Record_RoundTripsThroughBlobAndXml(string name, Func<NoahObjectsCommon> make)
        {
            foreach (bool v100 in new[] { false, true })
            {
                byte[] blob = Blob(make(), v100);
                // The empty target is built by swapping the type name into TMeasCond's
                // assembly-qualified name. This works only for types in the same namespace and
                // assembly as TMeasCond.
                NoahObjectsCommon back = (NoahObjectsCommon)Activator.CreateInstance(Type.GetType(typeof(TMeasCond).AssemblyQualifiedName.Replace("TMeasCond", name)));
                var ms = new MemoryStream(blob);
                var br = new BlobReader(ms);
                if (v100) back.Decode100(br); else back.Decode(br);
                // Decode must consume the whole blob; a position short of the length means fields
                // were left unread.
                Assert.Equal(blob.Length, ms.Position);
                Assert.Equal(blob, Blob(back, v100));
            }

            string xml = Xml(make());
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            NoahObjectsCommon fromXml = (NoahObjectsCommon)Activator.CreateInstance(make().GetType());
            fromXml.Decode(doc.DocumentElement, new XmlNamespaceManager(doc.NameTable));
            // The XML check compares text, so element order and formatting must also match after
            // decoding.
            Assert.Equal(xml, Xml(fromXml));
        }

        [Fact]
        public void Decode_ToneRecordFromBlob_SortsByFrequency()
        {
            // Every 16-bit field is stored as 32 bits: header, conditions, count, points.
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            for (int i = 0; i < 3; i++) w.Write(0);
            new TMeasCond { StimulusSignalType = TSignalType.Warble }.Encode(new BlobWriter(ms));
            w.Write(2);
            // Points are written in descending frequency to prove that the decode sorts. In each
            // five-value row the first value is the frequency and the last is the status, as the
            // asserts read them.
            foreach (var p in new[] { new[] { 4000, 55, 0, 0, 3 }, new[] { 1000, 25, 0, 0, 1 } })
                foreach (int v in p) w.Write(v);
            // Writing left the position at the end, so rewind before Decode reads from the start.
            ms.Position = 0;

            var thr = new TToneTHRAudiogram();
            thr.Decode(new BlobReader(ms));

            Assert.Equal(TSignalType.Warble, thr.MeasCond.StimulusSignalType);
            Assert.Equal(new short[] { 1000, 4000 }, new[] { thr.Curve[0].Freq1, thr.Curve[1].Freq1 });
            // After sorting, the 4000 point, written with status value 3, is second and must
            // decode as NoResponse.
            Assert.Equal(TPointStatus.NoResponse, thr.Curve[1].Status);
        }

        [Fact]
        public void DecodeDLF_DropsPointsWithoutFrequencyAndIntensity()
        {
            var dlf = new TDLFAudiogram();
            dlf.Curve.Add(new TDLFPoint { Freq1 = 0, Intensity1 = 0 });
            dlf.Curve.Add(new TDLFPoint { Freq1 = 2000, Intensity1 = 50 });
            var back = new TDLFAudiogram();
            back.Decode(new BlobReader(new MemoryStream(Blob(dlf, false))));

            Assert.Single(back.Curve);
            Assert.Equal(2000, back.Curve[0].Freq1);
        }

        [Fact]
        public void MeasCond100_CarriesNoDescriptionTexts()
        {
            var back = new TMeasCond();
            // Cond fills both description texts, yet after a 100-format round trip
            // TransducerDescription is null while the pulse cycle of 200 survives.
            back.Decode100(new BlobReader(new MemoryStream(Blob(Cond(new TMeasCond()), true))));

            Assert.Equal(200, back.StimulusPulseCycle);
            Assert.Null(back.TransducerDescription);
        }
    }
}

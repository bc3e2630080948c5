/*
 * Tests the audiogram view models. A pure-tone row is built from one ear's thresholds in a
 * session; it shows each frequency as text and turns the values back into tone points. Other tests
 * check the static value check, column captions, the speech table's dashes for empty cells, and
 * the process-wide shared view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Privevex.Noah.ExternalComponents;
using Xunit;

namespace Privevex.Noah.ExternalComponents.Tests
{
    public class ViewModelTests
    {
        /// <summary>
        /// Thirteen test frequencies in Hz. RightRow gives the point at index i an intensity of 10
        /// + 5*i, so 125 gets 10 and 16000 (index 12) gets 70.
        /// </summary>
        private static readonly short[] Freqs = { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000, 12000, 16000 };

        /// <summary>
        /// Builds a right-ear, unmasked row over a session with one measurement whose right-ear
        /// unmasked thresholds cover every frequency in Freqs.
        /// </summary>
        private static AudiogramModuleTestDataControlViewModel RightRow()
        {
            var session = new TAudioSession200();
            var measurement = new TAudioMeasurement200 { TonePointsHL = new TTonePointsHL() };
            session.AudioMeasurements.Add(measurement);
            for (int i = 0; i < Freqs.Length; i++)
                measurement.TonePointsHL.TRight.ThreshNoMask.Add(new TTonePoint { Freq1 = Freqs[i], Intensity1 = (short)(10 + 5 * i), Status = TPointStatus.Normal });
            // 250 Hz is marked no response, and 500 Hz is marked not tested with the minimum short
            // intensity, so the row shows "NR" and "-" for them.
            measurement.TonePointsHL.TRight.ThreshNoMask[1].Status = TPointStatus.NoResponse;
            measurement.TonePointsHL.TRight.ThreshNoMask[2].Intensity1 = short.MinValue;
            measurement.TonePointsHL.TRight.ThreshNoMask[2].Status = TPointStatus.DidNotTest;
            return new AudiogramModuleTestDataControlViewModel(session, Masking.Unmasked, TestDataTypeEnum.StimulusRight, ComplexTestType.PURETONE, Ear.Right, 1033);
        }

        [Fact]
        public void TestDataRow_ShowsThresholdsAndReturnsThemAsTonePoints()
        {
            var row = RightRow();

            Assert.Equal("10", row.Value125);
            Assert.Equal("NR", row.Value250);
            Assert.Equal("-", row.Value500);
            Assert.Equal("70", row.Value16000);

            TTonePoint[] points = row.GetPropertiesAsTTonePoints(TestDataTypeEnum.StimulusRight);
            // Both sides are sorted, so only the set of frequencies is checked, not the order the
            // method returns them in.
            Assert.Equal(Freqs.OrderBy(f => f), points.Select(p => p.Freq1).OrderBy(f => f));
            Assert.Equal(TPointStatus.NoResponse, points.Single(p => p.Freq1 == 250).Status);
            Assert.Equal(TPointStatus.DidNotTest, points.Single(p => p.Freq1 == 500).Status);
            Assert.Equal(TPointStatus.Normal, points.Single(p => p.Freq1 == 1000).Status);
            // The same row, read as right-ear masking points, still reports 8000 Hz as normal.
            Assert.Equal(TPointStatus.Normal, row.GetPropertiesAsMaskingTTonePoints(TestDataTypeEnum.MaskingRight).Single(p => p.Freq1 == 8000).Status);
        }

        [Fact]
        public void TestDataRow_WithoutThresholdsOfThatEarShowsWhatWasSet()
        {
            var session = new TAudioSession200();
            session.AudioMeasurements.Add(new TAudioMeasurement200 { TonePointsHL = new TTonePointsHL() });
            // The measurement holds no thresholds, so the left-ear row starts empty; only 2000 Hz
            // is then set by hand.
            var row = new AudiogramModuleTestDataControlViewModel(session, Masking.Masked, TestDataTypeEnum.StimulusLeft, ComplexTestType.PURETONE, Ear.Left, 1033);
            row.Value2000 = "35";

            Assert.Equal("35", row.Value2000);
            // The values never set come back as not tested.
            TTonePoint[] points = row.GetPropertiesAsTTonePoints(TestDataTypeEnum.StimulusLeft);
            Assert.Equal(TPointStatus.Normal, points.Single(p => p.Freq1 == 2000).Status);
            Assert.Equal(TPointStatus.DidNotTest, points.Single(p => p.Freq1 == 125).Status);
        }

        [Fact]
        public void ValidateValue_RefusesValuesOffTheStepOrOutOfRange()
        {
            // None of these four throw: a multiple of 5 inside the range, the not-tested dash, NR,
            // and text that is not a number all pass.
            AudiogramModuleTestDataControlViewModel.ValidateValue("25");
            AudiogramModuleTestDataControlViewModel.ValidateValue("-");
            AudiogramModuleTestDataControlViewModel.ValidateValue("NR");
            AudiogramModuleTestDataControlViewModel.ValidateValue("abc");

            // 12 is off the 5 dB step, and 125 and -15 lie outside the accepted range; each
            // failure is told apart by a word in its message.
            Assert.Contains("5dB", Assert.Throws<Exception>(() => AudiogramModuleTestDataControlViewModel.ValidateValue("12")).Message);
            Assert.Contains("range", Assert.Throws<Exception>(() => AudiogramModuleTestDataControlViewModel.ValidateValue("125")).Message);
            Assert.Contains("range", Assert.Throws<Exception>(() => AudiogramModuleTestDataControlViewModel.ValidateValue("-15")).Message);
        }

        [Fact]
        public void GetPropertyDisplayName_GivesTheColumnCaption()
        {
            // The PropertyInfo overload gives the caption "1.5K" for Value1500, while the string
            // overload given the bare name gives an empty string.
            Assert.Equal("1.5K", AudiogramModuleTestDataControlViewModel.GetPropertyDisplayName(typeof(AudiogramModuleTestDataControlViewModel).GetProperty("Value1500")));
            Assert.Equal("", AudiogramModuleTestDataControlViewModel.GetPropertyDisplayName("Value1500"));
        }

        [Fact]
        public void SpeechTable_ShowsADashForEmptyValues()
        {
            // Value1 set empty and Value12 never set both read back as a dash; only Value2 keeps
            // its text.
            var speech = new AudiogramModuleSpeechTestDataControlViewModel(1033) { Value1 = "", Value2 = "85" };
            var host = new AudiogramModuleSpeechTableModeHostViewModel();
            var changed = new List<string>();
            host.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Setting the same language twice raises PropertyChanged only once, so a repeated
            // value fires no event.
            host.LanguageID = 1031;
            host.LanguageID = 1031;

            Assert.Equal(new[] { "-", "85", "-" }, new[] { speech.Value1, speech.Value2, speech.Value12 });
            Assert.Equal(new[] { "LanguageID" }, changed);
        }

        [Fact]
        public void SharedViewModel_IsOneInstanceAndNamesTheActiveTest()
        {
            // Instance is one object for the whole process, so the handler is removed in finally
            // to keep it from outliving this test.
            SharedViewModel shared = SharedViewModel.Instance;
            var changed = new List<string>();
            PropertyChangedEventHandler handler = (s, e) => changed.Add(e.PropertyName);
            shared.PropertyChanged += handler;
            try
            {
                Assert.Same(shared, SharedViewModel.Instance);
                Assert.True(shared.IsMaskingSelectedForPureTone);

                // Choosing bone conduction changes ActiveMeasurementText and raises its change
                // event; btNone for speech gives the no-associated-test text.
                shared.ActiveBasicTestTypeForPureTone = aBasicTestType.btBC;
                Assert.Equal("Bone conduction", shared.ActiveMeasurementText);
                shared.ActiveBasicTestTypeForSpeech = aBasicTestType.btNone;
                Assert.Equal("No associated Test Type", shared.ActiveMeasurementSpeechText);
                Assert.Contains("ActiveMeasurementText", changed);
            }
            finally
            {
                shared.PropertyChanged -= handler;
            }
        }
    }
}

/*
 * Holds audiogram curve data and a locale lookup for test types. Each measurement holder pairs a
 * sorted dictionary with an ear and a marker type. AudiogramCurves collects tone and speech
 * holders in two lists and keeps two maxima. LocaleMapper is reached only through its lazily
 * created Instance.
 */
using System.Collections.Generic;
using System.Resources;
using System.Runtime.Caching;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Privevex.Velnelin.ExternalComponents
{
    internal class AudiogramMeassurements
    {
        /// <summary>
        /// Being sorted, the dictionary yields entries in ascending key order; each value pairs an
        /// int with the test type it belongs to.
        /// </summary>
        internal SortedDictionary<int, KeyValuePair<int, ComplexTestType>> Meassurements;
        internal Ear ear;
        internal CurveMarkers MarkerType;
    }

    internal class AudiogramSpeechMeassurements
    {
        internal SortedDictionary<int, KeyValuePair<int, ComplexTestType>> Meassurements;
        internal Ear ear;
        internal CurveMarkers MarkerType;
    }

    internal class AudiogramCurves
    {
        internal List<AudiogramMeassurements> meassurements = new List<AudiogramMeassurements>();
        internal List<AudiogramSpeechMeassurements> speechmeassurements = new List<AudiogramSpeechMeassurements>();

        /// <summary>
        /// Both maxima start at zero until code raises them.
        /// </summary>
        internal int AudiogramDataMaxFrequency = 0;
        internal int AudiogramDataMaxYDb = 0;

        internal void InitializeAudTests()
        {
        }

        internal AudiogramCurves(TAudioSession200 audiogram)
        {
        }

        private void DumpMeassurementConditions(TMeasCond mc)
        {
        }
    }

    public class LocaleMapper
    {
        private static LocaleMapper instance;
        private LocaleMapperConfig localemapperconfig;
        private readonly Dictionary<ComplexTestType, TestTypeText> legendTexts;

        public static LocaleMapper Instance
        {
            get
            {
                // The instance is created on first access and reused after that; the private
                // constructor stops other code from making a second one.
                if (instance == null)
                {
                    instance = new LocaleMapper();
                }
                return instance;
            }
        }

        private LocaleMapper()
        {
        }

        /// <summary>
        /// This returns true for every test type and locale id.
        /// </summary>
        public bool IsTestDefinedForLocale(ComplexTestType tt, int lcid)
        {
            return true;
        }

        /// <summary>
        /// This returns null, not an empty list, so callers must check the result before iterating.
        /// </summary>
        public List<ComplexTestType> GetAllTestTypesByLocale(int lcid)
        {
            return null;
        }
    }
}

/*
 * Holds the user's audiogram control settings (chart settings, test types and view choices). It is
 * stored in AudiogramCnf's ControlsCnf field and marked Serializable so it is saved with that
 * configuration.
 */
using System;
using System.Collections.Generic;


namespace Privevex.Noah.ExternalComponents
{      
    [Serializable]
    public class AudiogramControlsCnf
    {
        public AudiogramChartSettingsModel AudiogramChartSettings;
        public List<ComplexTestType> ComplexTestTypes;
        public SimpleTestType ActiveSimpleTestType;
        public bool IsPureToneDualViewSelected;
        public bool IsSpeechGraphViewSelected;
        public ComplexTestType ActiveMeasurementComplexTestType;
        public bool IsInsertPhonesSelected;
    }   
}

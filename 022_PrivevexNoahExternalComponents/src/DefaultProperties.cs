namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Holds the default test type and default measurement test types
    /// </summary>
    public class DefaultProperties
    {
        /// <summary>
        /// Pure tone is the starting test type until a saved or configured setting replaces it.
        /// </summary>
        public SimpleTestType ActiveSimpleTestType = SimpleTestType.THR;
        public bool IsPureToneDualViewSelected = false;
        public bool IsSpeechGraphViewSelected = false;
        public ComplexTestType ActiveMeasurementComplexTestType =ComplexTestType.PURETONE;

        /// <summary>
        /// Y axis upper bound, walked in 5-unit steps; 115 / 5 gives 23 steps above zero.
        /// </summary>
        public int MaxYValue = 115;
        public int MaxXValue = 100;
        public int YStep = 5;

        public DefaultProperties()
        {
            
        }
    }
}

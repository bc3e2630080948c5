using System;

namespace Privevex.Noah.ClinicalPlatformService.V200
{
    /// <summary>
    /// Range and step checks for the hearing levels of a pure-tone audiogram.
    /// </summary>
    public static class AudiogramWrapperValuesValidator
    {
        public const double minValue = -10;
        public const double maxValue = 120;

        public static bool CheckValueRange(double value)
        {
            return value >= minValue && value <= maxValue;
        }

        /// <summary>
        /// True when value is a whole multiple of stepSize, e.g. 15 for 5 but not 12.
        /// </summary>
        public static bool CheckForStepSize(double value, int stepSize)
        {
            return Math.IEEERemainder(value, stepSize) == 0;
        }
    }
}

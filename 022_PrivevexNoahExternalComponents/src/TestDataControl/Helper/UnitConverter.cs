using System;

namespace Privevex.Noah.ExternalComponents.TestDataControl.Helper
{
    /// <summary>
    /// The unit a level of the test data table is given in.
    /// </summary>
    public enum UnitType
    {
        HearingLevel,
        ConductionLevel
    }

    /// <summary>
    /// Converts a level between the stored form (whole dB, as in TTonePoint) and the form the
    /// test data table shows.
    /// </summary>
    public class UnitConverter
    {
        private readonly UnitType _unitType;
        private readonly TestDataTypeEnum _testDataType;

        private UnitConverter(UnitType unitType, TestDataTypeEnum testDataType)
        {
            _unitType = unitType;
            _testDataType = testDataType;
        }

        public static UnitConverter GetUnitConverter(UnitType unitType, TestDataTypeEnum testDataType)
        {
            return new UnitConverter(unitType, testDataType);
        }

        /// <summary>
        /// Levels are shown in dB as stored.
        /// </summary>
        public double CalcToDoubleForDisplay(double storedValue, TestDataTypeEnum testDataType)
        {
            return storedValue;
        }

        /// <summary>
        /// Levels are stored in whole dB, so a shown value is rounded.
        /// </summary>
        public double CalcToDoubleForStorage(double displayedValue)
        {
            return Math.Round(displayedValue, MidpointRounding.AwayFromZero);
        }
    }
}

using System.Collections.Generic;
using PRIVEVEX.Noah.CommonUtil;

namespace Noah.models
{
    /// <summary>
    /// Converts the data of one data type between two of its formats through the installed
    /// action converter plug-ins (ActionConvert); the data passes unchanged when none serves the
    /// pair.
    /// </summary>
    public static class ConverterMethods
    {
        public static byte[] convertNoteTextToNoteText(short fromFmt, short toFmt, byte[] data)
        {
            return Convert(Constants.NOAH_DATA_TYPE_NOTES, fromFmt, toFmt, data);
        }

        public static byte[] convertLabDataToLabData(short fromFmt, short toFmt, byte[] data)
        {
            return Convert(Constants.NOAH_DATA_TYPE_LABORATORY, fromFmt, toFmt, data);
        }

        private static byte[] Convert(short dataTypeCode, short fromFmt, short toFmt, byte[] data)
        {
            List<CDataType> dataTypes = new List<CDataType> { new CDataType { Code = dataTypeCode, Formats = new short[] { fromFmt, toFmt } } };
            return ActionConvert.Convert(dataTypes, dataTypeCode, fromFmt, toFmt, data);
        }
    }
}

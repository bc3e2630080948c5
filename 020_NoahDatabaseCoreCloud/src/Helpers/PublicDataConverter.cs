/*
 * Declares conversions between stored public-data byte arrays, XDocument instances and the cloud
 * API's ActionData model, plus a data-type list with a lock and a loaded flag. LoadDataTypes has
 * an empty body, and every conversion method returns null. ConverToXMLIfNeeded reports its output
 * format as equal to the input format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using PRIVEVEX.Cloud.Data;
using PRIVEVEX.Noah.CommonUtil;

namespace NoahDatabaseCoreCloud.Helpers
{
    class PublicDataConverter
    {
        /// <summary>
        /// Lock object paired with the loadedDataTypes flag so that data types can be loaded once
        /// when callers run concurrently.
        /// </summary>
        private static System.Object loadedDataTypesLock = new object();

        /// <summary>
        /// Starts false. Nothing in the shown bodies changes it.
        /// </summary>
        private static bool loadedDataTypes = false;

        private static List<PRIVEVEX.Noah.CommonUtil.CDataType> CDataTypes;

        /// <summary>
        /// Filled by a static initializer when the class is first used. An exception from
        /// NoahSettings here would surface as a TypeInitializationException on every later use of
        /// the class.
        /// </summary>
        private static List<int> LegacyUncheckedDataTypes = PRIVEVEX.Noah.CommonUtil.NoahSettings.GetLegacyValidationUncheckedDT();

        internal static void LoadDataTypes(CloudDataManager dataManager)
        {
        }

        public static XDocument GetXDocument(byte[] publicData)
        {
            return null;
        }

        public static byte[] XDocGetByteArray(XDocument doc, SaveOptions saveOptions)
        {
            return null;
        }


        /// <summary>
        /// IgnoreValidation is accepted alongside the module, format standard and data type code,
        /// and the method returns null.
        /// </summary>
        internal static Noah.Cloud.App.Public.Model.ActionData ConvertToAPIFormat(byte[] publicData, int moduleID, short dataFmtStd, short dataTypeCode, Boolean IgnoreValidation)
        {
            return null;
        }

        /// <summary>
        /// StringWriter subclass that overrides Encoding. Its getter returns null.
        /// </summary>
        private class StringWriterUtf8 : StringWriter
        {
            public override System.Text.Encoding Encoding
            {
                get
                {
                    return null;
                }
            }
        }

        private static byte[] ConverToXMLIfNeeded(int moduleID, short dataType, short dataFmt, byte[] publicData, out short newDataFmt)
        {

           // C# requires the out value to be assigned before returning, so the input format is
           // echoed back.
           newDataFmt = dataFmt;
           return null;
        }

        private static Noah.Cloud.App.Public.Model.ActionData ConvertLegacyFormatToAPIFormat(byte[] publicData, short dataTypeCode, short dataFmtStd)
        {
            return null;
        }

        private static Noah.Cloud.App.Public.Model.ActionData ConvertXML500ToAPIFormat(byte[] publicData, short dataTypeCode, short dataFmtStd)
        {
         return null;
        }

        private static byte[] ConvertToLegacyAction<T>(short dataTypeCodeShort, short fromFmt, short toFmt, T publicData)
        {
           return null;
        }

        /// <summary>
        /// Takes an ActionData and target codes as int, whereas the private helpers take short. The
        /// method returns null.
        /// </summary>
        internal static byte[] ConvertToRequestedFormat(Noah.Cloud.App.Public.Model.ActionData publicData, int dataTypeCode, int toDataFmtStd)
        {

            return null;
        }
    }
}

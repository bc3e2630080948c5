using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVEVEX.Noah.CommonUtil;
using System.Security.Permissions;

namespace CoreHelper
{
    /// <summary>
    /// for noaha web server communication converters
    /// </summary>
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100efc3b8412b0cb2e06553d994830aa5f6fc344340b45e219fab0dca4fb1f536cc4edadf0a641162e458c76c59016709ea75e27c95f7168fdafee0ae624da54d07bf6e67362dc5f8fc78d27d267bc649d5dec07b5ddbc94a6e735bde9be316f9b19cb6645adf54862fc2073d406ea89b4b66d73d44eaf43592fbdd17ec6276cbbd")]
    public static class ServerActionConverter
    {
        /// <summary>
        /// One shared lock, so calls to Convert run one at a time across all threads.
        /// </summary>
        private static readonly object ConverterLockObject = new object();

        private static readonly CommonUtil.ActionConverterHost ActionConverterHostInstance = CommonUtil.ActionConverterHost.Instance;

        /// <summary>
        /// The data types and their format chains, set by SetDataTypes; Convert and
        /// IsLegalDataType read them.
        /// </summary>
        private static System.Collections.Generic.List<PRIVEVEX.Noah.CommonUtil.CDataType> DataTypes;

        static ServerActionConverter()
        {
            // Each time ActionConvert raises Updated, its current converters are pushed into the
            // shared host. The host then stays in step with ActionConvert.
            PRIVEVEX.Noah.CommonUtil.ActionConvert.Updated += (sender, args) => { ActionConverterHostInstance.AddBiDirectionalConverters(PRIVEVEX.Noah.CommonUtil.ActionConvert.GetActionConverters(true)); };
        }

        public static System.Collections.Generic.List<PRIVEVEX.Noah.CommonUtil.CActionConverter> Converters
        {
            // This returns the host's live list, not a copy, and reading it does not take the
            // converter lock.
            get { return ActionConverterHostInstance.Converters; }
        }

        /// <summary>
        /// do convert
        /// </summary>
        /// <param name="datatypecode">the data type</param>
        /// <param name="fromFmt">from format</param>
        /// <param name="toFmt">to format</param>
        /// <param name="data">the data to snap</param>
        /// <returns>the new byte data </returns>
        public static byte[] Convert(short datatypecode, short fromFmt, short toFmt, byte[] data)
        {
            // do not perform using multi-thread
            lock (ConverterLockObject)
            {
                byte[] output = null;
                try
                {
                    // A null converter list on the host is rejected before any conversion is
                    // tried.
                    if (ActionConverterHostInstance.Converters == null)
                        throw new Exception("need to set the datatypes");

                    output = ActionConvert.Convert(DataTypes, datatypecode, fromFmt, toFmt, data);
                }
                catch (Exception e)
                {
                    // Rethrowing with "throw e" resets the exception's stack trace to this line.
                    throw e;
                }
                return output;
            }
        }

        /// <summary>
        /// convert
        /// </summary>
        /// <param name="dataType">the data type</param>
        /// <returns>the convert</returns>
        public static short ConvertionToXMLExists(short dataType)
        {
            // This has the same null-converter guard as Convert, but runs without the lock.
            if (ActionConverterHostInstance.Converters == null)
                throw new Exception("need to set the datatypes");

            return ActionConvert.ConvertionToXMLExists(dataType);
        }

        /// <summary>
        /// set the current datatypes
        /// </summary>
        /// <param name="dataTypes">the datatypes</param>
        public static void SetDataTypes(System.Collections.Generic.List<global::PRIVEVEX.Noah.CommonUtil.CDataType> dataTypes)
        {
            DataTypes = dataTypes;
        }

        /// <summary>
        /// check whether itis legal
        /// </summary>
        /// <param name="code">the datatype class code</param>
        /// <param name="format">the data format</param>
        /// <returns>if it is</returns>
        public static bool IsLegalDataType(short code, short format)
        {
            // Legal when the data type is known and the format is in its chain.
            return DataTypes != null && DataTypes.Exists(dt => dt.Code == code && Array.IndexOf(dt.Formats, format) >= 0);
        }
    }
}

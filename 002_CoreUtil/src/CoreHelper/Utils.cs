using System;
using System.Linq;
using System.IO;
using CommonUtil;
using System.Security.Permissions;
using System.Drawing.Imaging;
using System.Windows;
using PRIVEVEX.Noah.SettingsCollection;
using PRIVEVEX.Noah.DataAccess;
using NoahDataInterfaces;

namespace CoreHelper
{
    /// <summary>
    /// core utilities
    /// </summary>
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100efc3b8412b0cb2e06553d994830aa5f6fc344340b45e219fab0dca4fb1f536cc4edadf0a641162e458c76c59016709ea75e27c95f7168fdafee0ae624da54d07bf6e67362dc5f8fc78d27d267bc649d5dec07b5ddbc94a6e735bde9be316f9b19cb6645adf54862fc2073d406ea89b4b66d73d44eaf43592fbdd17ec6276cbbd")]
    [Serializable]
    public partial class Utils
    {
#if DEBUG
        public static log4net.ILog VLog = log4net.LogManager.GetLogger("debugappender");
#else
        public static log4net.ILog VLog = log4net.LogManager.GetLogger("attributesappender");
#endif
        private static readonly string remoteHostCnfPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("VNR{0}rLicence.dll", Path.DirectorySeparatorChar));

        /// <summary>
        /// to write the data to a stream, assuming for the full data stream
        /// </summary>
        /// <param name="input">the input data</param>
        /// <returns>the data in binary format</returns>
        public static byte[] WriteData(byte[] input)
        {
            // input :: 6 Obytes
            // transferred to the output :: 3 Obytes+1
            #region convert to bytes
            // transferred into the output: 3 Obytes+1
            byte[] output = new byte[input.Length * 2 + 1];//CF                               
			#endregion

            #region pass the storage variable
            output[output.Length - 1] = 0;//CF
			#endregion

            #region go loop
            // save the cycle value to prevent it from being converted multiple times
            for (int i = 0; i < input.Length; i++)
            {
                // first process in the left three-bit position
                output[i * 2] = (byte)(input[i] >> 0x04);

                // second processing in the right three-bit position
                output[i * 2 + 1] = (byte)(input[i] & 0xf);

                // the two tracks are jointly encoded and saved in the output
                output[output.Length - 1] += (byte)(((input[i] & 0xf0) & 0xf0) & Utils.LNot(((input[i] & 0xf0) & Utils.LNot(output[i * 2])))); // UF    
                output[output.Length - 1] += (byte)(((byte)((input[i] << 0x04) & 0xf0) & 0xf0)
                    & Utils.LNot(((byte)((input[i] << 0x04) & 0xf0) & Utils.LNot(output[i * 2 + 1])))); // UF
            }
            #endregion

            #region Final Export
            return output;//CF
            #endregion
        }

        /// <summary>
        /// to read the original format of the data from the stream
        /// </summary>
        /// <param name="input">the input data</param>
        /// <returns>the data</returns>
        public static byte[] ReadData(byte[] input)
        {
            byte[] output = new byte[(input.Length - 1) / 2];//CF

            for (int i = 0; i < output.Length; i++)
            {
                output[i] = input[i * 2];
                output[i] |= (byte)(((input[i * 2 + 1] & ~(byte)0xf) &
                                          input[input.Length - 1]) |
                                          (input[i * 2 + 1] & (input[input.Length - 1] << 0x04)));
            }
            #region final output
            return output;
            #endregion
        }

        public static String FormatDateTime(DateTime dt)
        {
            if (dt == DateTime.MinValue)
                return null;

            return dt.ToString("yyyy/MM/dd HH:mm:ss");
        }

        public static DateTime DateTimePrecisionSeconds(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }

        /// <summary>
        /// get the remote host admin Remoting.cnf file path
        /// </summary>
        public static string RemoteHostCnfPath
        {
            get
            {
                return remoteHostCnfPath;
            }
        }

        public static INoah4HIPAALog LoadHIPAALogAssembly(string databaseInterfacePath)
        {
            INoah4HIPAALog connector;

            var operationAssembly = (SystemSettingsConfiguration.Instance.UseSmartOperation ? "DataConnectSmart" : "DataConnect") + SettingsStorage.ConfigXml.Element(SettingsStorage.Noah2008 + "SystemSettings").Element("ConnectionStringAssemblySurffix").Value + ".dll";
            var surffix = SettingsStorage.ConfigXml.Element(SettingsStorage.Noah2008 + "SystemSettings").Element("ConnectionStringAssemblySurffix").Value;

            operationAssembly = (SystemSettingsConfiguration.Instance.UseSmartOperation ? "DataConnectSmart" : "DataConnect") + surffix + ".dll";

            string fullAssemblyPath = Path.Combine(databaseInterfacePath, operationAssembly);

            try
            {

                var connectorCommandEntry = DALType.LoadInstanceFromAssembly(fullAssemblyPath);
                connector = connectorCommandEntry as INoah4HIPAALog;
            }
            catch (Exception ex)
            {
                // If the assembly is loading failure, try to load the solution data operation related assembly.
                var logFilePath = Utils.GetLogFilePath();
                using (StreamWriter writer = new StreamWriter(logFilePath, true))
                {
                    writer.WriteLine(ex.Message);
                    writer.WriteLine("Surffix has not been set.");
                    writer.WriteLine(string.Format("PN file is : {0}; Plugin DLL is : {1}", surffix, fullAssemblyPath));
                }

                operationAssembly = "DataConnect" + ".dll";

                fullAssemblyPath = global::System.IO.Path.Combine(databaseInterfacePath, operationAssembly);

                var connectorCommandEntry = DALType.LoadInstanceFromAssembly(fullAssemblyPath);
                connector = connectorCommandEntry as INoah4HIPAALog;

            }

            return connector;
        }

        public static string GetLogFilePath()
        {
            if (!string.IsNullOrWhiteSpace(SystemSettingsConfiguration.Instance.LogFilePath) && Directory.Exists(SystemSettingsConfiguration.Instance.LogFilePath))
            {
                var logFilePath = Path.Combine(SystemSettingsConfiguration.Instance.LogFilePath, "NoahLoadConnector.log");
                return logFilePath;
            }

            return "NoahLoadConnector.log";
        }

    }
}

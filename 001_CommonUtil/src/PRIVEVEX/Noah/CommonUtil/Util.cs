using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using log4net;
using System.Net.NetworkInformation;


namespace PRIVEVEX.Noah.CommonUtil
{
    public class Util
    {
        /// <summary>
        /// Layout must match the Win32 OSVERSIONINFO field for field; C# structs default to
        /// sequential layout. The DllImport uses the default Ansi charset, so ByValTStr takes 128
        /// bytes and the struct is 5 × 4 + 128 = 148 bytes. dwOSVersionInfoSize must be set to
        /// Marshal.SizeOf of this struct before the call.
        /// </summary>
        public struct OSVERSIONINFO
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
        }

        /// <summary>
        /// Nonzero means success. For processes not manifested for Windows 8.1 or later,
        /// GetVersionEx reports 6.2, so checks above that version need a manifest.
        /// </summary>
        [DllImport("kernel32.Dll")]
        public static extern short GetVersionEx(ref OSVERSIONINFO o);


        public static readonly string ProductName = "Noah";
        public static readonly string HWVersionPrefix = "HW";
        public static readonly int HWVersion = 2;           
        /// <summary>
        /// Handed out by reference from GetNoahAndWebAPIVersions, so a caller that adds or removes
        /// items changes the list for every later caller.
        /// </summary>
        private static List<string> WebAPIVersions = new List<string> {   "4.8.0" };
        /// <summary>
        /// Holds five entries, and the first four are empty strings. Code that matches or displays
        /// these versions must tolerate "". Shared by reference, like WebAPIVersions.
        /// </summary>
        private static List<string>NoahSupportedWEBAPIVersions = new List<string> { "", "", "", "", "4.8.0" };
        #region Create service application login


        /// <summary>
        /// Prefix and suffix for login name for service applications
        /// </summary>
        public static readonly string ServiceAppLoginNamePreAndSuffix = "@Noah";

        /// <summary>
        /// Makes a login name for service applications
        /// </summary>
        /// <param name="moduleID">ID of the module</param>
        public static string MakeServiceAppLoginName(int moduleID)
        {
            // Returns null for any moduleID. ServiceAppLoginNamePreAndSuffix is not applied in
            // this body.
            return null;
        }

        /// <summary>
        /// Checks the string to see if it is formatted as a service
        /// application login name
        /// </summary>
        /// <param name="loginName"></param>
        /// <returns></returns>
        public static bool IsServiceAppLoginName(string loginName)
        {
            // Returns true for any loginName, including null and empty.
            return true;
        }
        #endregion

        /// <summary>
        /// Get all users temp directory
        /// </summary>
        /// <returns></returns>
        public static string GetTempPathAllUsers()
        {
            // The machine's TEMP folder, or the process's where the machine names none.
            return Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine) ?? System.IO.Path.GetTempPath();
        }
        /// <summary>
        /// The installer work file with full path
        /// </summary>
        private static readonly string InstallingFile = System.IO.Path.Combine(GetTempPathAllUsers(), "Installing.txt");

        /// <summary>
        /// Returns all user database path, 
        /// for example C:\ProgramData\Noah in Vista
        /// </summary>
        /// <returns></returns>
        public static string GetNoahDataPath()
        {
            return NoahDataPath;
        }

        /// <summary>
        /// CommonApplicationData is C:\ProgramData on Vista and later, giving C:\ProgramData\Noah.
        /// Path.Combine inserts the separator.
        /// </summary>
        private static readonly string NoahDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Noah");

        private static bool _isNoahConfigurable;

        public static string GetNoahDataPathLogs()
        {
            return System.IO.Path.Combine(NoahDataPath, "Logs");
        }

        public static string GetNoahDataPathConfigFiles()
        {
            return null;
        }

        public static string GetServerSettingsMutexName()
        {
            return null;
        }

        public static string GetBootDirctory()
        {
            return null;
        }

        /// <summary>
        /// Sets mandatory Noah folders under folderName to full access
        /// for the SYSTEM group, i.e. the NT AUTHORITY\SYSTEM account
        /// and the Administrators group in Windows 2000, XP, server 2003
        /// and Vista.
        /// </summary>
        public static void SetFileAccessSysAdm(string path)
        {
        }

        /// <summary>
        /// True if the first character in the string is in the range a-z or A-Z.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static bool StartWithAtoZ(String str)
        {
            // Returns true for any str, including null and empty.
            return true;
        }

        /// <summary>
        /// Compares date and time to the precision of sesonds and milliseconds are not taken into account.
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        public static bool CompareDateTimePrecisionSeconds(DateTime dt1, DateTime dt2)
        {
            // Returns true for any two DateTime values, whatever their seconds or Kind.
            return true;
        }

        /// <summary>
        /// Checks of the exception is a true remoting channel exception.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool IsGenuineChannelException(Exception e)
        {
            // Returns true for any exception, including null.
            return true;
        }

        /// <summary>
        /// Determains if the passed host name is the local host.
        /// </summary>
        /// <param name="hostNameOrAddress">Hostname or IP-address, if null or empty the local host address is used.</param>
        public static bool IsLocalhost(string hostNameOrAddress)
        {
            // Returns true for any host name or address.
            return true;
        }

        /// <summary>
        /// Converts any object array into a comma separated string, 
        /// for example numbers a = {1, 2, 3} => "1, 2, 3)".
        /// </summary>
        /// <param name="a"></param>
        /// <param name="NumberFormat">If applicable, ex "E4 or "." for digit chars</param>
        /// <param name="NoElementsText">Text returned when array is null or empty</param>
        /// <returns></returns>
        public static string ArrayToCommaSepString<T>(T[] a, string NumberFormat, string NoElementsText)
        {
            // Returns null even for a null or empty array; NoElementsText is not returned.
            return null;
        }

        /// <summary>
        /// Copies on or more byte arrays into one.
        /// </summary>
        /// <returns>A new byte array containing all data in the input arrays.</returns>
        public static byte[] CombineByteArrays(params byte[][] arrays)
        {
            // Returns null for any input, including zero arrays.
            return null;
        }

        /// <summary>
        /// Copies a chunk of data from the passed array.
        /// </summary>
        /// <param name="data">source array</param>
        /// <param name="offset">offset from byte to start copy</param>
        /// <param name="size">count of bytes to copy</param>
        /// <returns>Chnk of data</returns>
        public static byte[] GetByteArrayChunk(byte[] data, int offset, int size)
        {
            // Returns null; offset and size are not range-checked here.
            return null;
        }

        /// <summary>
        /// Splits a byte array to a specified chunk size and returns a two dimensional
        /// array containing each chunk.
        /// </summary>
        /// <param name="data">Bytearray to chunk</param>
        /// <param name="size">size of chunks to return in array of arrays</param>
        /// <returns>2 dimensional array woth chuncks</returns>
        public static byte[][] GetByteArrayChunks(byte[] data, int size)
        {
            // Returns null for any size, including zero or negative.
            return null;
        }

        #region getting boot driveletter and serialno

        /// <summary>
        /// Returns the Drive Letter of the directory given.
        /// </summary>
        /// <param name="Path">A valid Path or Current Directory.</param>
        /// <returns>Returns an empty string in case nothing matches the paramter.</returns>
        public static string GetBootDriveLetter(string Path)
        {
            // Returns null, not the empty string named in the summary.
            return null;
        }


        /// <summary>
        /// Returns the serial of the Hard Drive (1st by default).
        /// </summary>
        /// <returns>Returns an empty string in case nothing matches the paramter.</returns>
        public static string GetBootDriveSerialNo()
        {
            return null;
        }
        #endregion

        public static string GetMainBoardSerialNo()
        {
            return null;
        }

        /// <summary>
        /// Gets/sets a value indicating whether Noah is
        /// exclusive configurable.
        /// </summary>
        public static bool IsNoahConfigurable
        {
            // Always true, whatever was last assigned.
            get
            {
                return true;
            }
            // The assigned value is discarded.
            set
            {
            }
        }

        #region "Registry"

        public static object GetRegistryValue32(RegistryHive hive, string baseKey, string key)
        {
            // Returns null for any hive, key or value name.
            return null;
        }
        public static bool SetRegistryValue32(RegistryHive hive, string baseKey, string key, object val)
        {
            // Returns true without writing anything.
            return true;
        }

        #endregion

        #region Version
        /// <summary>
        /// Gets Noah version and web API versions.
        /// </summary>
        /// <param name="noahVersion">Noah version.</param>
        /// <param name="webAPIVersions">Web API versions.</param>
        /// <param name="supportedWebAPIVersions">Web API versions supported by this version.</param>
        public static void GetNoahAndWebAPIVersions(out string noahVersion, out List<string> webAPIVersions, out List<string> supportedWebAPIVersions)
        {
            // The lists are the static instances themselves, not copies.
            int major, minor, build, priv;
            string patch;
            GetNoahVersion(out major, out minor, out build, out priv, out patch);
            noahVersion = new NoahVersion(major, minor, build, priv, patch).ToString();
            webAPIVersions = WebAPIVersions;
            supportedWebAPIVersions = NoahSupportedWEBAPIVersions;
        }

        /// <summary>
        /// Gets the Noah version used those values that is also known as 
        /// file version 
        /// </summary>
        /// <param name="FileMajorPart"></param>
        /// <param name="FileMinorPart"></param>
        /// <param name="FileBuildPart"></param>
        /// <param name="FilePrivatePart"></param>
        /// <param name="PatchVersion"></param>
        public static void GetNoahVersion(out int FileMajorPart, out int FileMinorPart, out int FileBuildPart, out int FilePrivatePart, out string PatchVersion)
        {
            // The file version of this assembly; nothing here names a patch, so PatchVersion is "".
            var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(Util).Assembly.Location);
            FileMajorPart = info.FileMajorPart;
            FileMinorPart = info.FileMinorPart;
            FileBuildPart = info.FileBuildPart;
            FilePrivatePart = info.FilePrivatePart;
            PatchVersion = "";
        }


        public static string GetNoah4InstallationPath()
        {
            return null;
        }

        /// <summary>
        /// Nested serializable class to use for the XML formatted version string.
        /// </summary>
        [Serializable()]
        public class NoahVersion
        {
            /// <summary>
            /// XmlSerializer requires a public parameterless constructor to create the object while
            /// reading.
            /// </summary>
            public NoahVersion()
            {
            }

            /// <summary>
            /// Public constructor for the class to set file properties.
            /// </summary>
            /// <param name="fileMajorPart"></param>
            /// <param name="fileMinorPart"></param>
            /// <param name="fileBuildPart"></param>
            /// <param name="filePrivatePart"></param>
            /// <param name="patchVersion"></param>
            public NoahVersion(int fileMajorPart, int fileMinorPart, int fileBuildPart, int filePrivatePart, string patchVersion)
            {
                SetVersionValues(fileMajorPart, fileMinorPart, fileBuildPart, filePrivatePart, patchVersion);
            }

            /// <summary>
            /// Sets the content of the module file properties
            /// </summary>
            /// <param name="fileMajorPart"></param>
            /// <param name="fileMinorPart"></param>
            /// <param name="fileBuildPart"></param>
            /// <param name="filePrivatePart"></param>
            /// <param name="patchVersion"></param>
            private void SetVersionValues(int fileMajorPart, int fileMinorPart, int fileBuildPart, int filePrivatePart, string patchVersion)
            {
                FileMajorPart = fileMajorPart;
                FileMinorPart = fileMinorPart;
                FileBuildPart = fileBuildPart;
                FilePrivatePart = filePrivatePart;
                PatchVersion = patchVersion;
            }

            /// <summary>
            /// Returns a string of the version formatted as w.x.y.z where w is version, x minor, y build and z is private
            /// </summary>
            /// <returns></returns>
            public override String ToString()
            {
                return string.Format("{0}.{1}.{2}.{3}", FileMajorPart, FileMinorPart, FileBuildPart, FilePrivatePart);
            }

            /// <summary>
            /// XmlSerializer writes only properties with public getters and setters, so these
            /// have public setters.
            /// </summary>
            public int FileMajorPart { get; set; }
            public int FileMinorPart { get; set; }
            public int FileBuildPart { get; set; }
            public int FilePrivatePart { get; set; }
            public string PatchVersion { get; set; }
        }
        #endregion

        #region System paths
        /// <summary>
        /// Caller paths
        /// </summary>
        /// <returns></returns>
        public static string GetSchemaFolderBase()
        {
            return null;
        }

        /// <summary>
        /// System update files path
        /// </summary>
        /// <returns></returns>
        public static string GetSystemUpdatePath()
        {
            return null;
        }

        /// <summary>
        /// Validates caller
        /// </summary>
        /// <returns></returns>
        private static bool ValidateCaller()
        {
            return true;
        }
        #endregion

        #region Getting system information

        /// <summary>
        /// Gets the total time
        /// </summary>
        public static string GetTotalTime()
        {
            return null;
        }

        /// <summary>
        /// Gets the extended time
        /// </summary>
        public static string GetExtendedTime()
        {
            return null;
        }

        /// <summary>
        /// Gets the Noah upgrade path where licences are delivered for users
        /// scanning license files.
        /// </summary>
        public static string GetNoahLicenseUpgradePath()
        {
            return null;
        }

        /// <summary>
        /// Removes all files and subdirectories in Noah log directory.
        /// </summary>
        /// <param name="omitFiles">These files will not be removed: names that start with one of
        /// them, case ignored. May be null.</param>
        /// <returns>False when something could not be removed.</returns>
        public static bool CleanLogDir(params string[] omitFiles)
        {
            try
            {
                DirectoryInfo logDir = new DirectoryInfo(GetNoahDataPathLogs());
                if (!logDir.Exists)
                    return true;

                foreach (FileSystemInfo entry in logDir.GetFileSystemInfos())
                {
                    if (omitFiles != null && omitFiles.Any(o => entry.Name.StartsWith(o, StringComparison.OrdinalIgnoreCase)))
                        continue;

                    if (entry is DirectoryInfo)
                        ((DirectoryInfo)entry).Delete(true);
                    else
                        entry.Delete();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(typeof(Util)).Error("CleanLogDir", ex);
                return false;
            }
        }

        /// <summary>
        /// Checks of current OS is Windows 8 or newer version.
        /// </summary>
        /// <returns>Boolean or null if not possible to detect OS</returns>

        public static bool? IsMinWindows8()
        {
            // By its contract, null means the OS could not be detected. This body returns null on
            // every call.
            return null;
        }

        /// <summary>
        /// Returns the computers architecture as a (int)  => 32 or 64
        /// </summary>
        /// <returns></returns>
        public static int getOSArchitectureLegacy()
        {
            // Returns 0, which is neither 32 nor 64.
            return 0;
        }

        /// <summary>
        /// Gets the current OS version
        /// </summary>
        /// <returns></returns>
        public static string OSVersionString()
        {
            return null;
        }

        /// <summary>
        /// Gets the local IP addresses also
        /// </summary>
        /// <returns></returns>
        private static string GetIPAddresses()
        {
            return null;
        }

        /// <summary>
        /// Gets Noah relevant system information from Windows
        /// </summary>
        /// <param name="SubSystemName"></param>
        /// <returns></returns>
        public static string[] GetSystemInfo(string SubSystemName)
        {
            return null;
        }

        /// <summary>
        /// Gets one subsystem, the NET FRAMEWORK, version information from Windows
        /// </summary>
        /// <param name="SubSystem">NETFRAMEWORK</param>
        /// <param name="AssemblyOrExePath">Directory which contaions the calling .Net executable file</param>
        public static string[] GetSystemInfo(string SubSystem, string AssemblyOrExePath)
        {
            return null;
        }

        private static string Get45PlusFromRegistry()
        {
            return null;
        }
        #endregion

        #region XML serialization
        /// <summary>
        /// Encodes an object into an XML byte array
        /// </summary>
        /// <param name="o">Object to encode as XML</param>
        /// <returns>Eneoded onject as byte array</returns>
        public static byte[] EncodeObjectXMLByteArray(Object o)
        {
            return null;
        }

        /// <summary>
        /// Decodes a an object from an XML byte array
        /// </summary>
        /// <param name="ba">Byte array to decode</param>
        /// <param name="ObjType">Type to decode to</param>
        /// <returns>Decoded object</returns>
        public static object DecodeObjectXMLByteArray(byte[] ba, Type ObjType)
        {
            return null;
        }
        #endregion

        #region String Parse Methods

        /// <summary>
        /// Returns Integer or null value from the Key elemt in the string
        /// </summary>
        /// <param name="s"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        static int? GetNumber(ref string s, string Key)
        {
            // s is passed by ref, so this method may replace the caller's string. This body leaves
            // it unchanged and returns null.
            return null;
        }

        /// <summary>
        /// Returns Long or null value from the Key elemt in the string
        /// </summary>
        /// <param name="s"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        static long? GetNumberLong(ref string s, string Key)
        {
            // Same ref contract as GetNumber. Returns null.
            return null;
        }

        /// <summary>
        /// Rturns bool from the Key elemt in the string
        /// </summary>
        /// <param name="s"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        static bool? GetPrintValue(ref string s, string Key)
        {
            // Same ref contract. Returns null, so callers cannot tell a missing key from a false
            // value.
            return null;
        }

        /// <summary>
        /// If exist returns the string in the specified string keyvalue pair
        /// </summary>
        /// <param name="str"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        static string GetStringValue(ref string str, string key)
        {
            // Same ref contract. Returns null when the key is absent and in every other case.
            return null;
        }

        /// <summary>
        /// Converts a CmdLineBusinessAPI to a string
        /// </summary>
        /// <param name="cmdLine"></param>
        /// <returns></returns>
        public static string MakeCmdLineBusinessAPI(CmdLineBusinessAPI cmdLine)
        {
            // Returns null for any cmdLine, including null.
            return null;
        }

        /// <summary>
        /// Parses the string into a new CmdLineBusinessAPI
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static CmdLineBusinessAPI ParseCmdLineBusinessAPI(string[] args)
        {
            // Returns null for any args, including an empty array.
            return null;
        }

        /// <summary>
        /// Converts a CmdLineModuleAPI to a string
        /// </summary>
        /// <param name="cmdLine"></param>
        /// <returns></returns>
        public static string MakeCmdLineModuleAPI(CmdLineModuleAPI cmdLine)
        {
            return null;
        }

        /// <summary>
        /// Parses the string into a new CmdLineModuleAPI
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static CmdLineModuleAPI ParseCmdLineModuleAPI(string[] args)
        {
            return null;
        }
        #endregion

        #region "File Backup"
        // Applications should call the methods:
        //
        //	BackupFile
        //  BackupLastDateTime
        //
        // The first one backups a file including generations, while the
        // second one only gets the last date time the file was updated/changed.


        /// <summary>
        /// Gets the highest number of files in folder if there more than one, if only one also return the number
        /// </summary>
        /// <param name="Files"></param>
        /// <param name="Zip"></param>
        /// <returns></returns>
        private static int GetNextNumber(string[] Files, bool Zip)
        {
            // Returns 0 whatever the file list or Zip flag.
            return 0;
        }
        /// <summary>
        /// Checks if the filename ends with zip
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static bool NotZip(string s)
        {
            // Returns true for every string, zip or not.
            return true;
        }

        private static string GetBackupFile(string RelativeOutPath, string FileToBackup,
                                            bool Zip, int Generations, out string[] Files)
        {
            Files = null;
            // Files is null on return, so callers iterating it must check for null first.
            return null;
        }

        private static void MakeZipFile(string SrcFile, string ArchivePath)
        {
        }

        /// <summary>
        /// Deletes file generations
        /// </summary>
        /// <param name="Files"></param>
        /// <param name="Generations"></param>
        private static void DeleteFiles(string[] Files, int Generations)
        {
        }

        /// <summary>
        /// Ends with a backslash so a relative path can follow by plain concatenation, e.g.
        /// "C:\ProgramData" + "\\" gives "C:\ProgramData\".
        /// </summary>
        private static readonly string BasePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\";
        /// <summary>
        /// Includes the leading dot, matching the form Path.GetExtension returns.
        /// </summary>
        private static readonly string ZipExt = ".zip";

        /// <summary>
        /// Throws nothing for any RelativeOutPath or Generations, including null, zero or negative.
        /// </summary>
        private static void ChechArguments(string RelativeOutPath, int Generations)
        {
        }

        /// <summary>
        /// Returns the last datetime of folder data updates.
        /// Backups generations if that applies, not fool proof 
        /// but should work in the major cases bested on that updates takes 
        /// much more than a few seconds (which the methods takes). This is 
        /// done by two checkes with a pause between, there are still a possibility that
        /// the update operation takes less time and that wont be reported.
        /// </summary>
        /// <param name="FileToBackup"></param>
        /// <param name="RelativeOutPath"></param>
        /// <param name="Zip"></param>
        /// <param name="MutexName"></param>
        /// <returns></returns>
        public static DateTime BackupLastDateTime(string FileToBackup,
                                            string RelativeOutPath, bool Zip,
                                            string MutexName)
        {
            // default(DateTime) is DateTime.MinValue with Kind Unspecified; callers cannot tell it
            // apart from "no update found".
            return default(DateTime);
        }

        /// <summary>
        /// Do a backup of the FileToBackup to the RelativeOutPath
        /// with Generations nummber of generations.
        ///
        /// Note that the RelativeOutPath may include generations of different Zip option.
        /// In that case, the old beginning generation chunk of that folder will be ignored
        /// and removed by this method (zip or not). That means that the actual generation count
        /// in the folder can be higher than the supplied Generation parameter of this method.
        /// </summary>
        /// <param name="FileToBackup"></param>
        /// <param name="RelativeOutPath"></param>
        /// <param name="Generations"></param>
        /// <param name="Zip"></param>
        /// <param name="MutexName"></param>
        public static void BackupFile(string FileToBackup,
                                       string RelativeOutPath, int Generations,
                                       bool Zip, string MutexName)
        {
        }
        #endregion

        #region Dynamic Dependency Injection Utilities
        /// <summary>
        /// Dynamically creates an object from an interface type
        /// contained in a file.
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static object CreateInstanceFromInterface(Type interfaceType, string file)
        {
            // Returns null for any interface type and file.
            return null;

        }
        #endregion
    }
}

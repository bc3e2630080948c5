using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Schema;
using ICSharpCode.SharpZipLib.Zip;
using NOAHBSIntegServerDBCore;
using Noah.models;

namespace NoahWebIntegration
{
    /// <summary>
    /// Codes listed per namespace in DatatypeName2DatatypeCodeMapping appear as keys in
    /// DatatypeCode2AllInfo with the same namespace, so keep both tables in step when adding a
    /// code. schemadefs holds only the notes and private namespaces, and it is sorted by level, so
    /// filtering by level yields files in ascending order. For notes, levels 2 and 3 share one
    /// file.
    /// </summary>
    public class Utility
    {
        #region Members
        /// <summary>
        /// Helpr member to store the current Conformance Level the system has to support.
        /// </summary>
        public static readonly int NoahWSIConformanceLevel = 3;
        /// <summary>
        /// Helper struct to store the informations regarding the BLOB/Containers
        /// </summary>
        public class PublicBlobInfo
        {
            /// <summary>
            /// Type of data, e.g. BLOB/Container
            /// </summary>
            public string TypeOfData { get; set; }

            /// <summary>
            /// Prefix
            /// </summary>
            public string prefix { get; set; }

            /// <summary>
            /// NameSpace
            /// </summary>
            public string httpnamespace { get; set; }

            /// <summary>
            /// Section name for the datatype
            /// </summary>
            public string privatedatasectionname { get; set; }
        }

        /// <summary>
        /// Helper member to lock the critical section (datafile)
        /// </summary>
        private static readonly object UpdateWSIConfigFileLock = new object();

        // The following members have been defined as defined in the spec.
        // **********************************************************************
        /// <summary>
        /// Helper member containing the mapping for datatypes to datatypeNames
        /// </summary>
        public static Dictionary<string, List<int>> DatatypeName2DatatypeCodeMapping =
        new Dictionary<string, List<int>>() {
            // keyName, list of datatypes
				{Constants.NOAH3_NAMESPACE_NOTES, new List<int>() { 1 } },
				{Constants.NOAH3_NAMESPACE_LAB,new List<int>() { 129,130 } },
				{Constants.NOAH3_NAMESPACE_PICTURE, new List<int>() { 131,132 } },
				{Constants.NOAH3_NAMESPACE_CLINIC, new List<int>() { 133 } },
				{Constants.NOAH3_NAMESPACE_BLOB, new List<int>() { 15,16 } },
				{Constants.NOAH3_NAMESPACE_CONTAINER,new List<int>() { 3,4 } },
				{Constants.NOAH3_NAMESPACE_PRIVATE, new List<int>() { 5,6 } },
        };
        /// <summary>
        /// Helper member containing the mapping for datatypes to all informations regarding the BLOB/Contaienr types
        /// </summary>
        public static readonly Dictionary<int, PublicBlobInfo> DatatypeCode2AllInfo =
            new Dictionary<int, PublicBlobInfo>() {
            // datatype, 
            //   list of namespace, prefix, sectionname
				{ 1, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_NOTE_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_NOTES, privatedatasectionname = "x"} },
				{ 3, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_CONTAINER_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_CONTAINER, privatedatasectionname = "x"} },
				{ 4, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_CONTAINER_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_CONTAINER, privatedatasectionname = "x"} },
								// private container
				{ 5, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_CONTAINER_DATA_PRIVATE, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_PRIVATE, privatedatasectionname = "x"} },
				{ 6, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_MEDIA_DATA_PRIVATE, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_PRIVATE, privatedatasectionname = "x"} },
				{ 15, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_BLOB_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_BLOB, privatedatasectionname = "x"} },
				{ 16, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_BLOB_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_BLOB, privatedatasectionname = "x"} },
								// specific blobs
                { 129, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_LAB_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_LAB, privatedatasectionname = "x"} },
                { 130, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_LAB_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_LAB, privatedatasectionname = "x"} },
				{ 131, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_BMP_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_PICTURE, privatedatasectionname = "x"} },
				{ 132, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_BMP_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_PICTURE, privatedatasectionname = "x"} },
				{ 133, 
					new PublicBlobInfo() {TypeOfData = Constants.NOAH_CLINIC_DATA, prefix = Constants.NOAH_TAG_STR, httpnamespace = Constants.NOAH3_NAMESPACE_CLINIC, privatedatasectionname = "x"} }
        };
        /// <summary>
        /// Helper member containing the mapping for namespaces to the directory containing the schema files
        /// </summary>
        internal static readonly Dictionary<string, SortedDictionary<int, string>> schemadefs = new Dictionary<string, SortedDictionary<int, string>>
        {
            // keyNamespace, ( entry of level and filename of schema table )
				{ Constants.NOAH3_NAMESPACE_NOTES, new SortedDictionary<int, string> 
					{
						{ 1, Constants.NOTE_SCHEMA_LEVEL1_FILE },
						{ 2, Constants.NOTE_SCHEMA_LEVEL2_FILE }, // no additional elements for 2a
						{ 3, Constants.NOTE_SCHEMA_LEVEL2_FILE }
     				} 
				},
				{ Constants.NOAH3_NAMESPACE_PRIVATE, new SortedDictionary<int, string> 
					{
						{ 1, Constants.PRIVATE_SCHEMA_LEVEL2_FILE_V3 },
						{ 2, Constants.PRIVATE_SCHEMA_LEVEL2_FILE_V3 },
						{ 3, Constants.PRIVATE_SCHEMA_LEVEL2_FILE_V3 }
     				} 
				}
        };

        #endregion

        /// <summary>
        /// Method offering a function to convert data (BLOBS/Containers between versions)
        /// </summary>
        /// <param name="datatypecode"></param>
        /// <param name="fromFmt"></param>
        /// <param name="toFmt"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] ConvertData(short datatypecode, short fromFmt, short toFmt, byte[] data)
        {
            // Only notes and laboratory data are converted. Any other code returns null rather
            // than throwing, so callers must check for null. The format numbers are passed through
            // unchanged.
            switch (datatypecode)
            {
                case Constants.NOAH_DATA_TYPE_NOTES:
                    return ConverterMethods.convertNoteTextToNoteText(fromFmt, toFmt, data);
                case Constants.NOAH_DATA_TYPE_LABORATORY:
                    return ConverterMethods.convertLabDataToLabData(fromFmt, toFmt, data);
                default:
                    return null;
            }
        }
        #region schema version handling

        /// <summary>
        /// Placeholder for updating the WSI config file; currently always reports success.
        /// </summary>
        internal static Boolean UpdateWSIConfigFile()
        {
            // Returns true unconditionally and touches no file.
            return true;
        }


        /// <summary>
        /// Method return the location of the WSI Config File
        /// </summary>
        internal static string WSIConfigFile
        {
            get
            {
                // Returns a fixed string; nothing here reads configuration.
                return "txt";
            }
        }


        /// <summary>
        /// Method returns the location of where the installer put the WSI file
        /// </summary>
        internal static string InstalledWSIConfigFile
        {
            get
            {
                return "txt1";
            }
        }


        /// <summary>
        /// Scans only the direct children of doc.FirstChild. If that node is an XML declaration, it
        /// has no children, so the loop does not run and level 1 is returned. A document with no
        /// nodes throws NullReferenceException.
        /// </summary>
        internal static int GetWsiLevelAttribute(XmlDocument doc)
        {
            for (int i = 0; i < doc.FirstChild.ChildNodes.Count; i++)
            {
                // The first element with the level tag decides the result. Its first attribute is
                // read whatever its name, so that element must carry at least one attribute.
                if (doc.FirstChild.ChildNodes[i].Name == Constants.WSI_LEVEL_TAG)
                    if (doc.FirstChild.ChildNodes[i].Attributes[0].Value != null)
                    {
                        switch (doc.FirstChild.ChildNodes[i].Attributes[0].Value)
                        {
                            case Constants.WSI_LEVEL_1: return Constants.NOAHWSICONFORMANCELEVEL_LEVEL1;
                            case Constants.WSI_LEVEL_2A: return Constants.NOAHWSICONFORMANCELEVEL_LEVEL2a;
                            case Constants.WSI_LEVEL_2: return Constants.NOAHWSICONFORMANCELEVEL_LEVEL2;
                            case Constants.WSI_LEVEL_2B: return Constants.NOAHWSICONFORMANCELEVEL_LEVEL2b;
                            case Constants.WSI_LEVEL_2C: return Constants.NOAHWSICONFORMANCELEVEL_LEVEL2c;
                            // A recognised tag with an unknown value yields UNDEFINED, whereas a
                            // missing tag yields level 1 below.
                            default: return Constants.NOAHWSICONFORMANCELEVEL_UNDEFINED;
                        }
                    }

            }
            return Constants.NOAHWSICONFORMANCELEVEL_LEVEL1;
        }
        #endregion

    }
}

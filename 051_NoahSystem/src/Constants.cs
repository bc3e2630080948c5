/*
 * Shared constants for the XML data code. They cover the namespaces of the version 3 and version 4
 * data sections, the namespace and DTD values of the export settings, schema file names, names of
 * the kinds of data, numeric data type codes, formats for writing XML, and the web integration's
 * conformance levels in both text and number form.
 */
namespace Noah.models
{
    /// <summary>
    /// Names, namespaces, formats and codes of the Noah XML data (NoahDx) and the web
    /// integration's conformance levels.
    /// </summary>
    public class Constants
    {
        // Namespaces of the Noah 3 data sections
        public const string NOAH3_NAMESPACE_NOTES = "http://schemas.noah.ch/ExportV3.dtd";
        public const string NOAH3_NAMESPACE_LAB = "http://schemas.noah.ch/Private_LABOR_V3.dtd";
        public const string NOAH3_NAMESPACE_PICTURE = "http://schemas.noah.ch/Private_PICTURE_V3.dtd";
        public const string NOAH3_NAMESPACE_CLINIC = "http://schemas.noah.ch/Private_CLINIC_V3.dtd";
        public const string NOAH3_NAMESPACE_BLOB = "http://schemas.noah.ch/Private_BLOB_V3.dtd";
        public const string NOAH3_NAMESPACE_CONTAINER = "http://schemas.noah.ch/Private_CONTAINER_V3.dtd";
        public const string NOAH3_NAMESPACE_PRIVATE = "http://schemas.noah.ch/Private_v3.dtd";

        // Namespaces of Noah 4
        public const string NOAH4_NAMESPACE_NOTES = "http://schemas.noah.ch/NoahNotes.xsd";
        public const string NOAH4_NAMESPACE_LAB = "http://schemas.noah.ch/NoahLab.xsd";

        // Values of ExportSettings.NoahDxNamespaceVersion
        public const string NOAH_NAMESPACE_XML_V3 = "http://schemas.noah.ch";
        public const string NOAH_NAMESPACE_XML_V40 = "http://schemas.noah.ch/4.0";
        public const string NOAH_NAMESPACE_XML_V40_LAB = "http://schemas.noah.ch/4.0/lab";
        public const string NOAH_NAMESPACE_DTD_V3 = "ExportV3.dtd";

        // Schema files, in ExportSettings.XMLSchemaDirectory
        public const string NOTE_SCHEMA_LEVEL1_FILE = "NoahNotes_Level1.xsd";
        public const string NOTE_SCHEMA_LEVEL2_FILE = "NoahNotes_Level2.xsd";
        public const string PRIVATE_SCHEMA_LEVEL2_FILE_V3 = "Private_v3.xsd";

        // Kinds of data
        public const string NOAH_NOTE_DATA = "Note";
        public const string NOAH_CONTAINER_DATA = "Container";
        public const string NOAH_CONTAINER_DATA_PRIVATE = "PrivateContainer";
        public const string NOAH_MEDIA_DATA_PRIVATE = "PrivateMedia";
        public const string NOAH_BLOB_DATA = "Blob";
        public const string NOAH_LAB_DATA = "Lab";
        public const string NOAH_BMP_DATA = "Bitmap";
        public const string NOAH_CLINIC_DATA = "Clinic";

        // Data type codes
        public const short NOAH_DATA_TYPE_NOTES = 1;
        public const short NOAH_DATA_TYPE_LABORATORY = 129;

        // XML writing
        public const string NOAHXMLDATAENCODING = "utf-8";
        public const string NOAH_TAG_STR = "noah";
        /// <summary>
        /// A custom DateTime format in which the milliseconds follow a colon rather than a dot and
        /// Z is literal text, so a time of 14:07:09.042 is written as ...T14:07:09:042Z. The format
        /// does not convert the value to UTC.
        /// </summary>
        public const string NOAH_DATETIME_MASK = "yyyy-MM-dd'T'HH:mm:ss:fff'Z'";
        /// <summary>
        /// The same format without milliseconds, so 14:07:09.042 is written as ...T14:07:09Z.
        /// </summary>
        public const string NOAH_DATETIME_MASK3 = "yyyy-MM-dd'T'HH:mm:ss'Z'";
        public const string NOAH_DATE_MASK = "yyyy-MM-dd";
        public const string NOAH_BOOLEAN_TRUE_STR = "true";
        public const string NOAH_BOOLEAN_FALSE_STR = "false";

        // Conformance levels of the web integration (WSI config file)
        public const string WSI_LEVEL_TAG = "WSILevel";
        /// <summary>
        /// The text levels 1, 2a, 2, 2b and 2c correspond, in this order, to the numbers 1 to 5
        /// below.
        /// </summary>
        public const string WSI_LEVEL_1 = "1";
        public const string WSI_LEVEL_2A = "2a";
        public const string WSI_LEVEL_2 = "2";
        public const string WSI_LEVEL_2B = "2b";
        public const string WSI_LEVEL_2C = "2c";
        /// <summary>
        /// 0 marks an unknown level. The numbers rise with the level, so 2a (2) comes before 2 (3)
        /// in Config's SortedDictionary.
        /// </summary>
        public const int NOAHWSICONFORMANCELEVEL_UNDEFINED = 0;
        public const int NOAHWSICONFORMANCELEVEL_LEVEL1 = 1;
        public const int NOAHWSICONFORMANCELEVEL_LEVEL2a = 2;
        public const int NOAHWSICONFORMANCELEVEL_LEVEL2 = 3;
        public const int NOAHWSICONFORMANCELEVEL_LEVEL2b = 4;
        public const int NOAHWSICONFORMANCELEVEL_LEVEL2c = 5;
    }
}

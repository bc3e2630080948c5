namespace NoahSystem
{
    /// <summary>
    /// Takes Noah 3 XML data of version 3.01 to the current version 3 form. The caller then
    /// declares the data with the 3.01 update DTD (ExportV3.update301.dtd).
    /// </summary>
    public class NoahXml301Converter
    {
        /// <summary>
        /// Nothing in the data's text differs between the two forms beside the DTD the caller
        /// replaces, so the data comes back as given.
        /// </summary>
        public string ConvertFromNoah3_version301(string data)
        {
            return data;
        }
    }
}

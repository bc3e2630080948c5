/*
 * Reads and writes XML config files: the loggerLevel value held in an add element and the .log
 * path held in a file element. External XML resources are not resolved because XmlResolver is
 * null.
 */
using System;

using System.Xml;


namespace PRIVEVEX.Noah.NoahLogUtil
{
    class getSetConfigValues
    {
        /// <summary>
        /// Returns the value of the first add element whose key is loggerLevel, "test" when none
        /// matches, and "NONE" when loading or reading throws.
        /// </summary>
        public string getConfigValue(string configFile)
        {

            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
            
                xDoc.Load(configFile);
                XmlNodeList xl = xDoc.GetElementsByTagName("add");
                foreach (XmlNode xn in xl)
                {
                    if (xn.Attributes["key"].Value.Equals("loggerLevel"))
                    {

                        return xn.Attributes["value"].Value;
                    }

                }
                return "test";

            }
            catch (Exception e)
            {
                return "NONE";
            }

        }

        /// <summary>
        /// Returns the first file element value that contains ".log", "dunno" when none does, and
        /// "NONE" on any exception.
        /// </summary>
        public string getlogfileName(string configFile)
        {

            try
            {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            
                xDoc.Load(configFile);
                XmlNodeList xl = xDoc.GetElementsByTagName("file");
                foreach (XmlNode xn in xl)
                {
                    if (xn.Attributes["value"].Value.Contains(".log"))
                    {

                        return xn.Attributes["value"].Value;
                    }

                }
                return "dunno";

            }
            catch (Exception e)
            {
                return "NONE";
            }

        }

        /// <summary>
        /// Sets every matching add element, not only the first, then saves over the file; load and
        /// save errors reach the caller.
        /// </summary>
        public void setConfigValue(string configFile, string debugLevel)
        {

            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;

            xDoc.Load(configFile);
            XmlNodeList xl = xDoc.GetElementsByTagName("add");
            foreach (XmlNode xn in xl)
            {
                if (xn.Attributes["key"] != null && xn.Attributes["key"].Value.Equals("loggerLevel"))
                {
                    xn.Attributes["value"].Value = debugLevel;

                }

            }
            xDoc.Save(configFile);


        }

    }
}

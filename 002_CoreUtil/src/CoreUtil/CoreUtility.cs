using System;
using System.Xml;
using System.Xml.Serialization;

namespace CoreUtil
{
  public class CoreUtility
  {
    /// <summary>
    /// Reads an object of the given type from the XML reader. Throws when the XML does not hold
    /// that type.
    /// </summary>
    public static object _Deserialize(Type type, XmlReader reader)
    {
      return new XmlSerializer(type).Deserialize(reader);
    }
  }
}

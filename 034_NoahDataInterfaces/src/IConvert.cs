using System;

namespace NoahDataInterfaces
{
    /// <summary>
    /// An action converter plug-in: converts the public data of an action of one data type from
    /// one format to another. The pairs it converts are declared with NoahActionConverterInstall.
    /// </summary>
    public interface IConvert
    {
        byte[] ConvertData(Int16 dataType, Int16 fromFormat, Int16 toFormat, byte[] publicData);
    }
}

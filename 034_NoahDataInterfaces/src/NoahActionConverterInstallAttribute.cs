using System;

namespace NoahDataInterfaces
{
    /// <summary>
    /// Declares, on an IConvert class, the data types it converts from one format to another; the
    /// host reads these to know which converter serves which pair.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class NoahActionConverterInstallAttribute : Attribute
    {
        public NoahActionConverterInstallAttribute(short[] dataTypes, short fromFormat, short toFormat, bool isDefault)
        {
            DataTypes = dataTypes;
            FromFormat = fromFormat;
            ToFormat = toFormat;
            IsDefault = isDefault;
        }

        public short[] DataTypes { get; private set; }

        public short FromFormat { get; private set; }

        public short ToFormat { get; private set; }

        public bool IsDefault { get; private set; }
    }
}

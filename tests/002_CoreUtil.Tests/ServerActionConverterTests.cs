using System;
using System.Collections.Generic;
using System.Text;
using CommonUtil;
using CoreHelper;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CoreUtil.Tests
{
    /// <summary>
    /// The server-side converter over the real converter plug-in in the ActionConverters folder
    /// beside the tests.
    /// </summary>
    public class ServerActionConverterTests
    {
        const short Impedance = 15;

        // An impedance record of data standard 500 without tests.
        static readonly byte[] Impedance500 = Encoding.UTF8.GetBytes("<ImpedanceData />");

        [Fact]
        public void ConvertsThroughThePlugInsOnceTheyAreLoaded()
        {
            ServerActionConverter.SetDataTypes(new List<CDataType>
            {
                new CDataType { Code = Impedance, Formats = new short[] { 100, 500, 501 } }
            });
            // Until the plug-ins are loaded the host has no converters, and Convert refuses.
            Assert.Throws<Exception>(() => ServerActionConverter.Convert(Impedance, 500, 501, Impedance500));

            // Loading the plug-ins again raises Updated, which hands their converters to the host.
            ActionConverterHost.Instance.PlugInFolder = ActionConverterHost.Instance.PlugInFolder;
            byte[] data = ServerActionConverter.Convert(Impedance, 500, 501, Impedance500);

            Assert.Contains("xmlns=\"http://www.privevex.com/standards/13887-2/1/1\"", Encoding.UTF8.GetString(data));
            Assert.Contains(ServerActionConverter.Converters, c => c.ItemDataTypeCode == Impedance && c.ItemConverterCodeFrom == 501 && c.ItemConverterCodeTo == 500);
            Assert.Equal(0, ServerActionConverter.ConvertionToXMLExists(Impedance));
            // A format outside the data type's chain converts to nothing.
            Assert.Null(ServerActionConverter.Convert(Impedance, 200, 501, new byte[1]));
        }

        [Fact]
        public void LegalDataTypesAreTheFormatsOfTheSetChains()
        {
            ServerActionConverter.SetDataTypes(new List<CDataType>
            {
                new CDataType { Code = Impedance, Formats = new short[] { 100, 500, 501 } }
            });

            Assert.True(ServerActionConverter.IsLegalDataType(Impedance, 500));
            Assert.False(ServerActionConverter.IsLegalDataType(Impedance, 200));
            Assert.False(ServerActionConverter.IsLegalDataType(16, 100));
        }
    }
}

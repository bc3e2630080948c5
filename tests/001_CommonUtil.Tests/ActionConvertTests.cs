/*
 * Exercises ActionConvert.Convert and the plug-in reload against the converter plug-in that
 * ActionConverterHost.Instance finds, using a data type table of two entries: impedance (15) with
 * formats 100, 500 and 501, and code 16 with 100 and 300. The tests share the host singleton and
 * the static Updated event, so a test that changes PlugInFolder or subscribes undoes it in a
 * finally block. Convert gives null for a type or format outside the table, the input array itself
 * when a step has no converter, and an empty array when a converter throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CommonUtil;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    /// <summary>
    /// The conversion chain over the real converter plug-in in the ActionConverters folder beside
    /// the tests.
    /// </summary>
    public class ActionConvertTests
    {
        const short Impedance = 15;

        /// <summary>
        /// Format 200 is absent from the impedance list, which makes the second null case in
        /// UnknownTypeOrFormatGivesNull.
        /// </summary>
        static readonly List<CDataType> DataTypes = new List<CDataType>
        {
            new CDataType { Code = Impedance, Formats = new short[] { 100, 500, 501 } },
            new CDataType { Code = 16, Formats = new short[] { 100, 300 } }
        };

        [Fact]
        public void ImpedanceConvertsFrom100To501InTwoSteps()
        {
            // A binary impedance record whose first tympanometry point has pressure 1.
            byte[] record = new byte[22696];
            record[0] = 1;

            byte[] xml500 = ActionConvert.Convert(DataTypes, Impedance, 100, 500, record);
            byte[] xml501 = ActionConvert.Convert(DataTypes, Impedance, 100, 501, record);

            Assert.Contains("<Press>1</Press>", Encoding.UTF8.GetString(xml500));
            Assert.Contains("<Press>1</Press>", Encoding.UTF8.GetString(xml501));
            // Converting the 500 result on to 501 must give the same bytes as the direct call from
            // 100 to 501.
            Assert.Equal(ActionConvert.Convert(DataTypes, Impedance, 500, 501, xml500), xml501);
        }

        [Fact]
        public void ReloadRaisesUpdatedAndFillsTheCache()
        {
            int updated = 0;
            EventHandler onUpdated = (s, e) => updated++;
            ActionConvert.Updated += onUpdated;
            try
            {
                // Assigning the folder its own value reloads the plug-ins, and the reload raises
                // Updated once, as the next assertion counts.
                ActionConverterHost.Instance.PlugInFolder = ActionConverterHost.Instance.PlugInFolder;

                Assert.Equal(1, updated);
                List<CActionConverter> converters = ActionConvert.GetActionConverters(true);
                Assert.Contains(converters, c => c.ItemDataTypeCode == Impedance && c.ItemConverterCodeFrom == 500 && c.ItemConverterCodeTo == 501);
                // The plug-in's converters are none of them XML converters.
                Assert.Equal(0, ActionConvert.ConvertionToXMLExists(Impedance));
            }
            finally
            {
                ActionConvert.Updated -= onUpdated;
            }
        }

        [Fact]
        public void MissingPlugInFolderGivesNoConverters()
        {
            string folder = ActionConverterHost.Instance.PlugInFolder;
            try
            {
                ActionConverterHost.Instance.PlugInFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

                Assert.Empty(ActionConvert.GetActionConverters(true));
            }
            finally
            {
                // Restored even when an assertion fails, since the other tests load converters
                // through the same singleton.
                ActionConverterHost.Instance.PlugInFolder = folder;
            }
        }

        [Fact]
        public void UnknownTypeOrFormatGivesNull()
        {
            Assert.Null(ActionConvert.Convert(DataTypes, 99, 100, 500, new byte[1]));
            Assert.Null(ActionConvert.Convert(DataTypes, Impedance, 200, 501, new byte[1]));
        }

        [Fact]
        public void StepWithoutConverterLeavesDataAsItIs()
        {
            byte[] data = { 1, 2, 3 };

            // Assert.Same checks reference identity: with no converter from 100 to 300 for code
            // 16, the very input array comes back.
            Assert.Same(data, ActionConvert.Convert(DataTypes, 16, 100, 300, data));
        }

        [Fact]
        public void FailingConverterGivesEmptyData()
        {
            // Too short for a binary record, so the 100 to 500 converter throws.
            Assert.Empty(ActionConvert.Convert(DataTypes, Impedance, 100, 500, new byte[] { 1, 2, 3 }));
        }
    }
}

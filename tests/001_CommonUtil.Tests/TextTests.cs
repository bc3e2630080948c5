/*
 * Checks Text and CommonText with no text loaded: the language set is the one read back, and
 * look-ups of texts, error messages and help files each report a miss.
 */
using System.Globalization;
using System.IO;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    /// <summary>
    /// The text tables are not part of the build, so every look-up misses.
    /// </summary>
    public class TextTests
    {
        [Fact]
        public void SetLanguageIsTheLanguageInUse()
        {
            int danish = new CultureInfo("da-DK").LCID;

            Assert.Equal(danish, Text.SetLanguage(danish));
            Assert.Equal(danish, Text.GetLanguage());
        }

        [Fact]
        public void MissingTextIsNull()
        {
            Assert.Null(Text.Get("1021"));
            Assert.Null(CommonText.Get(6015));
        }

        [Fact]
        public void MissingErrorMessageIsAFatalError()
        {
            // A missing error key gives the error ID -1, and the key itself serves as both title
            // and message.
            Text.GetError("DatabaseMissing", out int errorID, out string titel, out string msg);

            Assert.Equal(-1, errorID);
            Assert.Equal("DatabaseMissing", titel);
            Assert.Equal("DatabaseMissing", msg);
        }

        [Fact]
        public void MissingHelpFileIsNotLoaded()
        {
            // No help file of this name exists in the temp folder, so LoadHelpText returns false.
            Assert.False(Text.LoadHelpText(default(HelpTextID), Path.GetTempPath(), "NoSuchHelp"));
        }
    }
}

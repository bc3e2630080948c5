/*
 * Checks that Program.Arguments strips /, - and -- prefixes, maps bare switches to "true",
 * unquotes name:'value' pairs, matches names regardless of case and returns null for absent ones.
 */
using Xunit;

namespace NoahDownLoader.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void Arguments_SeeEachSwitchWhateverItsPrefix()
        {
            Program.Arguments arguments = new Program.Arguments(new[] { "/C", "-Install", "--param:'value'" });

            Assert.Equal("true", arguments["C"]);
            Assert.Equal("true", arguments["install"]);
            Assert.Equal("value", arguments["param"]);
            Assert.Null(arguments["Uninstall"]);
            Assert.Equal(3, arguments.Count);
        }
    }
}

/*
 * Tests ReadConfig's library readers on small XML files written to temp paths. Arrays are linked
 * to their module by Id. A section without a usable count attribute, or a missing file, gives
 * null. Only the first count children are read, and an unparsable value is left at zero.
 */
using System.IO;
using Xunit;

namespace PridaLor.Tests
{
    public class ReadConfigTests
    {
        /// <summary>
        /// The file goes to a fresh temp path and is not deleted afterwards.
        /// </summary>
        static string Library(string xml)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void ArraysAreLinkedToTheirModuleById()
        {
            string path = Library(@"<library>
  <pvpcomponents count=""2""><c><Id>7</Id><Power>450</Power></c><c><Id>9</Id><Power>540</Power></c></pvpcomponents>
  <pvps count=""2""><p><Name>A</Name><W>2.5</W><PComponent>9</PComponent></p><p><Name>B</Name><PComponent>3</PComponent></p></pvps>
</library>");
            // The pvps count of 2 is read here; array A's PComponent 9 picks the 540 W module.
            var pvps = new ReadConfig().readPvpFromLibrary(path);
            Assert.Equal(2, pvps.Count);
            Assert.Equal(2.5, pvps[0].W);
            Assert.Equal(540, pvps[0].PComponent.Power);
            // No module with Id 3: the array gets an empty module.
            Assert.Equal(0, pvps[1].PComponent.Power);
        }

        [Fact]
        public void ASectionWithoutCountOrAMissingFileGivesNull()
        {
            var config = new ReadConfig();
            Assert.Null(config.readPvpFromLibrary(Library("<library><pvps><p><Name>A</Name></p></pvps></library>")));
            // A blank count is treated like a missing one.
            Assert.Null(config.readPvpComponentFromLibrary(Library(@"<library><pvpcomponents count="" ""/></library>")));
            Assert.Null(config.readPvpFromLibrary(Path.Combine(Path.GetTempPath(), "no-such-library.log")));
        }

        [Fact]
        public void OnlyCountChildrenAreRead()
        {
            // count="1" limits the result to the first c, whose Id "x" stays 0 while Width still
            // parses.
            var list = new ReadConfig().readPvpComponentFromLibrary(Library(@"<library><pvpcomponents count=""1""><c><Id>x</Id><Width>1.1</Width></c><c><Id>2</Id></c></pvpcomponents></library>"));
            Assert.Single(list);
            Assert.Equal(0, list[0].Id);
            Assert.Equal(1.1, list[0].Width);
        }
    }
}

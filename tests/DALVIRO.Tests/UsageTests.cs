using System.IO;
using Xunit;

namespace DALVIRO.Tests
{
    public class UsageTests
    {
        const string Banner = "HP Lights-Out Configuration Utility- DALVIRO v.1.0.0 dated 07/22/2013";
        const string Usage = "Usage\nDALVIRO.exe -s [servername|ipaddress]|[:port]";

        [Fact]
        public void NoArgumentsPrintsBannerAndUsage()
        {
            string output = Dalviro.Run(Dalviro.NewFolder());
            Assert.Contains(Banner, output);
            Assert.Contains(Usage, output);
        }

        [Theory]
        [InlineData("Invalid arguments passed.", "-x", "-f", "script.xml")]
        [InlineData("ERROR:Duplicate arguments found !!!", "-v", "-v", "-f", "script.xml")]
        [InlineData("ERROR:Specified filename not found.", "-f", "missing.xml")]
        [InlineData("ERROR:XML file not found", "-f", "script.txt")]
        public void ArgumentErrorPrintsItsLineThenUsage(string error, params string[] args)
        {
            string folder = Dalviro.NewFolder();
            File.WriteAllText(Path.Combine(folder, "script.xml"), "<RIBCL VERSION=\"2.0\"></RIBCL>");
            string output = Dalviro.Run(folder, args);
            Assert.Contains(error, output);
            Assert.True(output.IndexOf(error) < output.IndexOf(Usage), output);
        }

        [Fact]
        public void ServerNameWithAHyphenIsNoOption()
        {
            string folder = Dalviro.NewFolder();
            File.WriteAllText(Path.Combine(folder, "script.xml"), "<RIBCL VERSION=\"2.0\"></RIBCL>");
            string output = Dalviro.Run(folder, "-c", "-s", "ilo-1.example.com", "-f", "script.xml");
            Assert.Contains("script.xml is a valid XML file.", output);
            Assert.DoesNotContain(Usage, output);
        }

        [Fact]
        public void FolderWithoutConnectionDllSaysSo()
        {
            string output = Dalviro.Run(Dalviro.NewFolder(withDll: false));
            Assert.Contains("ERROR:  Unable to locate 'HPSSLConnection.dll'", output);
            Assert.DoesNotContain(Banner, output);
        }
    }
}

using System.Collections.Generic;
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
        [InlineData("must be 50 characters or less", "-s", "ilo-with-a-name-much-longer-than-fifty-characters.example.com", "-f", "script.xml")]
        public void ArgumentErrorPrintsItsLineThenUsage(string error, params string[] args)
        {
            string folder = Dalviro.NewFolder();
            File.WriteAllText(Path.Combine(folder, "script.xml"), Dalviro.Script("admin", "admin123", "SERVER_INFO MODE=\"read\"", "<GET_HOST_POWER_STATUS/>"));
            // the server in the environment does not stand in for a bad -s
            var env = new Dictionary<string, string> { ["DEVICEIPADDRESS0"] = "127.0.0.1:" + StandIn.FreePort() };
            string output = Dalviro.Run(folder, env, args);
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

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DALVIRO.Tests
{
    /// <summary>Scripts sent to an iLO 3/4, the stand-in in its default mode; and firmware flash on it:
    /// the image is uploaded, then the script goes with the cookie.</summary>
    public class ScriptTests : IClassFixture<StandIn>
    {
        readonly StandIn ilo;
        readonly string folder = Dalviro.NewFolder();

        public ScriptTests(StandIn ilo)
        {
            this.ilo = ilo;
        }

        string WriteScript(string password, params string[] commands)
        {
            File.WriteAllText(Path.Combine(folder, "script.xml"), Dalviro.Script("admin", password, "SERVER_INFO MODE=\"read\"", commands));
            return "script.xml";
        }

        [Fact]
        public void ScriptSucceedsAndIsLoggedUnderTheServerName()
        {
            // an answer of many commands spans several reads of the connection
            string script = WriteScript("admin123", Enumerable.Repeat("<GET_SERVER_NAME/>", 100).ToArray());
            string output = Dalviro.Run(folder, "-s", ilo.Server, "-f", script);
            Assert.Equal(100, output.Split("MESSAGE='No error'").Length - 1);
            Assert.Contains("Script succeeded for IP:" + ilo.Server, output);
            string log = File.ReadAllText(Path.Combine(folder, "127.0.0.1"));
            Assert.Contains("MESSAGE='No error'", log);
            Assert.Contains("Script succeeded for IP:" + ilo.Server, log);

            // a machine that does not trust the iLO's certificate sends it nothing
            output = Dalviro.Run(folder, new Dictionary<string, string> { ["SSL_CERT_DIR"] = "/etc/ssl/certs" }, "-s", ilo.Server, "-f", script);
            Assert.Contains("ERROR:Authentication failed - closing the connection.", output);
            Assert.DoesNotContain("MESSAGE=", output);

            // an iLO that closes the connection without an answer (the stand-in does, for a script it cannot parse)
            output = Dalviro.Run(folder, "-s", ilo.Server, "-f", WriteScript("admin123", "<GET_SERVER_NAME>"));
            Assert.Contains("Script failed for IP:" + ilo.Server, output);
        }

        [Fact]
        public void WrongPasswordFailsUnlessTheCommandLineGivesTheRightOne()
        {
            string script = WriteScript("wrong", "<GET_HOST_POWER_STATUS/>");
            string output = Dalviro.Run(folder, "-s", ilo.Server, "-f", script);
            Assert.Contains("Login credentials rejected.", output);
            Assert.Contains("Script failed for IP:" + ilo.Server, output);

            output = Dalviro.Run(folder, "-s", ilo.Server, "-f", script, "-u", "admin", "-p", "admin123");
            Assert.Contains("Script succeeded for IP:" + ilo.Server, output);

            // an empty password in the script: -p goes in its place, not in place of every quote in the script
            output = Dalviro.Run(folder, "-s", ilo.Server, "-f", WriteScript("", "<GET_HOST_POWER_STATUS/>"), "-u", "admin", "-p", "admin123");
            Assert.Contains("MESSAGE='No error'", output);
            Assert.Contains("Script succeeded for IP:" + ilo.Server, output);
        }

        [Fact]
        public void SubstitutionReachesTheiLO()
        {
            string script = WriteScript("admin123", "<SET_HOST_POWER HOST_POWER=\"%power%\"/>");
            string output = Dalviro.Run(folder, "-s", ilo.Server, "-f", script, "-t", "power=Yes");
            Assert.Contains("Script succeeded for IP:" + ilo.Server, output);
            Assert.Contains("SET_HOST_POWER HOST_POWER=Yes", ilo.Output);

            // a name given twice takes its last value, and a value may hold '='
            output = Dalviro.Run(folder, "-s", ilo.Server, "-f", script, "-t", "power=No,power=a=b");
            Assert.Contains("Script succeeded for IP:" + ilo.Server, output);
            Assert.Contains("SET_HOST_POWER HOST_POWER=a=b", ilo.Output);

            output = Dalviro.Run(folder, "-s", ilo.Server, "-f", script, "-t", "power");
            Assert.Contains("ERROR:Improper value passed.", output);
            Assert.DoesNotContain("Script succeeded", output);
        }

        [Fact]
        public void LogOptionWritesTheNamedFileAndVerbosePrintsWhatIsSent()
        {
            string output = Dalviro.Run(folder, "-s", ilo.Server, "-f", WriteScript("admin123", "<GET_SERVER_NAME/>"), "-l", "run.log", "-v");
            Assert.Contains("DALVIRO.exe: Sending (", output);
            Assert.Contains("<GET_SERVER_NAME/>", output);
            string log = File.ReadAllText(Path.Combine(folder, "run.log"));
            Assert.Contains("MESSAGE='No error'", log);
            Assert.Contains("Script succeeded for IP:" + ilo.Server, log);
            Assert.False(File.Exists(Path.Combine(folder, "127.0.0.1")));
        }

        [Fact]
        public void ServerComesFromTheEnvironmentOrADnsName()
        {
            string script = WriteScript("admin123", "<GET_SERVER_NAME/>");
            string output = Dalviro.Run(folder, new Dictionary<string, string> { ["DEVICEIPADDRESS0"] = ilo.Server }, "-f", script);
            Assert.Contains("Script succeeded for IP:" + ilo.Server, output);

            output = Dalviro.Run(folder, new Dictionary<string, string> { ["DEVICEIPADDRESS0"] = "localhost:" + ilo.Port }, "-f", script);
            Assert.Contains("Script succeeded for DNS:localhost:" + ilo.Port, output);

            output = Dalviro.Run(folder, "-s", "localhost:" + ilo.Port, "-f", script);
            Assert.Contains("Script succeeded for DNS:localhost:" + ilo.Port, output);
        }

        string Flash(string command, string image, int size) =>
            Dalviro.Run(folder, "-s", ilo.Server, "-f", Dalviro.WriteFlashScript(folder, command, image, size));

        [Theory]
        [InlineData("UPDATE_RIB_FIRMWARE", "ilo.bin", 300000)]
        [InlineData("UPDATE_LANG_PACK", "lang.lpk", 20000)]
        [InlineData("UPDATE_FIRMWARE", "system.fwpkg", 30000)]
        public void ImageIsUploadedAndFlashed(string command, string image, int size)
        {
            string output = Flash(command, image, size);
            Assert.Contains("MESSAGE='No error'", output);
            Assert.Contains("Script succeeded for IP:" + ilo.Server, output);
            Assert.Contains("image of " + size + " bytes uploaded", ilo.Output);
            Assert.Contains(command + " IMAGE_LOCATION=" + image + " IMAGE_LENGTH=" + size, ilo.Output);
        }

        [Fact]
        public void ImageLocationOnALaterLineOfTheCommandIsFound()
        {
            File.WriteAllBytes(Path.Combine(folder, "later.bin"), new byte[40000]);
            File.WriteAllText(Path.Combine(folder, "later.xml"), Dalviro.Script("admin", "admin123", "RIB_INFO MODE=\"write\"",
                "<UPDATE_RIB_FIRMWARE>", "<TPM_ENABLED VALUE=\"No\" IMAGE_LOCATION=\"later.bin\"/>", "</UPDATE_RIB_FIRMWARE>"));
            string output = Dalviro.Run(folder, "-s", ilo.Server, "-f", "later.xml");
            Assert.Contains("Script succeeded for IP:" + ilo.Server, output);
            Assert.Contains("image of 40000 bytes uploaded", ilo.Output);
        }

        [Fact]
        public void EmptyImageIsRefused()
        {
            string output = Flash("UPDATE_RIB_FIRMWARE", "empty.bin", 0);
            Assert.Contains("ERROR:Cannot flash iLO with zero size firmware file.", output);
            Assert.Contains("Script failed for IP:" + ilo.Server, output);
        }
    }
}

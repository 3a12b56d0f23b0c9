using System.IO;
using Xunit;

namespace DALVIRO.Tests
{
    /// <summary>The stand-in as an iLO 2: 404 to the detection, then the script line by line.</summary>
    public class Ilo2StandIn : StandIn
    {
        public Ilo2StandIn() : base("--ilo2") { }
    }

    public class Ilo2Tests : IClassFixture<Ilo2StandIn>
    {
        readonly Ilo2StandIn ilo;
        readonly string folder = Dalviro.NewFolder();

        public Ilo2Tests(Ilo2StandIn ilo)
        {
            this.ilo = ilo;
        }

        string WriteFlashScript(int size) => Dalviro.WriteFlashScript(folder, "UPDATE_RIB_FIRMWARE", "ilo2.bin", size);

        [Fact]
        public void ScriptIsAnsweredLineByLine()
        {
            File.WriteAllText(Path.Combine(folder, "script.xml"),
                Dalviro.Script("admin", "admin123", "SERVER_INFO MODE=\"read\"", "<GET_HOST_POWER_STATUS/>", "<!-- the name -->", "<GET_SERVER_NAME/>"));
            string output = Dalviro.Run(folder, "-s", ilo.Server, "-f", "script.xml");
            Assert.Equal(3, output.Split("MESSAGE='No error'").Length - 1);
            Assert.Contains("Script succeeded for IP:" + ilo.Server, output);
            Assert.Contains("GET_SERVER_NAME", ilo.Output);
            Assert.Contains("script ended", ilo.Output);
        }

        [Fact]
        public void ImageOfAnotherSizeIsNotValid()
        {
            string output = Dalviro.Run(folder, "-s", ilo.Server, "-f", WriteFlashScript(1024 * 1024));
            Assert.Contains("iLO 2 image is not valid", output);
            Assert.DoesNotContain("UPDATE_RIB_FIRMWARE", ilo.Output);
        }

        /// <summary>
        /// DALVIRO pings the iLO to see it reset and restart: the stand-in stops answering ping in a
        /// network namespace of its own, which it shares with the DALVIRO it serves.
        /// </summary>
        [Fact]
        public void FlashWaitsForTheResetAndRestart()
        {
            int port = StandIn.FreePort();
            int size = 2560 * 1024 + 1000;
            string shell = "ip link set lo up; dotnet '" + StandIn.Program + "' " + string.Join(" ", StandIn.Options(port)) + " --ilo2 --reset-pings > ilo.log &"
                + " until grep -q listening ilo.log; do sleep 0.2; done;"
                + " '" + Path.Combine(Dalviro.Dir, "DALVIRO") + "' -s 127.0.0.1:" + port + " -f " + WriteFlashScript(size)
                + "; kill $!; cat ilo.log";
            string output = Dalviro.Exec(folder, null, "unshare", "-n", "sh", "-c", shell);
            Assert.Contains("image of " + size + " bytes flashed", output);
            Assert.DoesNotContain("Syntax error", output);
            Assert.Contains("127.0.0.1: reset detected.", output);
            Assert.Contains("127.0.0.1: restart detected.", output);
            Assert.Contains("Firmware Flash Completed...", output);
            Assert.Contains("Script succeeded for IP:127.0.0.1:" + port, output);
        }
    }
}

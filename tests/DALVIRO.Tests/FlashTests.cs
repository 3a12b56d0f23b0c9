using System.IO;
using Xunit;

namespace DALVIRO.Tests
{
    /// <summary>Firmware flash on an iLO 3/4: the image is uploaded, then the script goes with the cookie.</summary>
    public class FlashTests : IClassFixture<StandIn>
    {
        readonly StandIn ilo;
        readonly string folder = Dalviro.NewFolder();

        public FlashTests(StandIn ilo)
        {
            this.ilo = ilo;
        }

        string Flash(string command, string image, int size)
        {
            File.WriteAllBytes(Path.Combine(folder, image), new byte[size]);
            string script = Dalviro.Script("admin", "admin123", "RIB_INFO MODE=\"write\"", "<" + command + " IMAGE_LOCATION=\"" + image + "\"/>");
            File.WriteAllText(Path.Combine(folder, "flash.xml"), script);
            return Dalviro.Run(folder, "-s", "127.0.0.1:" + ilo.Port, "-f", "flash.xml");
        }

        [Theory]
        [InlineData("UPDATE_RIB_FIRMWARE", "ilo.bin", 300000)]
        [InlineData("UPDATE_LANG_PACK", "lang.lpk", 20000)]
        [InlineData("UPDATE_FIRMWARE", "system.fwpkg", 30000)]
        public void ImageIsUploadedAndFlashed(string command, string image, int size)
        {
            string output = Flash(command, image, size);
            Assert.Contains("MESSAGE='No error'", output);
            Assert.Contains("Script succeeded for IP:127.0.0.1:" + ilo.Port, output);
            Assert.Contains("image of " + size + " bytes uploaded", ilo.Output);
            Assert.Contains(command + " IMAGE_LOCATION=" + image + " IMAGE_LENGTH=" + size, ilo.Output);
        }

        [Fact]
        public void EmptyImageIsRefused()
        {
            string output = Flash("UPDATE_RIB_FIRMWARE", "empty.bin", 0);
            Assert.Contains("ERROR:Cannot flash iLO with zero size firmware file.", output);
            Assert.Contains("Script failed for IP:127.0.0.1:" + ilo.Port, output);
        }
    }
}

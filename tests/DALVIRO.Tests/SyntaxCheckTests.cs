using System.IO;
using Xunit;

namespace DALVIRO.Tests
{
    public class SyntaxCheckTests
    {
        [Theory]
        [InlineData("SERVER_INFO", "script.xml is a valid XML file.")]
        [InlineData("SERVER_INF", "script.xml is a Invalid XML file.")]
        public void CheckSaysWhetherTheScriptIsWellFormed(string closingTag, string verdict)
        {
            string folder = Dalviro.NewFolder();
            string script = Dalviro.Script("admin", "admin123", "SERVER_INFO MODE=\"read\"", "<GET_HOST_POWER_STATUS/>", "<GET_SERVER_NAME/>");
            File.WriteAllText(Path.Combine(folder, "script.xml"), script.Replace("</SERVER_INFO>", "</" + closingTag + ">"));
            string output = Dalviro.Run(folder, "-c", "-f", "script.xml");
            Assert.Contains(verdict, output);
            Assert.False(File.Exists(Path.Combine(folder, "Buffer.xml")));
        }
    }
}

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

        [Fact]
        public void CheckWithoutParserDllSaysSo()
        {
            string folder = Dalviro.NewFolder(withDll: false);
            foreach (string file in Directory.GetFiles(Dalviro.Dir))
                if (Path.GetFileName(file) != "Parser.dll") File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(folder, "script.xml"), "<RIBCL VERSION=\"2.0\"></RIBCL>");
            string output = Dalviro.Exec(folder, null, Path.Combine(folder, "DALVIRO"), "-c", "-f", "script.xml");
            Assert.Contains("ERROR:  Unable to locate 'Parser.dll'", output);
            Assert.False(File.Exists(Path.Combine(folder, "Buffer.xml")));
        }
    }
}

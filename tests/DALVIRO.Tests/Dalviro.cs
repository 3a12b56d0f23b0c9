using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DALVIRO.Tests
{
    /// <summary>
    /// Runs the built DALVIRO as a user does: from a folder of its own that holds HPSSLConnection.dll.
    /// </summary>
    static class Dalviro
    {
        public static string Meta(string key) =>
            typeof(Dalviro).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;

        public static readonly string Dir = Path.GetFullPath(Meta("DalviroDir"));

        /// <summary>A new empty folder, holding a copy of HPSSLConnection.dll unless told otherwise.</summary>
        public static string NewFolder(bool withDll = true)
        {
            string folder = Path.Combine(Path.GetTempPath(), "dalviro-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            if (withDll)
                File.Copy(Path.Combine(Dir, "HPSSLConnection.dll"), Path.Combine(folder, "HPSSLConnection.dll"));
            return folder;
        }

        /// <summary>A RIBCL script that sends the commands in one block of LOGIN.</summary>
        public static string Script(string user, string password, string block, params string[] commands) =>
            "<RIBCL VERSION=\"2.0\">\n <LOGIN USER_LOGIN=\"" + user + "\" PASSWORD=\"" + password + "\">\n  <" + block + ">\n"
            + string.Concat(commands.Select(command => "   " + command + "\n"))
            + "  </" + block.Split(' ')[0] + ">\n </LOGIN>\n</RIBCL>\n";

        /// <summary>Writes an image of the size and flash.xml, a script that flashes it with the command.</summary>
        public static string WriteFlashScript(string folder, string command, string image, int size)
        {
            File.WriteAllBytes(Path.Combine(folder, image), new byte[size]);
            File.WriteAllText(Path.Combine(folder, "flash.xml"),
                Script("admin", "admin123", "RIB_INFO MODE=\"write\"", "<" + command + " IMAGE_LOCATION=\"" + image + "\"/>"));
            return "flash.xml";
        }

        public static string Run(string folder, params string[] args) => Run(folder, null, args);

        /// <summary>Runs DALVIRO in the folder and returns all it printed.</summary>
        public static string Run(string folder, IDictionary<string, string> env, params string[] args) =>
            Exec(folder, env, Path.Combine(Dir, "DALVIRO"), args);

        /// <summary>Runs a program in the folder and returns all it printed.</summary>
        public static string Exec(string folder, IDictionary<string, string> env, string program, params string[] args)
        {
            var start = new ProcessStartInfo(program)
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (string arg in args) start.ArgumentList.Add(arg);
            start.Environment.Remove("DEVICEIPADDRESS0");
            if (env != null)
                foreach (var pair in env) start.Environment[pair.Key] = pair.Value;
            using var process = Process.Start(start);
            var stderr = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(900_000)) process.Kill(true);
            return output + stderr.Result;
        }
    }
}

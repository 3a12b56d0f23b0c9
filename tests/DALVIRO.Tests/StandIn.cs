using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DALVIRO.Tests
{
    /// <summary>
    /// The iLO stand-in (stubs/iLO) on a port of its own below 32768, started as its README says.
    /// </summary>
    public class StandIn : IDisposable
    {
        public static readonly string Program = Path.Combine(Path.GetFullPath(Dalviro.Meta("StandInDir")), "iLO.dll");

        /// <summary>The folder of the stand-ins' certificates: DALVIRO's SSL_CERT_DIR, so it trusts them.</summary>
        public static readonly string CertDir = Dalviro.NewFolder(withDll: false);

        static StandIn()
        {
            Environment.SetEnvironmentVariable("SSL_CERT_DIR", CertDir);
        }

        /// <summary>The options that start a stand-in on the port with its certificate in CertDir.</summary>
        public static string[] Options(int port) =>
            new[] { "--port", port.ToString(), "--cert", Path.Combine(CertDir, port + ".pem") };

        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public int Port { get; } = FreePort();

        public string Server => "127.0.0.1:" + Port;

        public StandIn() : this(new string[0]) { }

        protected StandIn(params string[] options)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Program);
            foreach (string arg in Options(Port)) start.ArgumentList.Add(arg);
            foreach (string option in options) start.ArgumentList.Add(option);
            process = Process.Start(start);
            process.OutputDataReceived += (sender, line) => { lock (output) output.AppendLine(line.Data); };
            process.BeginOutputReadLine();
            for (int i = 0; i < 300 && !Output.Contains("listening on"); i++) Thread.Sleep(100);
        }

        /// <summary>All the stand-in has printed so far.</summary>
        public string Output { get { lock (output) return output.ToString(); } }

        /// <summary>A port below 32768 that nothing listens on.</summary>
        public static int FreePort()
        {
            var random = new Random();
            while (true)
            {
                int port = random.Next(20000, 32000);
                try
                {
                    var listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    return port;
                }
                catch (SocketException) { }
            }
        }

        public void Dispose() => process.Kill(true);
    }
}

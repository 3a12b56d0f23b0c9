// Stand-in for the HP iLO management processor, a device this machine lacks: not an iLO.
// It plays an iLO 3/4 on 127.0.0.1 over TLS, as far as DALVIRO and HPSSLConnection.Connection
// use one: RIBCL scripts over HTTP, answered chunked with one RESPONSE per command, and firmware
// images uploaded to /cgi-bin/uploadRibclFiles for the UPDATE_* command that follows with the cookie.
//   dotnet run --project stubs/iLO -- --port 8443 --user admin --password admin123 --cert ilo.pem
// Its certificate, for 127.0.0.1 and localhost, is new at each start: --cert writes it to a file
// for DALVIRO to trust (SSL_CERT_FILE=ilo.pem).
// --ilo2 plays an iLO 2 instead: 404 to the detection, then RIBCL line by line, one reply a line.
// --reset-pings: after an iLO 2 flash it stops answering ping for 10 s, as the iLO resets, by
// writing /proc/sys/net/ipv4/icmp_echo_ignore_all. That setting belongs to the network namespace:
// use it only in a private one (unshare -n, then ip link set lo up), beside the DALVIRO it serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace iLO
{
    static class Program
    {
        static string user = "admin";
        static string password = "admin123";
        static bool ilo2;
        static bool resetPings;
        static readonly string[] flashCommands = { "UPDATE_RIB_FIRMWARE", "UPDATE_LANG_PACK", "UPDATE_FIRMWARE" };
        /// <summary>uploaded images by the cookie issued for them</summary>
        static readonly Dictionary<string, string> images = new Dictionary<string, string>();

        static void Main(string[] args)
        {
            int port = 8443;
            string certFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--user": user = args[++i]; break;
                    case "--password": password = args[++i]; break;
                    case "--ilo2": ilo2 = true; break;
                    case "--reset-pings": resetPings = true; break;
                    case "--cert": certFile = args[++i]; break;
                }
            }
            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest("CN=iLO stand-in on port " + port, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            if (certFile != null) File.WriteAllText(certFile, certificate.ExportCertificatePem());

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            while (true)
            {
                using TcpClient client = listener.AcceptTcpClient();
                try
                {
                    using var tls = new SslStream(client.GetStream());
                    tls.AuthenticateAsServer(certificate);
                    Serve(tls);
                    tls.ShutdownAsync().Wait();
                    // the client sends a byte or so past Content-length: read it all before closing
                    while (tls.Read(new byte[4096], 0, 4096) > 0) { }
                }
                catch (Exception e)
                {
                    Console.WriteLine("connection ended: " + e.Message);
                }
            }
        }

        /// <summary>Answers one HTTP request, or an iLO 2 script line by line.</summary>
        static void Serve(SslStream tls)
        {
            string line = ReadLine(tls);
            if (!line.StartsWith("POST "))
            {
                ServeLines(tls, line); // until the client closes
            }
            string header = "";
            for (; line != ""; line = ReadLine(tls))
            {
                header += line + "\n";
            }
            int length = int.Parse(HeaderValue(header, "Content-length") ?? "0");
            string body = Encoding.Latin1.GetString(ReadBytes(tls, length));

            if (ilo2)
            {
                Write(tls, "HTTP/1.1 404 Not Found\r\nConnection: close\r\n\r\n");
                return;
            }

            if (header.StartsWith("POST /cgi-bin/uploadRibclFiles"))
            {
                string boundary = "\r\n--" + HeaderValue(header, "Content-Type").Split("boundary=")[1];
                int start = body.IndexOf("\r\n\r\n", body.IndexOf("name=\"fwimgfile\"")) + 4;
                string image = body.Substring(start, body.LastIndexOf(boundary) - start);
                // FirmUpgrade keeps the 70 characters after "Set-": a token of 51
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(26)).Substring(0, 51);
                images["RibclFlash=" + token] = image;
                Console.WriteLine("image of " + image.Length + " bytes uploaded");
                Write(tls, "HTTP/1.1 200 OK\r\nSet-Cookie: RibclFlash=" + token + "\r\nConnection: close\r\n\r\n");
                return;
            }
            if (body.Trim() == "<RIBCL VERSION=\"2.0\"></RIBCL>")
            {
                Write(tls, "HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nConnection: close\r\n\r\n");
                return;
            }
            images.TryGetValue(HeaderValue(header, "Cookie") ?? "", out string uploaded);
            string answer = Answer(body, uploaded);
            // Connection.Receive takes its first read for the header and a chunk-size line only at
            // the start of a later read: header, chunk and end go as three writes, apart in time
            Write(tls, "HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nTransfer-Encoding: chunked\r\nConnection: close\r\n\r\n");
            Thread.Sleep(300);
            Write(tls, Encoding.UTF8.GetByteCount(answer).ToString("x") + "\r\n" + answer + "\r\n");
            Thread.Sleep(300);
            Write(tls, "0\r\n\r\n");
        }

        /// <summary>The RIBCL answer to the body, one RIBCL document of Content-length bytes.</summary>
        static string Answer(string body, string uploaded)
        {
            XElement login = XElement.Parse(body.Substring(body.IndexOf("<RIBCL"))).Element("LOGIN");
            if (!LoggedIn(login))
            {
                return Rejected;
            }
            return string.Concat(login.Elements().Elements().Select(command =>
                Command(command, (string)command.Attribute("IMAGE_LENGTH") == uploaded?.Length.ToString())));
        }

        static bool LoggedIn(XElement login) =>
            (string)login.Attribute("USER_LOGIN") == user && (string)login.Attribute("PASSWORD") == password;

        /// <summary>Accepts one command: prints it with its attributes and answers it.
        /// A flash needs its image ready: on an iLO 3/4, uploaded with the request's cookie, of IMAGE_LENGTH bytes.</summary>
        static string Command(XElement command, bool imageReady)
        {
            Console.WriteLine(command.Name + string.Concat(command.Attributes().Select(a => " " + a.Name + "=" + a.Value)));
            if (flashCommands.Contains(command.Name.LocalName) && !imageReady)
            {
                return Response("0x0001", "No firmware image of IMAGE_LENGTH bytes uploaded with this cookie.");
            }
            return Response("0x0000", "No error");
        }

        /// <summary>
        /// Speaks the iLO 2 line protocol: one reply, in one write, for each line the client sends;
        /// a RESPONSE for LOGIN and for each command, a syntax error for a line that is no tag,
        /// a bare line end for the other lines. The image of an UPDATE_RIB_FIRMWARE, IMAGE_LENGTH bytes,
        /// follows its line, unanswered.
        /// </summary>
        static void ServeLines(SslStream tls, string line)
        {
            var open = new List<string>();
            bool loggedIn = false;
            bool flashed = false;
            for (; ; line = ReadLine(tls))
            {
                string tag = line.Trim();
                string reply = "\r\n";
                XElement element = null;
                if (tag.StartsWith("</"))
                {
                    open.RemoveAt(open.Count - 1);
                }
                else if (tag.StartsWith("<") && !tag.StartsWith("<?"))
                {
                    element = XElement.Parse(tag.EndsWith("/>") ? tag : tag.TrimEnd('>') + "/>");
                    if (element.Name == "LOGIN")
                    {
                        loggedIn = LoggedIn(element);
                        reply = loggedIn ? Response("0x0000", "No error") : Rejected;
                    }
                    else if (loggedIn && open.Count >= 2 && open[open.Count - 2] == "LOGIN")
                    {
                        reply = Command(element, true);
                    }
                    if (!tag.EndsWith("/>")) open.Add(element.Name.LocalName);
                }
                else if (!tag.StartsWith("<") && tag != "")
                {
                    reply = Response("0x0001", "Syntax error.");
                }
                Write(tls, reply);
                if (element?.Name == "UPDATE_RIB_FIRMWARE")
                {
                    int length = int.Parse((string)element.Attribute("IMAGE_LENGTH"));
                    ReadBytes(tls, length);
                    Console.WriteLine("image of " + length + " bytes flashed");
                    flashed = true;
                }
                if (tag == "</RIBCL>")
                {
                    Console.WriteLine("script ended");
                    if (flashed && resetPings) Reset();
                }
            }
        }

        /// <summary>The iLO resets after a flash: it stops answering ping for 10 s.</summary>
        static void Reset()
        {
            const string ignorePings = "/proc/sys/net/ipv4/icmp_echo_ignore_all";
            File.WriteAllText(ignorePings, "1");
            Console.WriteLine("reset: not answering ping for 10 s");
            Task.Delay(10000).ContinueWith(_ => File.WriteAllText(ignorePings, "0"));
        }

        static readonly string Rejected = Response("0x005F", "Login credentials rejected.");

        static string Response(string status, string message) =>
            "<?xml version=\"1.0\"?>\n<RIBCL VERSION=\"2.23\">\n<RESPONSE\n    STATUS=\"" + status + "\"\n    MESSAGE='" + message + "'\n     />\n</RIBCL>\n";

        static string HeaderValue(string header, string name)
        {
            foreach (string line in header.Split('\n'))
            {
                if (line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
                    return line.Substring(name.Length + 1).Trim();
            }
            return null;
        }

        static string ReadLine(SslStream tls)
        {
            var line = new StringBuilder();
            for (int b = tls.ReadByte(); b != '\n'; b = tls.ReadByte())
            {
                if (b < 0) throw new EndOfStreamException("client closed");
                line.Append((char)b);
            }
            return line.ToString().TrimEnd('\r');
        }

        static byte[] ReadBytes(SslStream tls, int count)
        {
            byte[] bytes = new byte[count];
            tls.ReadExactly(bytes, 0, count);
            return bytes;
        }

        static void Write(SslStream tls, string text)
        {
            tls.Write(Encoding.UTF8.GetBytes(text));
            tls.Flush();
        }
    }
}

using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Collections.Generic;

namespace DALVIRO
{
    class FirmwareUpgrade
    {

        private Int32 fwsize;

        private enum State
        {
            WAIT_FOR_RESET,
            WAIT_FOR_READY,
            READY
        };

        public String FirmUpgrade(List<String> script)
        {
            String clientname = Dns.GetHostName();
            String ribFirmwareLine = "         <UPDATE_RIB_FIRMWARE IMAGE_LOCATION=\"" + GlobalVariable.FirmWareFile + "\" IMAGE_LENGTH=\"" + GlobalVariable.FirmwareSize + "\"/>\r";
            String langPackLine = "         <UPDATE_LANG_PACK IMAGE_LOCATION=\"" + GlobalVariable.FirmWareFile + "\" IMAGE_LENGTH=\"" + GlobalVariable.FirmwareSize + "\"/>\r";
            String firmwareLine = "         <UPDATE_FIRMWARE IMAGE_LOCATION=\"" + GlobalVariable.FirmWareFile + "\" IMAGE_LENGTH=\"" + GlobalVariable.FirmwareSize + "\"/>\r";

            List<String> result = new List<string>();
            int length = 0;
            if (GlobalVariable.FirmWareFile.Contains(".bin"))
            {

                for (int i = 0; i < script.Count; i++)
                {

                    if (!(script[i].Contains("UPDATE_RIB_FIRMWARE")))
                    {
                        result.Add(script[i]);

                    }
                    else
                    {
                        result.Add(ribFirmwareLine);
                    }
                }
            }

            else if (GlobalVariable.FirmWareFile.Contains(".lpk"))
            {

                for (int i = 0; i < script.Count; i++)
                {
                    if (!(script[i].Contains("UPDATE_LANG_PACK")))
                    {
                        result.Add(script[i]);

                    }
                    else
                    {
                        result.Add(langPackLine);
                    }
                }
            }

            else
            for (int i = 0; i < script.Count; i++)
            {

                if (!(script[i].Contains("UPDATE_FIRMWARE")))
                {
                    result.Add(script[i]);

                }
                else
                {
                    result.Add(firmwareLine);
                }
            }

            // Content-length of the script: each line goes with the "\n" that SendLine adds
            foreach (String line in result)
            {
                length += line.Length + 1;
            }

            String fileType = "--" + GlobalVariable.Boundary +
            "\r\nContent-Disposition: form-data; name=\"fileType\"" +
            "\r\n\r\n";

            String fileImgHdr = "\r\n--" + GlobalVariable.Boundary +
                    "\r\nContent-Disposition: form-data; name=\"fwimgfile\";" +
                    "filename=\"" + GlobalVariable.FirmWareFile + "\"" + "\r\nContent-Type: application/octet-stream\r\n\r\n";
            fwsize = fileType.Length + fileImgHdr.Length + GlobalVariable.FirmwareSize + ((GlobalVariable.Boundary).Length + 8);

            String firmwareurl = "POST /cgi-bin/uploadRibclFiles HTTP/1.1" + "\r\nHOST: "
                        + clientname + "\r\nTE: chunked" + "\r\nConnection: close" + "\r\nContent-Length: "
                        + fwsize + "\r\nContent-Type: multipart/form-data; boundary=" + GlobalVariable.Boundary
                        + "\r\n\r\n";
            Console.WriteLine("\nFirmware image is being sent ...\n");
            BinaryReader br = new BinaryReader(File.Open(GlobalVariable.FirmWareFile, FileMode.Open, FileAccess.Read));
            byte[] fw;
            try
            {
                int imageLength = (int)br.BaseStream.Length;
                fw = new byte[imageLength];
                br.Read(fw, 0, imageLength);
            }
            finally
            {
                if (br != null)
                    br.Dispose();
            }

            CheckAssembly.GetMethodResult("Connect", new object[] { Arguments.IP, Convert.ToInt32(Arguments.Port) });
            CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { firmwareurl });
            CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { fileType });
            fwsize -= fileType.Length;
            CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { fileImgHdr });
            fwsize -= fileImgHdr.Length;

            if (GlobalVariable.CheckMessage)
                return "ERROR";

            if (Arguments.Verbose)
            {
                Console.WriteLine("DALVIRO.exe Sending(" + firmwareurl.Length + ")");
                Console.WriteLine(firmwareurl);
                Console.WriteLine("DALVIRO.exe Sending(" + fileType.Length + ")");
                Console.WriteLine(fileType);
                Console.WriteLine("DALVIRO.exe Sending(" + fileImgHdr.Length + ")");
                Console.WriteLine(fileImgHdr);
            }

            int status = 0;
            try
            {
                Trace.WriteLine("Sending image of size:" + fw.Length);
                Console.WriteLine("Sending image of size:" + fw.Length);
                object[] sendFWArgs = new object[] { fw, status };
                CheckAssembly.GetMethodResult("SendFWilo4", sendFWArgs);
                status = (int)sendFWArgs[1];

                if (status == 1)
                {
                    return "\nERROR:Could not send the firmware image file.";
                }
                else if (GlobalVariable.CheckMessage)
                {
                    return "ERROR";
                }
            }
            catch (Exception e)
            {
                CheckAssembly.GetMethodResult("DisConnect", null);
                Console.WriteLine("Error:Unable to upload Firmware.");
                GlobalVariable.SetCheckMessage(true);
                return e.Message;
            }

            String endBoundary = "\r\n--" + GlobalVariable.Boundary + "--\r\n";
            CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { endBoundary });

            if (GlobalVariable.CheckMessage)
                return "ERROR";
            if (Arguments.Verbose)
            {
                Console.WriteLine("DALVIRO.exe Sending(" + endBoundary.Length + ")");
                Console.WriteLine(endBoundary);
                Console.WriteLine("\n----- Responses -----\n");
            }

            Int32 foundCookie = 0;
            char[] rcvbuf = new char[20480];
            String Cookie = String.Empty;
            Boolean receiving = true;

            while (receiving)
            {
                // get some data back
                // need to iterate over the data to get the FORM POST code and cookie
                object[] receiveFWArgs = new object[] { foundCookie, rcvbuf };
                CheckAssembly.GetMethodResult("ReceiveFW", receiveFWArgs);
                foundCookie = (Int32)receiveFWArgs[0];

                if (GlobalVariable.CheckMessage)
                    return "ERROR";

                if (foundCookie == 0)
                {
                    receiving = false;
                }
                if (foundCookie < 0)
                {
                    CheckAssembly.GetMethodResult("DisConnect", null);
                    return "MESSAGE='ERROR:Unable to to receive cookie from Firmware'";
                }

                String TempCookie = new String(rcvbuf);
                Trace.WriteLine("TempCookie:" + TempCookie);

                String FindCookie = "Set-Cookie: RibclFlash=";

                if (TempCookie.Contains(FindCookie))
                {
                    int cookieIndex = TempCookie.IndexOf(FindCookie);
                    Cookie = TempCookie.Substring(cookieIndex + 4);
                    Cookie = Cookie.Substring(0, 70);
                    Cookie = Cookie + "\r\n";

                    Trace.WriteLine(Cookie);

                    receiving = false;
                }
            } // end of while
            CheckAssembly.GetMethodResult("DisConnect", null);
            
            string[] data = result.ToArray();
            string[] packet;
            if (Cookie.Length == 0)
            {
                packet = new String[3];
                packet[0] = "POST /ribcl HTTP/1.1" + "\r\nHOST: " + clientname + "\r\nTE: chunked" + "\r\n";
                packet[1] = "Connection: Close" + "\r\n";
                packet[2] = "Content-length: " + length + "\r\n\r\n";
                if (Arguments.Verbose)
                {
                    Console.WriteLine("\nUnable to receive the cookie sent by the firmware\n");
                }
            }
            else
            {

                packet = new String[4];
                packet[0] = "POST /ribcl HTTP/1.1" + "\r\nHOST: " + clientname + "\r\nTE: chunked" + "\r\n";
                packet[1] = Cookie;
                packet[2] = "Connection: Close" + "\r\n";
                packet[3] = "Content-length: " + length + "\r\n\r\n";

                if (Arguments.Verbose)
                {
                    Console.WriteLine("\nReceived the Cookie:\n {0}\n\n", Cookie);
                }
            }
            if (Arguments.Verbose)
            {
                StringBuilder query = new StringBuilder();
                int headerLength = 0;
                for (int s = 0; s < packet.Length; s++)
                {
                    query.Append(packet[s]);
                    headerLength += packet[s].Length;
                }
               
                Console.WriteLine("DALVIRO.exe: Sending (" + headerLength + ")");
                Console.WriteLine(query.ToString());
                for (int count = 0; count < data.Length; count++)
                {
                    Console.WriteLine("DALVIRO.exe: Sending (" + data[count].Length + ")");
                    Console.WriteLine(data[count] + "\n");
                }
            }
            object response = CheckAssembly.GetMethodResult("iLOMultipleSend", new object[] { data, packet, Arguments.IP, Arguments.Port, true });


            if (GlobalVariable.CheckMessage)
                return "ERROR";

            return response.ToString();
        }


        public String UpdateFirmwareIlo2(ref byte[] buf, int count,int maxTime, List<String> script)
        {
            StringBuilder xmlDeclaration = new StringBuilder();
            StringBuilder Log = new StringBuilder();

            xmlDeclaration.AppendFormat("<?xml version=\"1.0\"?>\r\n");

            CheckAssembly.GetMethodResult("Connect", new object[] { Arguments.IP, Convert.ToInt32(Arguments.Port) });
            if (GlobalVariable.CheckMessage)
            {              
                return "ERROR";
            }

            string ReturnResult = "";
            String Data = String.Empty;
            // sending <?xml version="1.0"?>
            CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { xmlDeclaration.ToString() });
            Data = CheckAssembly.GetMethodResult("iLO2SingleReceive", null) as string;
            if (Arguments.Verbose)
            {
                Log.Append("DALVIRO.exe: Sending (" + xmlDeclaration.ToString().Length + ")" + xmlDeclaration.ToString() + System.Environment.NewLine);
                Console.WriteLine("DALVIRO.exe: Sending (" + xmlDeclaration.ToString().Length + ")" + xmlDeclaration.ToString() + System.Environment.NewLine);

                Log.Append(System.Environment.NewLine);
                Console.Write("DALVIRO.exe: Receiving (" + Data.Length + ")" + System.Environment.NewLine);
                Log.Append("DALVIRO.exe: Receiving (" + Data.Length + ")" + System.Environment.NewLine);
                Log.Append(System.Environment.NewLine);
            }
            Console.WriteLine(System.Environment.NewLine + Data + System.Environment.NewLine);
            int i;

            for (i = 0; i < script.Count; i++)
            {
                if (!(script[i].Contains("UPDATE_RIB_FIRMWARE")))
                {
                    if (Arguments.Verbose)
                    {
                        Log.Append("DALVIRO.exe: Sending (" + script[i].Length + ")" + script[i] + "\n");
                        Console.WriteLine("DALVIRO.exe: Sending (" + script[i].Length + ")" + script[i] + "\n");
                    }
                    CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { script[i] + System.Environment.NewLine });

                    Data = CheckAssembly.GetMethodResult("iLO2SingleReceive", null) as string;

                    if (Arguments.Verbose)
                    {
                        Console.Write("DALVIRO.exe: Receiving (" + Data.Length + ")" + System.Environment.NewLine + System.Environment.NewLine);
                        Log.Append(System.Environment.NewLine + System.Environment.NewLine + "DALVIRO.exe: Receiving (" + Data.Length + ")" + System.Environment.NewLine + System.Environment.NewLine + Data + System.Environment.NewLine + System.Environment.NewLine);
                    }
                    Console.WriteLine(Data + System.Environment.NewLine);
                }
                else
                {

                    GlobalVariable.Message = Log.ToString();
                    ReturnResult = SendImageIlo2(ref buf, count);
                    Log.Clear().Append(GlobalVariable.Message);
                    Log.Append(System.Environment.NewLine);
                }

            }
           
            if (ReturnResult == "1")
            {
                Thread.Sleep(1000);
                return ReturnResult;
            }
            else if (ReturnResult.Contains("ERROR"))
            {
                Thread.Sleep(1000);
                return ReturnResult;
            }
            Console.WriteLine("Waiting to reset...");

            Log.Append(System.Environment.NewLine + "Waiting to reset..." + System.Environment.NewLine);
            GlobalVariable.Message = Log.ToString();
            Thread.Sleep(1000);

            try
            {
                WaitForReset(maxTime);
            }
            catch (Exception e)
            {
                return "ERROR:" + e.Message;
            }
            Log.Replace(Log.ToString(), GlobalVariable.Message);
            
            return ReturnResult;
        }


        private String SendImageIlo2(ref byte[] buf, int count)
        {

            int result = 0;

            String tempLocation = "client";
            String ret = "";
            string data = string.Empty;
            StringBuilder SendandReceive = new StringBuilder();
            SendandReceive.Append(GlobalVariable.Message);

            lock (this)
            {
                try
                {


                    String ribFirmwareLine = "      <UPDATE_RIB_FIRMWARE IMAGE_LOCATION=\"" + tempLocation + "\" IMAGE_LENGTH=\"" + count + "\"/>" + System.Environment.NewLine;

                    if (Arguments.Verbose)
                    {
                        Console.WriteLine("DALVIRO.exe: Sending (" + ribFirmwareLine.Length + ")" + ribFirmwareLine + "\n");
                        SendandReceive.Append(System.Environment.NewLine + "DALVIRO.exe: Sending (" + ribFirmwareLine.Length + ")" + ribFirmwareLine + "\n");
                    }
                    CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { ribFirmwareLine });
                    data = CheckAssembly.GetMethodResult("iLO2SingleReceive", null) as string;
                    if (Arguments.Verbose)
                    {
                        Console.WriteLine("DALVIRO.exe: Receiving (" + data.Length + ")" + System.Environment.NewLine + System.Environment.NewLine);
                        SendandReceive.Append(System.Environment.NewLine + "DALVIRO.exe: Receiving (" + data.Length + ")" + System.Environment.NewLine + System.Environment.NewLine + data + System.Environment.NewLine + System.Environment.NewLine);
                    }
                    Console.WriteLine(data + System.Environment.NewLine);

                    Trace.WriteLine("");
                    Trace.WriteLine("SENDING " + count.ToString("0000000") + " byte image.");
                    Trace.WriteLine("***************************");

                    object[] sendFWArgs = new object[] { buf, count, 0 };

                    ret = CheckAssembly.GetMethodResult("SendFW", sendFWArgs) as string;

                    if (GlobalVariable.CheckMessage)
                        return "ERROR";
                    result = Convert.ToInt16(sendFWArgs[2]);
                    if (result == 1)
                    {
                        return ret;
                    }


                    GlobalVariable.Message = SendandReceive.ToString();

                }
                catch (Exception e)
                {
                    Trace.WriteLine(Arguments.IP + ": " + e.Message);
                    ret = "ERROR:" + e.Message;
                    return ret;
                }
                return ret;
            }
        }

        public void WaitForReset(int maxTime)
        {
            string stringData = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            StringBuilder BufferData = new StringBuilder();
            BufferData.Append(GlobalVariable.Message);
            byte[] sendbuff = System.Text.Encoding.ASCII.GetBytes(stringData);

            using Ping pingSender = new Ping();
            PingOptions options = new PingOptions();

            State state = State.WAIT_FOR_RESET;
            Int32 time = 0;

            while (state != State.READY)
            {
                System.Threading.Thread.Sleep(1000);
                ++time;
                PingReply reply;

                switch (state)
                {
                    case State.WAIT_FOR_RESET:
                        reply = pingSender.Send(Arguments.IP, 300, sendbuff, options);

                        if (reply.Status != IPStatus.Success)
                        {
                            Trace.WriteLine(Arguments.IP + ": reset detected.");
                            Console.WriteLine(Arguments.IP + ": reset detected.");
                            BufferData.Append(System.Environment.NewLine + Arguments.IP + ": reset detected." + System.Environment.NewLine);
                            state = State.WAIT_FOR_READY;
                            time = 0;
                            Console.WriteLine("Waiting to restart...");
                            BufferData.Append(System.Environment.NewLine + "Waiting to restart..." + System.Environment.NewLine);
                        }
                        else
                        {
                            if (time >= maxTime)
                            {
                                Trace.WriteLine(Arguments.IP + ": timed out after " + maxTime + " seconds waiting for reset.");
                                state = State.WAIT_FOR_READY;
                                time = 0;
                            }
                        }
                        break;
                    case State.WAIT_FOR_READY:
                        reply = pingSender.Send(Arguments.IP, 300, sendbuff, options);
                        if (reply.Status == IPStatus.Success)
                        {
                            Trace.WriteLine(Arguments.IP + ": restart detected.");
                            Console.WriteLine(Arguments.IP + ": restart detected.");
                            BufferData.Append(System.Environment.NewLine + Arguments.IP + ": restart detected." + System.Environment.NewLine);
                            System.Threading.Thread.Sleep(5000);
                            state = State.READY;
                        }
                        else
                        {
                            if (time >= maxTime)
                            {
                                Trace.WriteLine(Arguments.IP + ": timed out after " + maxTime + " seconds waiting for restart.");
                                throw new Exception("Possible failure. Unable to ping.");
                            }
                        }
                        break;
                    case State.READY:
                        break;
                }
            }

            GlobalVariable.Message = BufferData.ToString();
        }
        
        
    }
  }

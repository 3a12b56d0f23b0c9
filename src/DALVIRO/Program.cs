/*
 * Runs the command-line utility. It finds its own directory and parses the arguments. It then
 * either checks a script's XML through the native Parser or sends the script to the target at
 * Arguments.IP and Arguments.Port. Network work goes through CheckAssembly.GetMethodResult by
 * method name, and after several of those calls a set GlobalVariable.CheckMessage ends Main at
 * once. A DetectiLO probe picks the path: "true" sends the whole script in one multi-send call,
 * and "false" sends it line by line over one connection. Firmware mode replaces the script send on
 * either path. The reply lands in GlobalVariable.Message, which ErrorList.CheckError sorts into
 * failure or success for printing and logging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace DALVIRO
{
    class Program
    {
        /// <summary>
        /// Native validator. A return of 0 is read below as a valid file, and any other value as an
        /// invalid one.
        /// </summary>
        [DllImport("Parser.dll")]
        public static extern int Parser(StringBuilder filePath);

        /// <summary>
        /// Printed in the banner, and also sent as the VERSION attribute of the LOCFG element on
        /// the line-by-line path.
        /// </summary>
        private const string LOCFG_VERSION = "1.0.0";
        /// <summary>
        /// Used only in the banner text.
        /// </summary>
        private const string LOCFG_DATE = "07/22/2013";

        static void Main(string[] args)
        {
            // Location is the full path of the running assembly file. The block below trims the
            // file name to leave its directory.
            string binPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Stays false unless a known file name is found at the very end of the path.
            GlobalVariable.CheckDLLPath = false;
            int indexOf_exe;
            int indexOf_NoExe;
            int length;
            // A bare file name has no directory part to trim, so it skips the block and DLLPath
            // stays unset.
            if (binPath != "DALVIRO.exe" && binPath != "DALVIRO")
            {
                indexOf_exe = binPath.LastIndexOf("DALVIRO.exe");
                indexOf_NoExe = binPath.LastIndexOf("DALVIRO");
                length = binPath.Length;
                try
                {
                    // The index must equal length minus 11 so that the name is the final segment.
                    // Example: "C:\tools\DALVIRO.exe" has 20 characters, the match is at 9 = 20 -
                    // 11, and Substring(0, 9) keeps "C:\tools\" with its trailing separator.
                    if (indexOf_exe == length - 11 && indexOf_exe != -1)//11 is the length of "DALVIRO.exe"
                    {
                        binPath = binPath.Substring(0, length - 11);
                        GlobalVariable.DLLPath = binPath;
                        GlobalVariable.CheckDLLPath = true;

                    }
                    else if (indexOf_NoExe == length - 7 && indexOf_NoExe != -1)//7 is the length of "DALVIRO"
                    {
                        // The same trim for a name without an extension: 7 characters are cut and
                        // the trailing separator is kept.
                        binPath = binPath.Substring(0, length - 7);
                        GlobalVariable.DLLPath = binPath;
                        GlobalVariable.CheckDLLPath = true;
                    }
                }
                catch (Exception e)
                {
                    // Any exception while trimming is printed, and Main stops before argument
                    // parsing.
                    Console.WriteLine(e.Message);
                    GlobalVariable.SetCheckMessage(false);
                    return;
                }
            }
            // Called with an empty method name and no arguments. The return value is ignored, and
            // only the CheckMessage test after it decides whether the run goes on.
            CheckAssembly.GetMethodResult("", null);
            if (GlobalVariable.CheckMessage)
            {
                return;
            }
            // The banner is printed only when that first call has left CheckMessage false.
            Console.WriteLine("\r\nHP Lights-Out Configuration Utility- DALVIRO v." + LOCFG_VERSION + " dated " + LOCFG_DATE + "\r\n");
            Console.WriteLine("(c) MellaDor Company, 2013\r\n\r\n");

            // Sent first on the line-by-line path. The format string has no placeholders, so the
            // text is appended as written.
            StringBuilder xmlDeclaration = new StringBuilder();
            xmlDeclaration.AppendFormat("<?xml version=\"1.0\"?>\r\n");

            // Both objects serve every branch below: err classifies replies, and message prints
            // usage text.
            ErrorList err = new ErrorList();
            Message message = new Message();
            if (!GlobalVariable.CheckMessage)
            {
                // Parsing fills the static Arguments members and may set CheckMessage. Everything
                // below reads those static values, not this object.
                CheckArguments objCheckArguments = new CheckArguments(args);
                if (!GlobalVariable.CheckMessage)
                {
                    // syntax false means send the script to the target. True selects the
                    // XML-validation branch further down.
                    if (Arguments.syntax == false)
                    {
                        if (Arguments.Buffer != null)
                        {
                            // The local host name goes into the HOST header of the probe and of
                            // the multi-send header.
                            string serverName = System.Net.Dns.GetHostName();
                            String ilodetectRequest = "POST /ribcl HTTP/1.1\r\nHOST: " + serverName + "\r\nContent-length: 30\r\n\r\n<RIBCL VERSION=\"2.0\"></RIBCL>\r\n";
                            // DetectiLO returns a value compared below with "true" and "false".
                            // Any other value is written to the default error log.
                            Object result = CheckAssembly.GetMethodResult("DetectiLO", new object[] {Arguments.IP,Arguments.Port,ilodetectRequest}) ;
                            if (GlobalVariable.CheckMessage)
                            {
                                return;
                            }
                            if (result.Equals("true"))
                            {

                                if (Arguments.Verbose)
                                {
                                    Console.WriteLine("IP Address is : " + Arguments.IP + ":" + Arguments.Port);
                                    Console.WriteLine("DALVIRO.exe: Sending (" + ilodetectRequest.Length + ")");
                                    Console.WriteLine(ilodetectRequest);
                                }

                                string scripttext = Arguments.Buffer;
                                // Keeps the text from the last "<RIBCL" onward, so anything before
                                // it, such as an XML declaration or leading comments, is not sent.
                                // If "<RIBCL" appears twice, only the second block and what
                                // follows it remain.
                                int index = scripttext.LastIndexOf("<RIBCL");
                                scripttext = scripttext.Substring(index);
                                // Counted in UTF-16 characters of the trimmed script, and sent as
                                // the Content-length header value.
                                int scriptlength = scripttext.Length;

                                if (GlobalVariable.IsUpgradeFW == false)
                                {
                                    // The five header strings are passed together with the lines.
                                    // Each ends in CRLF, and the last adds the blank line that
                                    // closes an HTTP header block.
                                    String[] header = { "POST /ribcl HTTP/1.1\r\n", "HOST: " + serverName + "\r\n", "Transfer_Encoding: chunked\r\n", "Content-length: " + scriptlength + "\r\n", "Connection: Close\r\n\r\n" };
                                    // Splitting on '\n' alone means that, for CRLF input, each
                                    // piece keeps its trailing '\r'.
                                    String[] str = scripttext.Split(new char[] { '\n' });


                                    if (Arguments.Verbose)
                                    {
                                        StringBuilder query = new StringBuilder();
                                        // In verbose mode the header is reported as one send whose
                                        // size is the sum of the five string lengths, then each
                                        // line is reported with its own length.
                                        int headerLength = 0;
                                        for (int i = 0; i < header.Length; i++)
                                        {
                                            query.Append(header[i]);
                                            headerLength += header[i].Length;
                                        }
                                        Console.WriteLine("DALVIRO.exe: Sending (" + headerLength + ")");
                                        Console.WriteLine(query.ToString());
                                        for (int i = 0; i < str.Length; i++)
                                        {
                                            Console.WriteLine("DALVIRO.exe: Sending (" + str[i].Length + ")");
                                            Console.WriteLine(str[i] + "\n");
                                        }
                                    }

                                    // Passes the lines, the header, the target address and port,
                                    // and false. The returned object's text becomes the reply.
                                    Object objRecv = CheckAssembly.GetMethodResult("iLOMultipleSend", new object[] { str, header, Arguments.IP, Arguments.Port,false });
                                    if (GlobalVariable.CheckMessage)
                                    {
                                        return;
                                    }
                                    // Stored globally so that the CheckError test, the console
                                    // echo and the log all use the same text.
                                    GlobalVariable.Message = objRecv.ToString();
                                }
                                else  //fw Update
                                {
                                    // In firmware mode on this path, the filtered lines go to
                                    // FirmUpgrade, and the text it returns is treated as the
                                    // reply.
                                    FirmwareUpgrade objFirmwareUpgrade = new FirmwareUpgrade();
                                    String[] str = scripttext.Split(new char[] { '\n' });

                                    List<string> listStr = new List<string>();
                                    for (int i = 0; i < str.Length; i++)
                                    {
                                        // Keeps only lines with a tag that are not comments.
                                        // Example: "  <LOGIN USER_LOGIN=...>" is kept, while "<!--
                                        // note -->" and blank lines are dropped. A line holding
                                        // both a tag and "!--" is dropped whole.
                                        if (str[i].Contains("<") && !str[i].Contains("!--"))
                                        {
                                            listStr.Add(str[i]);
                                        }
                                    }
                                    GlobalVariable.Message = objFirmwareUpgrade.FirmUpgrade(listStr);
                                }



                                // A false result from CheckError is treated as failure; true leads
                                // to the success branch.
                                if (!err.CheckError(GlobalVariable.Message))
                                {

                                    // Sets UTF-8 on the console before the reply is printed.
                                    Console.OutputEncoding = System.Text.Encoding.UTF8;
                                    if (Arguments.Verbose)
                                    {
                                        Console.WriteLine("DALVIRO.exe: Received (" + GlobalVariable.Message.Length + ")\n");
                                    }
                                    Console.WriteLine(GlobalVariable.Message);


                                    if (Arguments.Log)
                                    {
                                        // The second argument is true on this failure branch and
                                        // false on the success branch.
                                        Log.EnterInLogFile(GlobalVariable.Message, true);
                                    }
                                    else
                                    {
                                        Log.DefaultErrorLog(GlobalVariable.Message);
                                    }
                                    // IsDNS only changes the wording of the closing line; the
                                    // target shown is the same.
                                    if (GlobalVariable.IsDNS)
                                    {
                                        Console.WriteLine("\nScript failed for DNS:" + Arguments.IP + ":" + Arguments.Port);
                                    }
                                    else
                                    {
                                        Console.WriteLine("\nScript failed for IP:" + Arguments.IP + ":" + Arguments.Port);
                                    }

                                }
                                else
                                {

                                    Console.OutputEncoding = System.Text.Encoding.UTF8;
                                    if (Arguments.Verbose)
                                    {
                                        Console.WriteLine("DALVIRO.exe: Receiving (" + GlobalVariable.Message.Length + ")" + Environment.NewLine);
                                    }
                                    // On success the log call gets false, and without the log
                                    // option the normal log is used instead of the error log.
                                    if (Arguments.Log)
                                    {
                                        Log.EnterInLogFile(GlobalVariable.Message, false);
                                    }
                                    else
                                    {
                                        Log.DefaultLog(GlobalVariable.Message);
                                    }

                                    // Outside firmware mode the reply is echoed; in firmware mode
                                    // it is only logged.
                                    if (GlobalVariable.IsUpgradeFW == false)
                                    {
                                        Console.WriteLine(GlobalVariable.Message);
                                    }

                                    if (GlobalVariable.IsDNS)
                                    {
                                        Console.WriteLine("\nScript succeeded for DNS:" + Arguments.IP + ":" + Arguments.Port);
                                    }
                                    else
                                    {
                                        Console.WriteLine("\nScript succeeded for IP:" + Arguments.IP + ":" + Arguments.Port);
                                    }

                                }


                            }
                            else if (result.Equals("false")) //iLO2
                            {
                                if (Arguments.Verbose)
                                {
                                    Console.WriteLine("iLO 2 detected.");
                                }
                                // Collects the verbose echoes and the device replies of this path.
                                // That combined text becomes Message and is what CheckError
                                // examines.
                                StringBuilder strResult = new StringBuilder();

                                if (GlobalVariable.IsUpgradeFW == false)
                                {
                                    string scripttext = Arguments.Buffer;
                                    // The same trimming to the last "<RIBCL" as on the multi-send
                                    // path.
                                    int index = scripttext.LastIndexOf("<RIBCL");
                                    scripttext = scripttext.Substring(index);
                                    String[] str = scripttext.Split(new char[] { '\n' });

                                    List<string> listStr = new List<string>();
                                    for (int i = 0; i < str.Length; i++)
                                    {
                                        if (str[i].Contains("<") && !str[i].Contains("!--"))
                                        {
                                            listStr.Add(str[i]);
                                        }
                                    }

                                    // Adds a marker entry that the send loop never sends. Its only
                                    // effect is on the loop bound. Example: 3 kept lines make a
                                    // count of 4, and i runs 0..2, so all three are sent. With no
                                    // kept lines nothing is added, the bound is -1, and nothing is
                                    // sent.
                                    if (listStr.Count > 0)
                                    {
                                        listStr.Add("\r\n\r");

                                    }

                                    // Opens the session that every later iLOSingleSend and
                                    // iLO2SingleReceive uses until DisConnect. The port is
                                    // converted to int here. No CheckMessage test follows any call
                                    // on this path.
                                    CheckAssembly.GetMethodResult("Connect", new object[]{Arguments.IP,Convert.ToInt32(Arguments.Port)}); 

                                    Console.WriteLine("Sending script...\n");

                                    String recvstr = string.Empty;
                                    if (Arguments.Verbose)
                                    {
                                        // Verbose echoes are appended to strResult as well, so
                                        // they become part of the checked and logged text.
                                        strResult.Append("DALVIRO.exe: Sending (" + xmlDeclaration.ToString().Length + ") " + xmlDeclaration.ToString());
                                        Console.WriteLine("DALVIRO.exe: Sending (" + xmlDeclaration.ToString().Length + ") " + xmlDeclaration.ToString());
                                    }
                                    // Each send is paired with one receive. The reply to the
                                    // declaration is read and discarded.
                                    CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { xmlDeclaration.ToString() });
                                    CheckAssembly.GetMethodResult("iLO2SingleReceive", null);


                                    // Wraps the script in a LOCFG element carrying LOCFG_VERSION.
                                    String sendLOCFG = "<LOCFG VERSION=\"" + LOCFG_VERSION + "\">\r\n";
                                    if (Arguments.Verbose)
                                    {
                                        strResult.Append("DALVIRO.exe: Sending (" + sendLOCFG.Length + ") " + sendLOCFG);
                                        Console.WriteLine("DALVIRO.exe: Sending (" + sendLOCFG.Length + ") " + sendLOCFG);
                                    }
                                    CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { sendLOCFG });
                                    // This reply goes into recvstr, but the loop overwrites it
                                    // before anything is printed, so only replies to script lines
                                    // are kept.
                                    recvstr = CheckAssembly.GetMethodResult("iLO2SingleReceive", null).ToString();
                                    for (int i = 0; i < (listStr.Count - 1); i++)
                                    {
                                        if (Arguments.Verbose)
                                        {
                                            strResult.Append(Environment.NewLine + Environment.NewLine + "DALVIRO.exe: Sending (" + listStr[i].Length + ") " + listStr[i] + Environment.NewLine);
                                            Console.WriteLine("DALVIRO.exe: Sending (" + listStr[i].Length + ") " + listStr[i] + Environment.NewLine);
                                            strResult.Append(Environment.NewLine);
                                        }

                                        // "\n" is added back because the split removed it. Each
                                        // line is followed by exactly one receive.
                                        CheckAssembly.GetMethodResult("iLOSingleSend", new object[] { listStr[i] + "\n" });
                                        Object objResult = CheckAssembly.GetMethodResult("iLO2SingleReceive", null);

                                        recvstr = objResult.ToString();

                                        // Empty replies are neither printed nor collected.
                                        if (recvstr != "")
                                        {
                                            if (Arguments.Verbose)
                                            {
                                                strResult.Append(Environment.NewLine + "DALVIRO.exe:Receiving (" + recvstr.Length + ")" + Environment.NewLine);
                                                Console.WriteLine("DALVIRO.exe:Receiving (" + recvstr.Length + ")" + Environment.NewLine);
                                                strResult.Append(Environment.NewLine);
                                            }
                                            strResult.Append(recvstr);
                                            Console.WriteLine(recvstr);
                                        }
                                    }
                                }
                                else//Firmware Upgrade Mode
                                {

                                    string scripttext = Arguments.Buffer;
                                    int index = scripttext.LastIndexOf("<RIBCL");
                                    scripttext = scripttext.Substring(index);
                                    // Splitting on both '\r' and '\n' leaves no trailing '\r'. The
                                    // empty strings that CRLF pairs produce are then dropped by
                                    // the "<" filter below.
                                    String[] str = scripttext.Split(new char[] { '\r', '\n' });

                                    List<string> listStr = new List<string>();
                                    for (int i = 0; i < str.Length; i++)
                                    {
                                        if (str[i].Contains("<") && !str[i].Contains("!--"))
                                        {
                                            listStr.Add(str[i]);
                                        }
                                    }

                                    FirmwareUpgrade objIlo2FwUpgrade = new FirmwareUpgrade();
                                    string Firmwareresult = "";

                                    FileStream fileStreamFirmWareFile = null;
                                    byte[] firmwaresendbuffer = null;
                                    int nFirmwareSendSize = 0;
                                    try
                                    {
                                        Console.WriteLine("Sending Firmware...\n");
                                        // Reads the image named in GlobalVariable.FirmWareFile,
                                        // opened read-only.
                                        fileStreamFirmWareFile = new FileStream(GlobalVariable.FirmWareFile, FileMode.Open, FileAccess.Read);
                                        // The buffer is 8 bytes larger than the 4,194,304-byte
                                        // upper limit. A single Read can therefore return more
                                        // than the limit when the file is longer, and the range
                                        // check then rejects it.
                                        firmwaresendbuffer = new byte[4194312];
                                        nFirmwareSendSize = fileStreamFirmWareFile.Read(firmwaresendbuffer, 0, firmwaresendbuffer.Length);
                                        Console.WriteLine("Sending size:" + nFirmwareSendSize + "\n");
                                        // The accepted range is 2,162,688 (2,097,152 + 65,536) to
                                        // 4,194,304 bytes. Example: a 3,145,728-byte read passes,
                                        // while a 2,097,152-byte read is rejected as below the
                                        // minimum.
                                        if ((nFirmwareSendSize < (2048 * 1024) + (64 * 1024)) || (nFirmwareSendSize > (4096 * 1024)))
                                        {
                                            Console.WriteLine("iLO 2 image is not valid");
                                            // Ends Main without sending, disconnecting or logging;
                                            // the finally block still closes the file.
                                            return;
                                        }
                                    }
                                    catch (System.IO.FileNotFoundException ioEx)
                                    {
                                        // A missing file is reported by name and ends Main.
                                        Console.Write("ERROR:" + "Unable to find " + ioEx.FileName + ".");
                                        return;
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.Write("ERROR:" + ex.Message + ".");
                                        return;
                                    }
                                    finally
                                    {
                                        // Runs on every exit from the try, including the returns
                                        // above.
                                        if (fileStreamFirmWareFile != null)
                                            fileStreamFirmWareFile.Close();
                                    }

                                    // Passes the buffer by reference, the number of bytes read,
                                    // 600 and the filtered lines. An empty returned string is
                                    // treated as a completed flash.
                                    Firmwareresult = objIlo2FwUpgrade.UpdateFirmwareIlo2(ref firmwaresendbuffer, nFirmwareSendSize, 600, listStr);
                                    if (Firmwareresult == "")
                                    {
                                        Console.Write("\nFirmware Flash Completed...\n\n");

                                        // On success, the current GlobalVariable.Message is
                                        // collected rather than the returned string.
                                        strResult.Append(GlobalVariable.Message);

                                    }
                                    else
                                    {
                                        Console.Write("\nFirmware Flash not Completed...\n\n");

                                        // A non-empty result is collected as the reply, so
                                        // CheckError examines it below.
                                        strResult.Append(Firmwareresult);

                                    }
                                }

                                // Called after both sub-branches, before the collected text is
                                // evaluated.
                                CheckAssembly.GetMethodResult("DisConnect", null);
                                GlobalVariable.Message = strResult.ToString();

                                // A false result leads to the failure branch, the same as on the
                                // multi-send path.
                                if (!err.CheckError(strResult.ToString()))
                                {
                                    if (Arguments.Verbose)
                                    {
                                        // The count is taken before the append. Example: 120
                                        // collected characters give "Received (120)". Message is
                                        // then refreshed so the log includes this line.
                                        strResult.Append(Environment.NewLine + Environment.NewLine + "DALVIRO.exe: Received (" + strResult.ToString().Length + ")" + Environment.NewLine);
                                        GlobalVariable.Message = strResult.ToString();
                                        Console.WriteLine("DALVIRO.exe: Received (" + strResult.ToString().Length + ")" + Environment.NewLine);

                                      
                                    }

                                    if (Arguments.Log)
                                    {
                                        Log.EnterInLogFile(GlobalVariable.Message, true);
                                    }
                                    else
                                    {
                                        Log.DefaultErrorLog(GlobalVariable.Message);
                                    }

                                    if (GlobalVariable.IsDNS)
                                    {
                                        Console.WriteLine("\nScript failed for DNS:" + Arguments.IP + ":" + Arguments.Port);
                                    }
                                    else
                                    {
                                        Console.WriteLine("\nScript failed for IP:" + Arguments.IP + ":" + Arguments.Port);
                                    }
                                }
                                else
                                {
                                    Console.OutputEncoding = System.Text.Encoding.UTF8;
                                    // On success the Received line is added only in firmware mode.
                                    if ((Arguments.Verbose) && (GlobalVariable.IsUpgradeFW))
                                    {
                                        strResult.Append(Environment.NewLine + Environment.NewLine + "DALVIRO.exe: Received (" + strResult.ToString().Length + ")" + Environment.NewLine);
                                        GlobalVariable.Message = strResult.ToString();
                                        Console.WriteLine("DALVIRO.exe: Received (" + strResult.ToString().Length + ")" + Environment.NewLine);                                                                               
                                    }
                                    if (Arguments.Log)
                                    {
                                        Log.EnterInLogFile(GlobalVariable.Message, false);
                                    }
                                    else
                                    {
                                        Log.DefaultLog(GlobalVariable.Message);
                                    }
                                    if (GlobalVariable.IsDNS)
                                    {
                                        Console.WriteLine("\nScript succeeded for DNS:" + Arguments.IP + ":" + Arguments.Port);
                                    }
                                    else
                                    {
                                        Console.WriteLine("\nScript succeeded for IP:" + Arguments.IP + ":" + Arguments.Port);
                                    }

                                }
                            }
                            else
                            {
                                // When the probe result is neither "true" nor "false", its text
                                // goes to the default error log and nothing is printed here.
                                Log.DefaultErrorLog(result.ToString());
                            }
                        }
                        else
                        {
                            // Send mode with no script buffer shows the usage text after the error
                            // line.
                            Console.WriteLine("\nERROR:Invalid arguments passed.");
                            message.DisplayMessage(GlobalVariable.AppName);
                        }
                    }
                    else
                    {

                        // Validation mode: the script is checked by the native Parser and never
                        // sent.
                        StringBuilder xmlPath = new StringBuilder();
                        if (Arguments.Buffer != null)
                        {

                            try
                            {
                                // The relative name resolves against the current working
                                // directory, and an existing Buffer.xml there is overwritten.
                                System.IO.File.WriteAllText(Path.GetFullPath("Buffer.xml"), Arguments.Buffer);


                                xmlPath.Append(Path.GetFullPath("Buffer.xml"));

                                // The full path of the temporary file is what the native call
                                // receives.
                                int result = Parser(xmlPath);

                                if (result == 0)
                                {
                                    // Reports the name the user gave, not the temporary file.
                                    Console.WriteLine(Arguments.FileName + " is a valid XML file.");

                                }
                                else
                                {
                                    Console.WriteLine(Arguments.FileName + " is a Invalid XML file.");

                                }

                            }
                            catch (DllNotFoundException )
                            {

                                // Raised when the loader cannot find Parser.dll at the first call.
                                // The text is both printed and kept in Message.
                                Console.WriteLine("\nERROR:  Unable to locate 'Parser.dll'. Please place a copy of the .dll in the current working directory.  The .dll may be found in the directory the utility was extracted to.");
                                GlobalVariable.Message = "ERROR:  Unable to locate 'Parser.dll'. Please place a copy of the .dll in the current working directory.  The .dll may be found in the directory the utility was extracted to.";
                            }
                            catch (Exception e)
                            {
                                // Any other failure, such as an error writing the temporary file,
                                // is printed and kept in Message with an "ERROR:" prefix.
                                Console.WriteLine("ERROR:" + e.Message);
                                GlobalVariable.Message = "ERROR:" + e.Message;

                            }
                            finally
                            {
                                // Removes the temporary file on every outcome. File.Delete does
                                // not throw when the file does not exist.
                                System.IO.File.Delete(Path.GetFullPath("Buffer.xml"));
                            }
                        }
                        else
                        {
                            // Validation mode without a buffer shows the usage text.
                            Console.WriteLine("\nInvalid arguments passed.");
                            message.DisplayMessage(GlobalVariable.AppName);
                        }
                    }
                }
                else
                {
                    // Here argument parsing set CheckMessage. In firmware mode this is reported as
                    // a failed script for the target; otherwise the usage text is shown.
                    if (GlobalVariable.IsUpgradeFW)
                    {
                        if (GlobalVariable.IsDNS)
                        {
                            Console.WriteLine("\nScript failed for DNS:" + Arguments.IP + ":" + Arguments.Port);
                        }
                        else
                        {
                            Console.WriteLine("\nScript failed for IP:" + Arguments.IP + ":" + Arguments.Port);
                        }
                    }
                    else
                    {
                        // With no arguments only the usage text appears; with arguments an
                        // "Invalid arguments" line comes first.
                        if (args.Length == 0)
                        {
                            message.DisplayMessage(GlobalVariable.AppName);
                        }
                        else
                        {
                            Console.WriteLine("\nInvalid arguments passed.");
                            message.DisplayMessage(GlobalVariable.AppName);
                        }
                    }
                }
            }
            else
            {
                // Same choice as above: usage text alone for an empty command line, otherwise
                // preceded by the invalid-arguments line.
                if (args.Length == 0)
                {
                    message.DisplayMessage(GlobalVariable.AppName);
                }
                else
                {
                    Console.WriteLine("\nInvalid arguments passed.");
                    message.DisplayMessage(GlobalVariable.AppName);
                }
            }
        }
    }
}

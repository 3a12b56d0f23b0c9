using System;
using System.Text;
using System.IO;

namespace DALVIRO
{
    class Log
    {
        private static void LogDetails(String text, String FileName)
        {

            //-----------Log Details---------------------
            try
            {
                if (!File.Exists(Path.GetFullPath(FileName)))
                {
                    File.WriteAllText(Path.GetFullPath(FileName), text);
                }
           
            else
            {
                using ( StreamWriter sw = new StreamWriter(Path.GetFullPath(FileName), true) )
                {
                 sw.WriteLine(System.Environment.NewLine + text);   
                }
                    
            }
            }
            catch (Exception)
            {
                
                Console.WriteLine("Error:Can not open Log file....");
                GlobalVariable.SetCheckMessage(true);
            }
            

        }



        public static void EnterInLogFile(String message, Boolean IsError)
        {
            
            //------------------------Log file--------------------

            StringBuilder SendandReceive = new StringBuilder();
            SendandReceive.Append("Server IP is : " + Arguments.IP + ":" + Arguments.Port + System.Environment.NewLine);
            SendandReceive.Append(message);


            if (IsError)
            {
                if (GlobalVariable.IsIPV6)
                {
                    SendandReceive.Append(System.Environment.NewLine + "Script failed for IP:" + Arguments.IP + ":" + Arguments.Port);
                    LogDetails(SendandReceive.ToString(), Arguments.LogFileName);
                }
                else if (GlobalVariable.IsDNS)
                {
                    SendandReceive.Append(System.Environment.NewLine + "Script failed for DNS:" + Arguments.IP + ":" + Arguments.Port);
                    LogDetails(SendandReceive.ToString(), Arguments.LogFileName);


                }
                else
                {
                    SendandReceive.Append(System.Environment.NewLine + "Script failed for IP:" + Arguments.IP + ":" + Arguments.Port);
                    LogDetails(SendandReceive.ToString(), Arguments.LogFileName);
                }
            }
            else
            {

                if (GlobalVariable.IsIPV6)
                {

                    SendandReceive.Append(System.Environment.NewLine + "Script succeeded for IP:" + Arguments.IP + ":" + Arguments.Port);
                    LogDetails(SendandReceive.ToString(),Arguments.LogFileName);
                }
                else if (GlobalVariable.IsDNS)
                {
                    SendandReceive.Append(System.Environment.NewLine + "Script succeeded for DNS:" + Arguments.IP + ":" + Arguments.Port);
                    LogDetails(SendandReceive.ToString(), Arguments.LogFileName);

                }
                else
                {
                    SendandReceive.Append(System.Environment.NewLine + "Script succeeded for IP:" + Arguments.IP + ":" + Arguments.Port);
                    LogDetails(SendandReceive.ToString(), Arguments.LogFileName);
                }


            }
        }
        public static void DefaultLog(String message)
        {
            StringBuilder SendandReceive = new StringBuilder();
            SendandReceive.Append("Server IP is : " + Arguments.IP + ":" + Arguments.Port + System.Environment.NewLine);
            SendandReceive.Append(message);
            if (GlobalVariable.IsIPV6)
            {

                SendandReceive.Append(System.Environment.NewLine + "Script succeeded for IP:" + Arguments.IP + ":" + Arguments.Port);
                LogDetails(SendandReceive.ToString(), GlobalVariable.TempIPV6);
            }
            else if (GlobalVariable.IsDNS)
            {
                SendandReceive.Append(System.Environment.NewLine + "Script succeeded for DNS:" + Arguments.IP + ":" + Arguments.Port);
                LogDetails(SendandReceive.ToString(), GlobalVariable.ServerName);

            }
            else
            {
                SendandReceive.Append(System.Environment.NewLine + "Script succeeded for IP:" + Arguments.IP + ":" + Arguments.Port);
                LogDetails(SendandReceive.ToString(), GlobalVariable.ServerName);
            }

        }

        public static void DefaultErrorLog(String message)
        {
            StringBuilder SendandReceive = new StringBuilder();
            SendandReceive.Append("Server IP is : " + Arguments.IP + ":" + Arguments.Port + System.Environment.NewLine);
            SendandReceive.Append(message);
            if (GlobalVariable.IsIPV6)
            {

                SendandReceive.Append(System.Environment.NewLine + "Script failed for IP:" + Arguments.IP + ":" + Arguments.Port);
                LogDetails(SendandReceive.ToString(), GlobalVariable.TempIPV6);
            }
            else if (GlobalVariable.IsDNS)
            {
                SendandReceive.Append(System.Environment.NewLine + "Script failed for DNS:" + Arguments.IP + ":" + Arguments.Port);
                LogDetails(SendandReceive.ToString(), GlobalVariable.ServerName);

            }
            else
            {
                SendandReceive.Append(System.Environment.NewLine + "Script failed for IP:" + Arguments.IP + ":" + Arguments.Port);
                LogDetails(SendandReceive.ToString(), GlobalVariable.ServerName);
            }

        }
    }

}

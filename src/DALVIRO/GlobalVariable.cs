/*
 * Holds process-wide settings and results as static properties, which other code sets through
 * setter methods or public setters and reads anywhere in the run. Main tests CheckMessage after
 * several calls to decide whether to stop. It stores each device reply in Message before that
 * reply is checked and logged. The address, firmware and DLL-path members carry state between
 * argument handling, sending and upgrading.
 */
using System;

namespace DALVIRO
{
    static class GlobalVariable
    {


        /// <summary>
        /// Runs once before the class is first used. Members not set here start at null, zero or
        /// false.
        /// </summary>
        static GlobalVariable()
        {
            CheckMessage = false;
            // Has a private setter, and only this constructor assigns it, so it stays 51 for the
            // whole run.
            MAX_NAME_SIZE = 51;
            IsDNS = false;
            IsUpgradeFW = false;
        }


        public static bool CheckMessage { get; private set; }

        public static void SetCheckMessage(bool newBool)
        {
            CheckMessage = newBool;
        }

        public static String AppName { get; private set; }

        public static void SetAppName(String appname)
        {
            AppName = appname;
        }

        public static int MAX_NAME_SIZE { get; private set; }

        #region IPAddress


        public static bool IsIPV6 { get; private set; }

        public static void SetIPV6(bool value)
        {
            IsIPV6 = value;
        }

        public static bool IsIPV4 { get; private set; }

        public static void SetIPV4(bool value)
        {
            IsIPV4 = value;
        }

        public static bool IsDNS { get; private set; }
        public static void SetDNS(bool value)
        {
            IsDNS = value;
        }
        public static String ServerName { get; private set; }
        public static void SetServerName(String value)
        {
            ServerName = value;
        }

        #endregion

        //firmware

        public static bool IsUpgradeFW { get; private set; }

        public static void SetUpgradeFW(bool value)
        {
            IsUpgradeFW = value;
        }

        public static String Boundary { get; private set; }

        public static void SetBoundary(String value)
        {
            Boundary = value;
        }

        public static int SendSize { get; private set; }

        public static void SetSendSize(int value)
        {
            SendSize = value;
        }


        public static String FirmWareFile { get; private set; }

        public static void SetFirmWareFile(string value)
        {
            FirmWareFile = value;
        }


        public static int FirmwareSize { get; private set; }

        public static void SetFirmwareSize(int value)
        {
            FirmwareSize = value;
        }

        public static String TempIPV6 { get; private set; }

        public static void SetTempIPV6(String value)
        {
            TempIPV6 = value;
        }

        /// <summary>
        /// Unlike most members here, Message, CheckDLLPath and DLLPath can be assigned directly
        /// from outside the class.
        /// </summary>
        public static string Message { get; set; }


        public static bool CheckDLLPath { get; set; }

        public static string DLLPath { get; set; }


    }
}

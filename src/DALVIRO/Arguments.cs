using System;
using System.Linq;

namespace DALVIRO
{
    /// <summary>
    /// Holds every setting as a static property, so there is one shared set per process and every
    /// reader sees whatever value was last assigned. Until assigned, the string properties are null
    /// and the flags are false, so a setting that was never given reads as null rather than an
    /// empty string.
    /// </summary>
    class Arguments
    {
       

        #region Public Properties
        /// <summary>
        /// IP: Used to store IP address or FQDN name of iLO
        /// </summary>
        public static string IP { get; set; }

        /// <summary>
        /// Port: Used to store the port number of iLO
        /// </summary>
        public static string Port { get; set; }

        /// <summary>
        /// UserName: Used to store the UserName of iLO
        /// </summary>
        public static string UserName { get; set; }

        /// <summary>
        /// Password: Used to store the Password of iLO
        /// </summary>
        public static string Password { get; set; }

        /// <summary>
        /// FileName: Used to store the Xml FileName
        /// </summary>
        public static string FileName { get; set; }

        /// <summary>
        /// Substitute: Specifies whether to read the available
        /// variables from file or not
        /// </summary>    
        public static bool Substitute { get; set; }

        /// <summary>
        /// Verbose: Used to print the additional information
        /// </summary>
        public static bool Verbose { get; set; }

        /// <summary>
        /// syntax: Check the syntax of the RBSU without sending to Server
        /// </summary>
        public static bool syntax { get; set; }


        /// <summary>
        /// Log: Log the debugging information to file
        /// </summary>
        public static bool Log { get; set; }

        /// <summary>
        /// LogFileName: Name of the file to store the debugging information
        /// </summary>
        public static string LogFileName { get; set; }

        /// <summary>
        /// Buffer: Content read from the Xml file
        /// </summary>
        public static string Buffer { get; set; }

        #endregion


    }
}

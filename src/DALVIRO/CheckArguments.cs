using System; 
using System.IO; 
using System.Text; 
using System.Collections; 
using System.Collections.Generic; 
using System.Security; 
using System.Net; 
using System.Net.Sockets; 
using System.Security.Cryptography.X509Certificates; 

namespace DALVIRO
{
    class CheckArguments
    {
        #region Variable Declaration

        #region Constants
        /// <summary>
        /// MAX_VARIABLES: Used to store maximum length of XML variables
        /// </summary>
        const int MAX_VARIABLES = 25;

        /// <summary>
        /// MAX_VARIABLES_LENGTH: Used to store Maximum length of XML variables
        /// </summary>
        const int MAX_VARIABLES_LENGTH = 100;

        #endregion

        bool server_seen = false;

        Message ShowMessage = new Message();

        /// <summary>
        /// options: List to hold the options passed by the user
        /// via command line
        /// </summary>
        List<string> options = new List<string>();

        /// <summary>
        /// Hashtable to hold Variable and Value for Substitute
        /// texts
        /// </summary>
        Hashtable SubHash = new Hashtable();

        /// <summary>
        /// ServerName to hold the Server IP
        /// </summary>
        string ServerName = string.Empty;

        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Arguments</param>
        public CheckArguments(string[] args)
        {
            //Store the initial argument that needs to be read before anything else
            //Application Name
            GlobalVariable.SetAppName("DALVIRO.exe");

            //check whether sufficient arguments are there
            if (args.Length > 1)
            {
                bool check = CheckDuplicateArguments(args);
                if (check)
                {
                    //if all arguments present then read further
                    ValidateArguments(args);

                    // if some syntax is wrong just return back
                    // by showing the syntax
                    if (Arguments.syntax == true)
                    {
                        return;
                    }

                    // if all the arguments are correct then proceed further
                    if (!GlobalVariable.CheckMessage)
                    {
                       //first search for Username and Password
                        //if any one of the username or password are not
                        //present then search for both of them in the file.
                        if ((Arguments.UserName != null) && (Arguments.Password != null))
                        {
                            ReplaceStringXML(Arguments.UserName,
                                              Arguments.Password);
                        }

                        //if username or password is missing
                        else if ((Arguments.UserName == null) ||
                            (Arguments.Password == null))
                        {
                            GetUserOrPass();

                            ReplaceStringXML(Arguments.UserName,
                                             Arguments.Password);


                        }
                        else
                        {

                            GetUserAndPass();

                            ReplaceStringXML(Arguments.UserName,
                                             Arguments.Password);
                        }
                    

                        #region "Environment Settings"

                        if (server_seen == true)
                        {
                            return;
                        }

                        //Try the environment variables set on a remote system.
                        string Server = System.Environment.GetEnvironmentVariable("DEVICEIPADDRESS0");

                        if ((Server == null) || (Server == ""))
                        {
                            GlobalVariable.SetCheckMessage(true);
                        }
                        else
                        {
                            try
                            {
                                if (!SetServerFromEnvironment(Server))
                                {
                                    return;
                                }
                            }
                            catch (Exception e)
                            {
                               Console.Write(e);
                               GlobalVariable.SetCheckMessage(true);
                            }
                        }
                    #endregion
                    
                     //first search for Username and Password
                        //if any one of the username or password are not
                        //present then search for both of them in the file.
                         if ((Arguments.UserName != null) && (Arguments.Password != null))
                        {
                            ReplaceStringXML(Arguments.UserName,
                                              Arguments.Password);
                        }
                         else if((Arguments.UserName == null) ||
                            (Arguments.Password == null))
                         {
                               GetUserOrPass();
                                    ReplaceStringXML(Arguments.UserName,
                                                     Arguments.Password);


                               }
                           else
                           {

                               GetUserAndPass();
                                ReplaceStringXML(Arguments.UserName,
                                                 Arguments.Password);
                            
                           }
                }
                 
                }
                
                else
                {
                    Console.WriteLine("ERROR:Duplicate arguments found !!!");
                    GlobalVariable.Message = "\nERROR:Duplicate arguments found !!!";
                    GlobalVariable.SetCheckMessage(true);
                    return;
                }
                 
             

            }

                //Now the arguments.Length is not greater than 1
            //Display the usage and Exit...
            else
            {
                GlobalVariable.SetCheckMessage(true);
                return;
            }



        }

        

        #region "Helper Functions"

        /// <summary>
        /// SetServerFromEnvironment: Read the server IP and port from the
        /// server string taken from the environment
        /// </summary>
        /// <param name="Server">Server string</param>
        /// <returns>false if the server string is not valid</returns>
        private bool SetServerFromEnvironment(string Server)
        {
            GlobalVariable.SetServerName(Server);

            ServerName = GlobalVariable.ServerName;

            int pos_open_bracket = 0;
            int pos_close_bracket = 0;
            int pos = 0;
              
            if (Server.Contains("[") == true)
            {
                pos_open_bracket = Server.IndexOf('[');
                pos_close_bracket = Server.IndexOf(']');
            }

            //if the Server string contains ":" then
            //need to split the server to get the server
            //IP and Port
            if (Server.Contains(":") == true)
            {
                //get the count of ':'. If the count   
                //is 1 the it is either a IPV4 or DNS 
                //IP address will look like
                //10.10.10.10:443 (IPV4)
                //FQDN.COM:443  (DNSname)
                int count = CountStringOccurrences(Server, ":");
                if (count == 1)
                {
                    //identify the last occurance of ':'
                    pos = Server.LastIndexOf(':');
                    //take the string minus the 
                    //port value
                    ServerName = Server.Substring(0, pos);
                    GlobalVariable.SetServerName(ServerName);
                    IPAddress ip;
                    if (IPAddress.TryParse(ServerName, out ip) && ip.AddressFamily ==
                            AddressFamily.InterNetwork)
                    {
                        //set IPV4 bool to true
                        GlobalVariable.SetIPV4(true);
                    }
                }

            }

            if (Uri.CheckHostName(ServerName) == UriHostNameType.Dns)
            {
                //set DNS bool to take
                GlobalVariable.SetDNS(true);
                GlobalVariable.SetIPV6(false);
                GlobalVariable.SetIPV4(false);
            }
                                                
            //if it is not DNS name and 
            try
            {
                if (GlobalVariable.IsDNS == false)
                {
                    IPAddress ip = IPAddress.Parse(ServerName);
                    if (ip.AddressFamily ==
                            AddressFamily.InterNetworkV6)
                    {
                        //set IPV6 to true
                        GlobalVariable.SetIPV6(true);
                    }
                    if (ip.AddressFamily ==
                            AddressFamily.InterNetwork)
                    {
                        //set IPV4 bool to true
                        GlobalVariable.SetIPV4(true);
                    }

                }
            }

            catch (Exception re)
            {
                Console.WriteLine("ERROR: Invalid IP address...");
                Console.WriteLine("ERROR: " + re.Message);
                GlobalVariable.Message = "\nERROR: " + re.Message;
                GlobalVariable.SetCheckMessage(true);
                return false;
            }



            if (GlobalVariable.IsIPV6)
            {
                //if ']' exists then find the index
                if (pos_close_bracket != 0)
                {
                    if (Server.Substring(pos_close_bracket).Contains(":") == true)
                    {
                        pos = Server.LastIndexOf(':');
                    }

                    ServerName = Server.Substring(0, pos_close_bracket + 1);
                    GlobalVariable.SetServerName(ServerName);
                }

                string TempIPV6 = ServerName;

                //replace the ':' with '.' to prevent
                //invalid domain name exception
                TempIPV6 = TempIPV6.Replace(':', '.');
                //set the temporaryIPV6 value
                GlobalVariable.SetTempIPV6(TempIPV6);

            }

            //if it is an IPV6 address then must be 
            //formatted in the URL as [IPV6 address]:port.

            //non DNS name
            if ((pos_open_bracket == 0) &&
                (pos_close_bracket == 0))
            {
                //if the ip is of type ipv6
                if (GlobalVariable.IsIPV6)
                {
                    string IPV6IP = "[" + Server + "]";
                    //send ip to global
                    GlobalVariable.SetServerName(IPV6IP);
                    Arguments.IP = IPV6IP;
                    Arguments.Port = "443";
                    return true;
                }

                //if ip is of type IPV4
                if (GlobalVariable.IsIPV4)
                {
                    //if pos is zero then send port as 443
                    if (pos == 0)
                    {
                        Arguments.IP = ServerName;
                        Arguments.Port = "443";
                        return true;
                    }

                    Arguments.IP = Server.Substring(0, pos);
                    Arguments.Port = Server.Substring(pos + 1);
                    return true;
                }

                if (GlobalVariable.IsDNS)
                {
                    Arguments.IP = ServerName;

                    if (pos != 0)
                    {
                        string port = Server.Substring(pos + 1);
                        if (port.Length < 2)
                        {
                            Arguments.Port = "443";
                            return true;
                        }
                        Arguments.Port = port;
                        return true;
                    }
                    Arguments.Port = "443";
                    return true;
                }

                Console.WriteLine("ERROR:Not a proper DNS name.");
                GlobalVariable.Message = "\nERROR:Not a proper DNS name.";
                GlobalVariable.SetCheckMessage(true);
                return false;
            }

            //if ip is DNS name or IPV6 address
            if ((pos_open_bracket != 0) ||
                (pos_close_bracket != 0))
            {
                //if the ip is of type ipv6
                if (GlobalVariable.IsIPV6)
                {
                    //if pos is zero then 
                    //send port as 443
                    if (pos == 0)
                    {
                        Arguments.IP = ServerName;
                        Arguments.Port = "443";
                        return true;
                    }

                    Arguments.IP = ServerName;

                    string port = Server.Substring(pos + 1);
                    if (port.Length < 2)
                    {
                        Arguments.Port = "443";
                        return true;
                    }
                    Arguments.Port = port;
                    return true;
                }

                Console.WriteLine("ERROR: IP address or FQDN specified by the 's' option is not formatted correctly\n");
                GlobalVariable.Message = "\nERROR: IP address or FQDN specified by the 's' option is not formatted correctly\n";
                GlobalVariable.SetCheckMessage(true);
                return false;
            }

            Console.WriteLine("ERROR: IP address or FQDN specified by the 's' option is not formatted correctly\n");
            GlobalVariable.Message = "\nERROR: IP address or FQDN specified by the 's' option is not formatted correctly\n";
            GlobalVariable.SetCheckMessage(true);
            return false;
        }

        /// <summary>
        /// GetUserOrPass: Get the username and password from the buffer if it exists
        /// </summary>
        private void GetUserOrPass()
        {
           
            string temp = Arguments.Buffer;
           //strip the UserName 
            if (Arguments.UserName == null)
            {
                string userToken = "USER_LOGIN=\"";
                int u = userToken.Length;
                temp = temp.Substring(temp.IndexOf(userToken) + u);
                temp = temp.Substring(0, temp.IndexOf("\""));
                Arguments.UserName = temp;


            } //if user name is null

            //strip the UserName and 'Password
            if (Arguments.Password == null)
            {
                string passwordToken = "PASSWORD=\"";

                int p = passwordToken.Length;
                temp = Arguments.Buffer;
                temp =temp.Substring(temp.IndexOf(passwordToken) + p);
                temp = temp.Substring(0, temp.IndexOf("\""));
                Arguments.Password = temp;
                
                
            } //if password is null
      
        }

        /// <summary>
        /// GetUserAndPass: Get the username and password 
        /// </summary>
        private void GetUserAndPass()
        {
            
            //Take the buffer read from file
            string temp = Arguments.Buffer;
            string[] startToken = {"USER_LOGIN=\"","PASSWORD=\""};
            foreach (string str in startToken)
            {
                int u = str.Length;
                string part = temp.Substring(temp.IndexOf(str) + u);

                //if iteration is for Password
                if (str == startToken[1])
                {
                    string password = part.Substring(0, part.IndexOf(">"));
                    Arguments.Password = password.Substring(0, password.Length - 1);
                    
                }
                //If iteration is for Username
                else
                {
                    string userName = part.Substring(0, part.IndexOf(startToken[1]));
                    Arguments.UserName = userName.Substring(0, userName.Length - 2);

                }

            } //for loop
        }

        /// <summary>
        ///  ReplaceStringXML: To replace the <USER_LOGIN=""> string in the XML file
        ///  to actual username and password passed
        /// </summary>
        /// <param name="userName">user name</param>
        /// <param name="password">password</param>
        private void ReplaceStringXML(string userName, string password)
        {

            string[] startToken = {"USER_LOGIN=\"","PASSWORD=\""};

            try
            {
                if (Arguments.FileName != null)
                {
                    //List to hold the token from Buffer
                    List<string> Token = new List<string>();

                    //String builder to hold the buffer
                    //have to operate on buffer so instead of StringBuilder
                    //taking string
                    string builder = string.Empty;

                    if (Arguments.Buffer != null)
                    {
                        builder = Arguments.Buffer;
                    }

                    foreach (string str in startToken)
                    {
                        int u = str.Length;
                        //Take the buffer from the token index
                        string part = builder.Substring(builder.IndexOf(str) + u);

                        //if iteration is for Password
                        if (str == startToken[1])
                        {
                            Token.Add(part.Substring(0, part.IndexOf(">")));
                        }
                        //If iteration is for Username
                        else
                        {
                            Token.Add(part.Substring(0, part.IndexOf(startToken[1])));
                        }
                    }          

                    //replace the tokens where they stand, not their text all over the script
                    int at = builder.IndexOf(startToken[0]) + startToken[0].Length;
                    builder = builder.Remove(at, Token[0].Length).Insert(at, userName + "\" ");
                    at = builder.IndexOf(startToken[1]) + startToken[1].Length;
                    builder = builder.Remove(at, Token[1].Length).Insert(at, password + "\"");
           
                    //Argument.Buffer is having the buffer with proper username
                    //and password when reach till here

                    //Take that and start from <RIBCL to END
                    //do the search for UPDATE_RIB_FIRMWARE and
                    //UPDATE_LANG_PACK to get the size of image file

                    //Read from <RIBCL
                    string operations = builder;
                    bool upgradeFirmware = false;

                    if ((operations.Contains("UPDATE_RIB_FIRMWARE")) ||
                        (operations.Contains("UPDATE_LANG_PACK")) || (operations.Contains("UPDATE_FIRMWARE")))
                    {
                        upgradeFirmware = true;
                    }

                    int index = operations.LastIndexOf("<RIBCL");


                    operations = operations.Substring(index);

                    char[] delimiters = new char[] { '\r', '\n' };

                    string[] splits = operations.Split(delimiters);
                    List<string> s = new List<string>();
                    for (int i = 0; i < splits.Length; i++)
                    {

                        if ((splits[i].Contains("<") == true) && (splits[i].Contains("!--") != true))
                        {
                            s.Add(splits[i]);

                            if (splits[i].Contains("UPDATE_RIB_FIRMWARE") == true)
                            {
                                var input = string.Empty;
                                foreach (string line in s)
                                {
                                    input = input + line + Environment.NewLine;
                                }
                                //set the global if there is going to be 
                                //firmware upgrade to to true
                                //his will help in optimizing the processing
                                GlobalVariable.SetUpgradeFW(true);


                                //call UpgradeFirmware with the content in "string" "s"
                                builder = UpgradeFirmWare(input);
                            }
                            if (splits[i].Contains("UPDATE_LANG_PACK") == true)
                            {
                                var input = string.Empty;
                                foreach (string line in s)
                                {
                                    input = input + line + Environment.NewLine;
                                }

                                //set the global if there is going to be 
                                //firmware upgrade to to true
                                //his will help in optimizing the processing
                                GlobalVariable.SetUpgradeFW(true);

                                //call UpgradeFirmware with the content in "string" "s"
                                builder = UpgradeFirmWare(input);

                            }

                            if (splits[i].Contains("UPDATE_FIRMWARE") == true)
                            {
                                var input = string.Empty;
                                foreach (string line in s)
                                {
                                    input = input + line + Environment.NewLine;
                                }

                                //set the global if there is going to be 
                                //firmware upgrade to to true
                                //his will help in optimizing the processing
                                GlobalVariable.SetUpgradeFW(true);

                                //call UpgradeFirmware with the content in "string" "s"
                                builder = UpgradeFirmWare(input);

                            }

                        }

                    }

                    //no line up to the last UPDATE_ tag named the image file
                    if (GlobalVariable.IsUpgradeFW && GlobalVariable.FirmWareFile == null && !GlobalVariable.CheckMessage)
                    {
                        Console.WriteLine("ERROR:Cannot open Firmware image file ");
                        GlobalVariable.Message = "\nERROR:Cannot open Firmware image file ";
                        GlobalVariable.SetCheckMessage(true);
                    }

                    if (upgradeFirmware)
                    {
                        var input = string.Empty;
                        foreach (string line in s)
                        {
                            input = input + line + Environment.NewLine;
                        }
                        //Send the string to Arguments class
                        builder = input;

                    }
                   

                    Arguments.Buffer = builder;


                }
                else
                {
                    Console.WriteLine("ERROR:Could not read the file");
                    GlobalVariable.Message = "\nERROR:Could not read the file";
                    GlobalVariable.SetCheckMessage(true);
                }

            }

            catch (Exception)
            {
                Console.WriteLine("ERROR:Could not read the file");
                GlobalVariable.Message = "\nERROR:Could not read the file";
                GlobalVariable.SetCheckMessage(true);
            }


        }

        /// <summary>
        /// UpgradeFirmWare: To  Read the content from XML tags UPDATE_RIB_FIRMWARE or
        /// UPDATE_LANG_PACK and obtain necessary info for firmware or lang pack file
        /// </summary>
        /// <param name="content">The Content to parse through the tags</param>
        private string UpgradeFirmWare(string content)
        {
            #region Local Variables
            //local interger variable to store the index of "IMAGE_LOCATION="
            int index = 0;

            //string variable to read the content after index ahead
            string endData = string.Empty;

            //string variable to read the image file
            string str = string.Empty;

            //string variable to store the extenstion of the file name
            string extension = string.Empty;
            #endregion

            //find the index of the first occurance of
            // IMAGE_LOCATION="
            index = content.IndexOf("IMAGE_LOCATION=\"");

            if (index != -1)
            {
                //read the content posted ahead of IMAGE_LOCATION="
                endData = content.Substring(index + 16);

                //find the occurrence of closing "
                //and store the filename
                str = endData.Substring(0, endData.IndexOf("\""));

                int length = str.Length;
                extension = str.Substring(length - 4, 4);

                //for opening the file
                try
                {

                    //Instantiate the reader
                    using (BinaryReader reader = new BinaryReader(File.Open(str, FileMode.Open, 
                           FileAccess.Read)))
                    {
                        int fwsize = Convert.ToInt32(reader.BaseStream.Length);
                        //change the code to handle empty file
                        if (fwsize != 0)
                        {
                            //send the size to global firmwaresize
                            GlobalVariable.SetFirmwareSize(fwsize);

                            //send it to global
                            GlobalVariable.SetFirmWareFile(str);

                            //Generate the boundary      
                            string boundary = "------hpiLO3t";
                            Random rnd = new Random();
                            string number = rnd.Next(10).ToString();
                            boundary = boundary + number + "z";

                            //send the boundary to global
                            GlobalVariable.SetBoundary(boundary);
                        }
                        else
                        {
                            //set the bool property to true
                            GlobalVariable.SetCheckMessage(true);
                            Console.WriteLine("ERROR:Cannot flash iLO with zero size firmware file.");
                            GlobalVariable.Message = "\nERROR:Cannot flash iLO with zero size firmware file.";

                        }
                    }
                }

                catch(Exception)
                {
                    
                    if (extension.Equals(".lpk"))
                    {
                        Console.WriteLine("ERROR:Cannot open Language image file " + str);
                        GlobalVariable.Message = "\nERROR:Cannot open Language image file " + str;
                        GlobalVariable.SetCheckMessage(true);
                       
                       
                    }
                    else
                    {
                        Console.WriteLine("ERROR:Cannot open Firmware image file " + str);
                        GlobalVariable.Message = "\nERROR:Cannot open Firmware image file " + str;
                        GlobalVariable.SetCheckMessage(true);
                        
                    }
                   

                }


            }

            return content;
        }
  #region Argument Checks

        /// <summary>
        /// CheckDuplicateArguments: Check for duplicates in arguments 
        /// and returns true if there are no duplicate options else
        /// returns false.
        /// </summary>
        /// <param name="args">args: Input string array to find duplicate
        /// arguments</param>
        /// <returns>bool</returns>
        private bool CheckDuplicateArguments(string[] args)
        {           
            //String array to hold options
            List<string> options = new List<string>();

            //String array to hold the duplicates
            List<string> duplicate = new List<string>();

            //loop through all the arguments to scan for
            //same options
            foreach (String opt in args)
            {
                //scan through the string for'-'
                if (opt.Contains("-") == true)
                {
                    //scan through the options list
                    //to check for duplicate options 
                    //if not in the options list then
                    //add the option to the list
                    if (options.Contains(opt) == false)
                    {
                        options.Add(opt);
                    }
                        //else the option is already
                        //present then add the option
                        //to duplicate list
                    else
                    {
                        duplicate.Add(opt);
                    } // end of outer if-else
                }

            }//end of foreach

            // Checks whether there are any duplicates
            if (duplicate.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// CountStringOccurrences: Used to find count of particular 
        /// character in the string. 
        /// </summary>
        /// <param name="text">Input string to find the count</param>
        /// <param name="pattern">character used to find the count</param>
        /// <returns>int</returns>
        private int CountStringOccurrences(string text, string pattern)
        {
            // Loop through all instances of the string 'text'.
            int count = 0;
            int i = 0;
            while ((i = text.IndexOf(pattern, i)) != -1)
            {
                i = i + pattern.Length;
                count++;
            }
            //return the count
            return count;
        }

        /// <summary>
        /// ValidateArguments: Verify whether all the arguments are
        /// in proper syntax, check whether arguments have any typo or not.
        /// </summary>
        /// <param name="args">arguments</param>
        private void ValidateArguments(string[] args)
        {

            bool check = false;

            //loop for finding the availability of file name
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i][0] == '-' || args[i][0] == '/')
                {
                    if (args[i].Length == 2)
                    {
                        if (Char.ToLower(args[i][1]) == 'f')
                        {
                                    //if there are any extra characters with 'f' throw error
                                    if (args[i].Length > 2)
                                    {
                                        GlobalVariable.SetCheckMessage(true);
                                        
                                        //exit the program
                                        return;
                                    }

                                    //since file is -f no need for further both file verifications
                                    if ((args.Length - 1) == i)
                                    {

                                        GlobalVariable.SetCheckMessage(true);
                                        //exit the program
                                        return;
                                    }

                                    if ((args[i + 1].Contains(".xml") == false) ||
                                        (args[i + 1].Contains(".xml\\")))
                                    {
                                        Console.WriteLine("ERROR:XML file not found");
                                        GlobalVariable.Message = "\nERROR:XML file not found";
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                    }
                             
                                   
                                   Arguments.FileName = args[i + 1];

                                    //1st try to open the file and check

                                    if (File.Exists(Arguments.FileName))
                                    {
                                        //make the check that the file exists or not
                                        //make the check variable to true

                                        if (Arguments.Buffer == null)
                                        {
                                            using (StreamReader reader = new StreamReader(Arguments.FileName))
                                            {
                                                check = true;
                                                string buffer = reader.ReadToEnd();
                                                Arguments.Buffer = buffer;
                                            }
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        Console.WriteLine("ERROR:Specified filename not found.");
                                        GlobalVariable.Message = "\nERROR:Specified filename not found.";
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                    }

                        }//end of check for '-f' and '/f'

                    }//end of inner if for length == 2

                    else
                    {
                        GlobalVariable.SetCheckMessage(true);
                        return;
                    }
                    
                }//end of large if

            }//end of for loop

            if (check == false)
            {
                GlobalVariable.SetCheckMessage(true);
                return;
            }

         // loop for finding all the ooptions
            for (int i = 0; i < args.Length; i++)
            {
                if ((args[i][0] == '-') || (args[i][0] == '/'))
                {
                    if (args[i].Length == 2)
                    {
                        switch (Char.ToLower(args[i][1]))
                        {
                            case 's':
                                {
                                    if (args[i].Length > 2)
                                    {
                                        GlobalVariable.SetCheckMessage(true);

                                        //exit program
                                        return;
                                    }

                                    //based on the option type: server do  
                                    // the check for next optiom
                                    if ((args.Length - 1) == i)
                                    {
                                        //set message to true so it shows
                                        //the usage and exits
                                        GlobalVariable.SetCheckMessage(true);
                                        //exit the program
                                        return;
                                    }

                                    if (args[i + 1].StartsWith("-") == true)
                                    {
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                    }

                                    //check the network parameter length and if it is greater
                                    //AS iLO V100 should not support any more than 50 
                                    if (args[i + 1].Length > GlobalVariable.MAX_NAME_SIZE)
                                    {
                                        Console.WriteLine("ERROR:Server IP address or Fully Qualified Domain Name specified with the 's' option must be 50 characters or less\n");
                                        GlobalVariable.Message = "\nERROR:Server IP address or Fully Qualified Domain Name specified with the 's' option must be 50 characters or less\n";
                                        GlobalVariable.SetCheckMessage(true);
                                        break;
                                    }
                                    
                                    server_seen = true;
                                    
                                   GlobalVariable.SetServerName(args[i + 1]);
                                   
                                    ServerName = GlobalVariable.ServerName;

                                    int pos_open_bracket = 0;
                                    int pos_close_bracket = 0;
                                    int pos = 0;
                                    //if the '[' character is found then return the
                                    //index
                                    if (args[i + 1].Contains("[") == true)
                                    {
                                        pos_open_bracket = args[i + 1].IndexOf('[');
                                        pos_close_bracket = args[i + 1].IndexOf(']');
                                    } 

                                    //if the Server string contains ":" then
                                    //need to split the server to get the server
                                    //IP and Port
                                    if (args[i + 1].Contains(":") == true)
                                    {
                                        //get the count of ':'. If the count   
                                        //is 1 the it is either a IPV4 or DNS 
                                        //IP address will look like
                                        //10.10.10.10:443 (IPV4)
                                        //FQDN.COM:443  (DNSname)
                                        int count = CountStringOccurrences(args[i + 1], ":");
                                        if (count == 1)
                                        {
                                            //identify the last occurance of ':'
                                            pos = args[i + 1].LastIndexOf(':');
                                            //take the string minus the 
                                            //port value
                                            ServerName = args[i + 1].Substring(0, pos);
                                            GlobalVariable.SetServerName(ServerName);

                                            //identify whether the string is a IPV4 or not
                                            if (Uri.CheckHostName(ServerName) == UriHostNameType.IPv4)
                                            {
                                                IPAddress ip = IPAddress.Parse(ServerName);
                                                if (ip.AddressFamily == 
                                                        AddressFamily.InterNetwork)
                                                {
                                                    //set IPV4 bool to true
                                                    GlobalVariable.SetIPV4(true);
                                                }
                                            }
                                        }
                                       
                                    }
 
                                    //NON IPV6 scenarios
                                        //if the ip is of type DNS check for NULL
                                        if (Uri.CheckHostName(ServerName) == UriHostNameType.Dns)
                                        {
                                            //set DNS bool to take
                                            GlobalVariable.SetDNS(true);
                                            GlobalVariable.SetIPV6(false);
                                            GlobalVariable.SetIPV4(false);
                                        }
                                                                        
                                        //if it is not DNS name and 
                                        try
                                        {
                                            if (GlobalVariable.IsDNS == false)
                                            {
                                                IPAddress ip = IPAddress.Parse(ServerName);
                                                if (ip.AddressFamily == 
                                                        AddressFamily.InterNetworkV6)
                                                {
                                                    //set IPV6 to true
                                                    GlobalVariable.SetIPV6(true);
                                                }
                                                if (ip.AddressFamily == 
                                                        AddressFamily.InterNetwork)
                                                {
                                                    //set IPV4 bool to true
                                                    GlobalVariable.SetIPV4(true);
                                                }

                                            }
                                        }

                                        catch (Exception e)
                                        {
                                            Console.WriteLine("ERROR: Invalid IP address...");
                                            Console.WriteLine("ERROR: " + e.Message);
                                            GlobalVariable.Message = "\nERROR: " + e.Message;
                                            GlobalVariable.SetCheckMessage(true);
                                            return;
                                        } 
                                    

                                    //if it is an IPV6 address then must be 
                                    //formatted in the URL as [IPV6 address]:port.

                                    if (GlobalVariable.IsIPV6)
                                    {
                                        //if ']' exists then find the index
                                        if (pos_close_bracket != 0)
                                        {
                                            if (args[i+1].Substring(pos_close_bracket).Contains(":") == true)
                                            {
                                                pos = args[i+1].LastIndexOf(':');
                                            }

                                            ServerName = args[i+1].Substring(0, pos_close_bracket + 1);
                                            GlobalVariable.SetServerName(ServerName);
                                        }

                                        string TempIPV6 = ServerName;

                                        //replace the ':' with '.' to prevent
                                        //invalid domain name exception
                                        TempIPV6 = TempIPV6.Replace(':', '.');
                                        //set the temporaryIPV6 value
                                        GlobalVariable.SetTempIPV6(TempIPV6);

                                    }

                                    //if it is an IPV6 address then must be 
                                    //formatted in the URL as [IPV6 address]:port.
                                    
                                    //non DNS name
                                    if ((pos_open_bracket == 0) &&
                                        (pos_close_bracket == 0))
                                    {
                                        //if the ip is of type ipv6
                                        if (GlobalVariable.IsIPV6)
                                        {
                                            string IPV6IP = "[" + args[i + 1] + "]";
                                            //send ip6 to global
                                            GlobalVariable.SetServerName(IPV6IP);
                                            Arguments.IP = IPV6IP;
                                            Arguments.Port = "443";
                                            break;
                                        }

                                        //if ip is of type IPV4
                                        if (GlobalVariable.IsIPV4)
                                        {
                                            //if pos is zero then send port as 443
                                            if (pos == 0)
                                            {
                                               Arguments.IP = ServerName;
                                                Arguments.Port = "443";
                                                break;
                                            }

                                            Arguments.IP = args[i+1].Substring(0, pos);
                                            Arguments.Port = args[i+1].Substring(pos + 1);
                                            break;
                                        }

                                        if (GlobalVariable.IsDNS)
                                        {
                                            Arguments.IP = ServerName;

                                            if (pos != 0)
                                            {
                                                string port = args[i + 1].Substring(pos + 1);
                                                if (port.Length < 2)
                                                {
                                                    Arguments.Port = "443";
                                                    break;
                                                }
                                                Arguments.Port = port;
                                                break;
                                            }
                                            Arguments.Port = "443";
                                            break;
                                        }
                                        
                                        Console.WriteLine("ERROR:Not a proper DNS name.");
                                        GlobalVariable.Message = "\nERROR:Not a proper DNS name.";
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                    }

                                    //if ip is DNS name or IPV6 address
                                    if ((pos_open_bracket != 0) ||
                                        (pos_close_bracket != 0))
                                    {
                                        //if the ip is of type ipv6
                                        if (GlobalVariable.IsIPV6)
                                        {
                                            //if pos is zero then 
                                            //send port as 443
                                            if (pos == 0)
                                            {
                                                Arguments.IP = ServerName;
                                                Arguments.Port = "443";
                                                break;
                                            }

                                            Arguments.IP = ServerName;

                                            string port = args[i + 1].Substring(pos + 1);
                                            if (port.Length < 2)
                                            {
                                                Arguments.Port = "443";
                                                break;
                                            }
                                            Arguments.Port = port;
                                            break;
                                        }

                                        Console.WriteLine("ERROR: IP address or FQDN specified by the 's' option is not formatted correctly\n");
                                        GlobalVariable.Message = "\nERROR: IP address or FQDN specified by the 's' option is not formatted correctly\n";
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                     }

                                    Console.WriteLine("ERROR: IP address or FQDN specified by the 's' option is not formatted correctly\n");
                                    GlobalVariable.Message = "\nERROR: IP address or FQDN specified by the 's' option is not formatted correctly\n";
                                    GlobalVariable.SetCheckMessage(true);
                                    return;
                                }
                                //end of switch for '-s' and '/s'

                            case 'u':
                                {
                                    if (args[i].Length > 2)
                                    {
                                        GlobalVariable.SetCheckMessage(true);

                                        //exit program
                                        return;
                                    }

                                    //based on the option type: can be user username
                                    // so do the check for next optiom
                                    if ((args.Length - 1) == i)
                                    {
                                        //set message to true so it shows
                                        //the usage and exits
                                        GlobalVariable.SetCheckMessage(true);
                                        //exit the program
                                        return;
                                    }

                                    if (!args[i + 1].StartsWith("-"))
                                    {
                                        Arguments.UserName = args[i + 1];

                                        break;
                                    }
                                    else
                                    {
                                        Console.WriteLine("ERROR:UserName not found");
                                        GlobalVariable.Message = "\nERROR:UserName not found";
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                    }
                                    
                                }
                               //end of switch for '-u' and '/u'

                            case 'p':
                                {
                                    if (args[i].Length > 2)
                                    {
                                        GlobalVariable.SetCheckMessage(true);

                                        //exit program
                                        return;
                                    }

                                    //based on the option type: can be user Password
                                    // so do the check
                                    if ((args.Length - 1) == i)
                                    {
                                        //set message to true so it shows
                                        //the usage and exits
                                        GlobalVariable.SetCheckMessage(true);
                                        //exit the program
                                        return;
                                    }

                                    if (!args[i + 1].StartsWith("-"))
                                    {
                                        Arguments.Password = args[i + 1];
                                        break;
                                    }
                                    else
                                    {
                                        Console.WriteLine("ERROR:Password not found");
                                        GlobalVariable.Message = "\nERROR:Password not found";
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                    }
                                    
                                }
                               //end of switch for '-p' and '/p'

                                case 'f':
                                {
                                  if (args[i].Length > 2)
                                    {
                                        GlobalVariable.SetCheckMessage(true);

                                        //exit program
                                        return;
                                    }

                                    //based on the option type
                                    if ((args.Length - 1) == i)
                                    {
                                        GlobalVariable.SetCheckMessage(true);
                                        //exit the program
                                        return;
                                    }
                                    if ((args[i + 1].Contains(".xml") == false))
                                    {
                                        Console.WriteLine("ERROR:XML file not found");
                                        GlobalVariable.Message = "\nERROR:XML file not found";
                                        GlobalVariable.SetCheckMessage(true);
                                        break;
                                    }
                                    Arguments.FileName = args[i + 1];


                                    if (File.Exists(Arguments.FileName))
                                    {
                                        using (StreamReader reader = new StreamReader(Arguments.FileName))
                                        {
                                            string buffer = reader.ReadToEnd();
                                            Arguments.Buffer = buffer;
                                        }

                                        break;
                                    }
                                    else
                                    {
                                        Console.WriteLine("ERROR:Specified filename not found.");
                                        GlobalVariable.Message = "\nERROR:Specified filename not found.";
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                    }

                                }
                               //end of switch for '-f' and '/f'

                            case 't':
                                {
                                    if (args[i].Length > 2)
                                    {
                                        GlobalVariable.SetCheckMessage(true);

                                        //exit program
                                        return;
                                    }

                                    if ((args.Length - 1) == i)
                                    {
                                        GlobalVariable.SetCheckMessage(true);
                                        //exit the program
                                        return;
                                    }

                                    if (Arguments.FileName == null)
                                    {
                                        Console.WriteLine("ERROR:XML file not found.");
                                        GlobalVariable.Message = "\nERROR:XML file not found.";
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                    }

                                    if ((!args[i + 1].StartsWith("-")))
                                    {
                                        string variables = args[i + 1];

                                        string[] ARRSUB = variables.Split(',');
                                        bool ReturnValue = substituteValidation(ARRSUB);
                                        
                                        if (ReturnValue)
                                        {
                                            bool CheckCreate = CreateTempSubFile(SubHash);

                                           
                                            if (CheckCreate == false)
                                            {
                                                break;
                                            }

                                            Arguments.Substitute = true;
                                            break;
                                        }
                                        else
                                        {
                                            GlobalVariable.SetCheckMessage(true);
                                            return;
                                        }

                                      }
                                   else
                                   {
                                       Console.WriteLine("ERROR:Substitute not found.");
                                       GlobalVariable.Message = "\nERROR:Substitute not found.";
                                       GlobalVariable.SetCheckMessage(true);
                                       break;
                                   }

                                }
                                //end of switch for '-t' and '/t'

                            case 'l':
                                {
                                    if (args[i].Length > 2)
                                    {
                                        GlobalVariable.SetCheckMessage(true);

                                        //exit program
                                        return;
                                    }

                                    if ((args.Length - 1) == i)
                                    {
                                        GlobalVariable.SetCheckMessage(true);
                                        //exit the program
                                        return;
                                    }
                                    if ((!args[i + 1].StartsWith("-")))
                                    {
                                        Arguments.LogFileName = args[i + 1];
                                        Arguments.Log = true;
                                        break;
                                    }
                                    else
                                    {
                                        Console.WriteLine("ERROR:Log file not found");
                                        GlobalVariable.Message = "\nERROR:Log file not found";
                                        GlobalVariable.SetCheckMessage(true);
                                        return;
                                    }
                                }

                                //end of switch for '-l' and '/l'

                            case 'v':
                                {
                                  
                                    Arguments.Verbose = true;
                                    break;
                                }

                                //end of switch for '-v' and '/v'

                            case 'c':
                                {
                                    Arguments.syntax = true;
                                    break;
                                }

                            //end of switch for '-c' and '/c'

                            default:
                                {
                                    GlobalVariable.SetCheckMessage(true);
                                    break;
                                }

                        } // end of switch
                    }//end of if for length == 2
                    else
                    {
                        GlobalVariable.SetCheckMessage(true);
                    }
                }//end of if for '-', '/' check   

                //if check message is true then
                //need to print the usage 
                if (GlobalVariable.CheckMessage)
                {
                    return;
                }

            } //end of for loop
            
           
        }


        /// <summary>
        /// CreateTempSubFile: Read the content from the specifed file present
        /// in the command line and put it in a temp file after substituting
        /// the variables
        /// </summary>
        /// <param name="SubHash">Hash Table holdind the variables and values
        /// to placed them as a substitute</param>
        /// <returns>bool</returns>
        bool CreateTempSubFile(Hashtable SubHash)
        {
            try
            {
                //String builder to hold the buffer
                //have to operate on buffer so instead of StringBuilder
                //taking string
                string builder = string.Empty;

                if (Arguments.Buffer != null)
                {
                    builder = Arguments.Buffer;
                }


                foreach (DictionaryEntry pair in SubHash)
                {
                    string Var = pair.Key as string;
                    string Value = pair.Value as string;
                    builder = builder.Replace("%" + Var + "%", Value);
                }

                Arguments.Buffer =  builder;
            }

            catch (Exception)
            {
                Console.WriteLine("ERROR:Could not read the file");
                GlobalVariable.Message = "\nERROR:Could not read the file";
                GlobalVariable.SetCheckMessage(true);
            }

            return true;
        }

        /// <summary>
        /// substituteValidation: Check whether the input variables are present, 
        /// and also to check the validation of the substute variables
        /// </summary>
        /// <param name="ARRSUB">Input string of array which has to be checked</param>
        /// <returns>true/false</returns>
        bool substituteValidation(string[] ARRSUB)
        {

            if (ARRSUB.Length > MAX_VARIABLES)
            {
                Console.WriteLine("ERROR:Substitute varaible assigned is more than limit of "
                                     + MAX_VARIABLES);
                GlobalVariable.Message = "\nERROR:Substitute varaible assigned is more than limit of "
                                     + MAX_VARIABLES;
                return false;
            }

            //Check every element in the array whether it contains = or not
            foreach (string str in ARRSUB)
            {
                if (str.Contains("="))
                {
                    string[] ARRSUB2 = str.Split(new char[] { '=' }, 2);
                    if (ARRSUB2[1] != "")
                    {
                        if ((ARRSUB2[0].Length < MAX_VARIABLES_LENGTH) &&
                            (ARRSUB2[1].Length < MAX_VARIABLES_LENGTH))
                        {
                                SubHash[ARRSUB2[0]] = ARRSUB2[1];
                                continue;
                        }
                        else
                        {
                                Console.WriteLine("ERROR:Varaible length assigned is more than limit of "
                                                    + MAX_VARIABLES_LENGTH);
                                GlobalVariable.Message = "\nERROR:Varaible length assigned is more than limit of "
                                                    + MAX_VARIABLES_LENGTH;
                                return false;

                        }
                    }
                    else
                        {
                            Console.WriteLine("ERROR:Value for substitute variable is not passed.");
                            GlobalVariable.Message = "\nERROR:Value for substitute variable is not passed.";
                            return false;
                        }

                }//end of if str contains '='
                else
                {
                    Console.WriteLine("ERROR:Improper value passed.");
                    GlobalVariable.Message = "\nERROR:Improper value passed.";
                    return false;
                }
          }//end of foreach

            return true;

        }
        #endregion
        #endregion


    }
}

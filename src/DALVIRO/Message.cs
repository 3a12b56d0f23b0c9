using System;

namespace DALVIRO
{
    class Message : IMessage
    {

        public void DisplayMessage(string ProgramName)
        {
            Console.WriteLine("\n");
            Console.WriteLine("Usage\n{0} -s [servername|ipaddress]|[:port] -l [logfilename] -f [input filename] -v -c -u [username] -p [password] -t [name1=value1,name2=value2...]\r\n", ProgramName);
            Console.WriteLine("Where:\n");
            Console.WriteLine("\t-s servername is the DNS name of target server.\r");
            Console.WriteLine("\t-s ipaddress is the IP Address of the target server.\r");
            Console.WriteLine("\t   If a port is not specified, the port will default to :443.\r");
            Console.WriteLine("\t\tDO NOT USE this switch if launching from Insight Manager 7.\r\n");
            Console.WriteLine("\t-l logfilename is the name of the file to log all output to.\r");
            Console.WriteLine("\t   A default file with the server name/ipaddress is created\r");
            Console.WriteLine("\t   if this option is not specified.\r");
            Console.WriteLine("\t\tDO NOT USE this switch if launching from Insight Manager 7.\r\n");
            Console.WriteLine("\t-f input filename is the filename containing the RIB Commands\r\n");
            Console.WriteLine("\t-v Enables verbose message logging. By default, only errors and\r");
            Console.WriteLine("\t   responses from GET commands will be logged without the -v switch.\r\n");
            Console.WriteLine("\t-c Will cause DALVIRO to check for correct xml formatting, \r");
            Console.WriteLine("\t   but not open a connection to the management processor.\r\n");
            Console.WriteLine("\t-u username \r\n");
            Console.WriteLine("\t-p password  Command line user name and password override those\r");
            Console.WriteLine("\t   which are in the script file.\r\n");
            Console.WriteLine("\t-t namevaluepairs  Substitute variables (of the form %variable%) ");
            Console.WriteLine("\t   present in the input file with values specified in \"namevaluepairs\".");
            Console.WriteLine("\t   seperate multiple namevaluepairs with a comma(,).\r");
            GlobalVariable.SetCheckMessage(true);
        }


    }
}

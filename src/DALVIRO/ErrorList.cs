using System;

namespace DALVIRO
{
    class ErrorList
    {

        //finding Error in a message given by SingleReceive

        public Boolean CheckError(String message)
        {
            try
            {
                if (message.Contains("STATUS=\"0x0088\"")) return true;

                if (message.Contains("MESSAGE"))
                {
                    Int32 RetIndex = message.LastIndexOf("MESSAGE='");
                    string LastMessage = message.Substring(RetIndex, message.Length - RetIndex);

                    if (LastMessage.Contains("ERROR"))
                        return false;

                    if (LastMessage.Contains(@"MESSAGE='No error'"))
                        return true;

                    return false;
                }
                else if (message.Contains("ERROR"))
                    return false;
                else
                    return true;

            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

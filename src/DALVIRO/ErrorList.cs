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
                    string CompleteMsg1 = message.Substring(RetIndex, message.Length - RetIndex);

                    if (CompleteMsg1.Contains("ERROR"))
                        return false;

                    if (CompleteMsg1.Contains(@"MESSAGE='No error'"))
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

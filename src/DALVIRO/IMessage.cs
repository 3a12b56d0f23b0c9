/*
 * Declares the one operation that shows usage text for a given program name.
 */
namespace DALVIRO
{
    interface IMessage
    {   
        void DisplayMessage(string ProgramName);
    }
}

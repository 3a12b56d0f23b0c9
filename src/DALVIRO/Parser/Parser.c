/*
 * Parser.dll: the XML check behind DALVIRO's -c switch.
 * Program.Main writes the script to Buffer.xml and calls Parser() with its full path.
 */
#include <libxml/parser.h>

/// <summary>
/// Parser: check that the file is well-formed XML
/// </summary>
/// <returns>0 for a well-formed file, 1 otherwise</returns>
int Parser(char *filePath)
{
    xmlDocPtr doc = xmlReadFile(filePath, NULL, 0);
    if (doc == NULL)
    {
        return 1;
    }
    xmlFreeDoc(doc);
    return 0;
}

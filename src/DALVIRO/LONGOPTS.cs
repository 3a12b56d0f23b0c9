/*
 * Holds a single shared dictionary from strings to integers, not filled here.
 */
using System.Collections.Generic;

internal class LONGOPTS
{
    internal static Dictionary<string, int> OL;
}

using System.Collections.Generic;

internal class WordCounter {
    internal static Dictionary<string, int> Counts;
}

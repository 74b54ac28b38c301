// Stand-in for the phone's share sheet: keeps what was handed to it.
using System.Collections.Generic;

public static class Sharing
{
    /// <summary>The files and texts shared, in order.</summary>
    public static List<KeyValuePair<string, string>> Shared = new List<KeyValuePair<string, string>>();

    public static void Share(string path, string text)
    {
        System.Console.Error.WriteLine("Shared " + path + ": " + text);
        Shared.Add(new KeyValuePair<string, string>(path, text));
    }
}

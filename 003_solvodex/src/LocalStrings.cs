using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The launcher's string table: LocalStrings.txt beside the launcher holds one "id TAB text" line
/// per string the UI shows. An id missing from the table shows as its number.
/// </summary>
public class LocalStrings
{
    private static LocalStrings _instance;

    private readonly Dictionary<int, string> _strings = new Dictionary<int, string>();

    private LocalStrings()
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalStrings.txt");
        foreach (string line in File.ReadAllLines(path))
        {
            int tab = line.IndexOf('\t');
            int id;
            if (tab > 0 && int.TryParse(line.Substring(0, tab), out id))
            {
                _strings[id] = line.Substring(tab + 1);
            }
        }
    }

    public static LocalStrings Instance()
    {
        if (_instance == null)
        {
            _instance = new LocalStrings();
        }
        return _instance;
    }

    public string Get(int id)
    {
        string text;
        return _strings.TryGetValue(id, out text) ? text : id.ToString();
    }

    public string Get(LocalStringKey key)
    {
        return Get((int)key);
    }
}

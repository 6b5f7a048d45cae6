// Stand-in for NGUI's Localization: reads the game's table, the TextAsset "Localization" (NGUI's CSV: a first line
// KEY,<languages>, then a line KEY,<texts> per key), once; Get gives the current language's text, or the key when the
// table lacks it. The language lives in PlayerPrefs "Language".
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    private static readonly string[] mLanguages = { "English", "Persian" };
    private static string[] mHeader;
    private static Dictionary<string, string[]> mDictionary;

    // The languages the game's texts come in (TextAssetsObject switches on these two).
    public static string[] knownLanguages
    {
        get
        {
            return mLanguages;
        }
    }

    public static string language
    {
        get
        {
            return PlayerPrefs.GetString("Language", mLanguages[0]);
        }
        set
        {
            PlayerPrefs.SetString("Language", value);
        }
    }

    public static string Get(string key, bool warnIfMissing = true)
    {
        if (mDictionary == null)
        {
            LoadCSV();
        }
        int index = Array.IndexOf(mHeader, language);
        if (index > 0 && mDictionary.TryGetValue(key, out string[] values) && index < values.Length)
        {
            return values[index];
        }
        return key;
    }

    private static void LoadCSV()
    {
        mHeader = new string[0];
        mDictionary = new Dictionary<string, string[]>();
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null)
        {
            return;
        }
        string[] lines = asset.text.Replace("\r\n", "\n").Split('\n');
        mHeader = ReadCSV(lines[0]);
        for (int i = 1; i < lines.Length; i++)
        {
            string[] values = ReadCSV(lines[i]);
            if (values.Length > 1 && values[0].Length > 0)
            {
                mDictionary[values[0]] = values;
            }
        }
    }

    // One CSV line: values split at commas; a quoted value may hold commas, and "" inside it is a quote.
    private static string[] ReadCSV(string line)
    {
        var values = new List<string>();
        var value = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c != '"')
                {
                    value.Append(c);
                }
                else if (i + 1 < line.Length && line[i + 1] == '"')
                {
                    value.Append('"');
                    i++;
                }
                else
                {
                    quoted = false;
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                values.Add(value.ToString());
                value.Clear();
            }
            else
            {
                value.Append(c);
            }
        }
        values.Add(value.ToString());
        return values.ToArray();
    }
}

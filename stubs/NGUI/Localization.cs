// Stand-in for NGUI's Localization: no table is loaded, so Get returns the key; the language lives in PlayerPrefs "Language".
using UnityEngine;

public static class Localization
{
    private static readonly string[] mLanguages = { "English", "Persian" };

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
        return key;
    }
}

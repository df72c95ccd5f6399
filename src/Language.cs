/*
 * Loads one strings file from Resources on first use into a static dictionary, which every later
 * call reads.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Language
{
    private const string DEFAULT_CODE = "EN";
    private static Dictionary<string, string> strings;

    /// <summary>
    /// Reads Resources/Languages/&lt;code&gt; once: one KEY=value entry a line, XML-escaped.
    /// </summary>
    public static string Get(string key)
    {
        if (strings == null)
        {
            strings = new Dictionary<string, string>();
            LanguageCode code = LocalizationSettings.GetLanguageEnum(DEFAULT_CODE);
            foreach (string line in Resources.Load<TextAsset>("Languages/" + code).text.Split('\n'))
            {
                int index = line.IndexOf('=');
                // index > 0 skips lines without '=' or with an empty key; a repeated key keeps its
                // last value.
                if (index > 0)
                    strings[line.Substring(0, index)] = line.Substring(index + 1).TrimEnd('\r').UnescapeXML();
            }
        }

        // A key absent from the file throws KeyNotFoundException.
        return strings[key];
    }
}

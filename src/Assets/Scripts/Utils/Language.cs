/*
 * Looks up display texts by key and section. The first lookup in a section loads its JSON from
 * Resources and caches it, so later lookups in that section read only the dictionary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class Language
{
    private const string DEFAULT_SECTION = "Game";
    private const string LANGUAGE_PATH = "Languages/";

    /// <summary>
    /// Maps each section name to its key-to-text map. A section whose asset is missing caches an
    /// empty map, so it is never loaded again and each of its keys shows as itself.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> m_sectionList = new Dictionary<string, Dictionary<string, string>>();

    public static string Get(string key)
    {
        return Get(key, DEFAULT_SECTION);
    }

    public static string Get(string key, string section)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        // A null or empty section falls back to Game, the same section the one-argument Get uses.
        if (string.IsNullOrEmpty(section))
        {
            section = DEFAULT_SECTION;
        }

        Dictionary<string, string> texts;
        if (!m_sectionList.TryGetValue(section, out texts))
        {
            TextAsset textAsset = Resources.Load<TextAsset>(LANGUAGE_PATH + section);
            texts = textAsset != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(textAsset.text) : new Dictionary<string, string>();
            m_sectionList.Add(section, texts);
        }

        // A key without a text shows as itself
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }
}

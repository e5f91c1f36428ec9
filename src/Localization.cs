/*
 * Unity component that, on Awake, registers itself as Instance and loads an English key=value text
 * resource into a table; TranslateText returns the matching entry or the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    public static Localization Instance;

    public bool isInitialized;

    private readonly Dictionary<string, string> table = new Dictionary<string, string>();

    private void Awake()
    {
        Instance = this;
        foreach (string line in Resources.Load<TextAsset>("Localization/english").text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            // Skips lines without '=' and lines starting with it; a later duplicate key overwrites
            // an earlier one, and Trim also drops a trailing '\r'.
            if (separator > 0)
            {
                table[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }
        isInitialized = true;
    }

    public string TranslateText(string key)
    {
        return table.TryGetValue(key, out string text) ? text : key;
    }
}

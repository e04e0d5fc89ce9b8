/*
 * Looks up translated strings by key in a JSON object loaded through Initialize, and tracks
 * whether the chosen language is one marked as font-supported.
 */
using System.Collections.Generic;

public class TranslationManager : MonoBehaviourSingleton<TranslationManager>
{
    /// <summary>
    /// Keys are string hash codes, so SetLanguage and ActualLanguageSupported compare hashes, not
    /// language names.
    /// </summary>
    private static readonly Dictionary<int, bool> _fontSupportedLanguages = new Dictionary<int, bool>
    {
        { "Germän".GetHashCode(), true },
        { "English".GetHashCode(), true }
    };

    private static JsonWorkaround.JsonObject dictionary = new JsonWorkaround.JsonObject();

    private static int _actualLanguage;

    public static bool IsInitialized
    {
        get
        {
            // True once the loaded object holds at least one value.
            return dictionary.Values.Count > 0;
        }
    }

    public static void Initialize(JsonWorkaround.JsonObject obj)
    {
        dictionary = obj;
    }

    public static string GetTranslation(string key)
    {
        // An empty or unknown key is returned as it is, so the caller shows the key itself.
        if(string.IsNullOrEmpty(key) || !dictionary.ContainsKey(key))
        {
            return key;
        }

        // Turns the two characters backslash and n in the stored text into a real line break.
        return dictionary.GetString(key).Replace("\\n", "\n");
    }

    public static void SetLanguage(string language)
    {
        _actualLanguage = language.GetHashCode();

        if (ActualLanguageSupported())
        {
            return;
        }
    }

    public static bool ActualLanguageSupported()
    {
        bool isSupported = false;
        // A language not in the table and one mapped to false both count as unsupported.
        return _fontSupportedLanguages.TryGetValue(_actualLanguage, out isSupported) && isSupported;
    }
}

using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's language, and the long-press tooltips by object name (Resources table "Tooltips").
/// </summary>
public static class I18n
{
    public class TootipText
    {
        public string Title;
        public string Desc;
    }

    private static Dictionary<string, TootipText> _tooltips;

    public static Dictionary<string, TootipText> Tooltips
    {
        get
        {
            return _tooltips ?? (_tooltips = JsonConvert.DeserializeObject<Dictionary<string, TootipText>>(
                Resources.Load<TextAsset>("Tooltips").text));
        }
    }

    /// <summary>
    /// The translation table holds one language.
    /// </summary>
    public static string LanguageCode()
    {
        return "en";
    }
}

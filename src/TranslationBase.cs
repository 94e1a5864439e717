using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Persistent. Texts by key from the Resources table "Translations", formatted with the arguments.
/// A key without a text answers the key followed by its arguments.
/// </summary>
public class TranslationBase : MonoBehaviour
{
    public static TranslationBase Instance;

    private Dictionary<string, string> _texts;

    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("Translations").text);
    }

    public string GetTranslationFor(string key, params object[] args)
    {
        string text;
        if (!_texts.TryGetValue(key, out text))
        {
            return args.Length == 0 ? key : key + " " + string.Join(" ", args);
        }
        return args.Length == 0 ? text : string.Format(text, args);
    }
}

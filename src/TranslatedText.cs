using UnityEngine.UI;

/// <summary>
/// A Text that shows the translation of its key when it starts.
/// </summary>
public class TranslatedText : Text
{
    public string TranslationKey;

    private void Start()
    {
        if (!string.IsNullOrEmpty(TranslationKey))
        {
            text = TranslationBase.Instance.GetTranslationFor(TranslationKey);
        }
    }
}

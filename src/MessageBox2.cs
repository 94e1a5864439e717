using UnityEngine;

/// <summary>
/// Persistent. Creates message boxes from the box prefab; the OtpTimeFailed box carries its own
/// fixed text.
/// </summary>
public class MessageBox2 : MonoBehaviour
{
    public enum BoxType
    {
        Default,
        OtpTimeFailed
    }

    public static MessageBox2 Instance;

    public UiMessageBoxController BoxPrefab;

    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public UiMessageBoxController Create(BoxType type = BoxType.Default)
    {
        var box = Instantiate(BoxPrefab);
        box.name = "MessageBox";
        if (type == BoxType.OtpTimeFailed)
        {
            box.Message.text = TranslationBase.Instance.GetTranslationFor("ErrorOtpTimeFailed");
        }
        return box;
    }
}

using UnityEngine;

/// <summary>
/// Sprites shared by many screens. Persistent; made on first use when no scene holds one.
/// </summary>
public class CommonResources : MonoBehaviour
{
    public Sprite KamaSprite;
    public Sprite GemSprite;

    private static CommonResources _instance;

    public static CommonResources Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("CommonResources");
                _instance = go.AddComponent<CommonResources>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }
}

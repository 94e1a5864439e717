using UnityEngine;

/// <summary>
/// The contest scene's dialog root: holds the home page, which receives the photo taken in camera
/// mode. The first instance becomes Instance.
/// </summary>
public class BeautyContestDialogController : MonoBehaviour
{
    public static BeautyContestDialogController Instance;

    public BeautyContestHomePage HomePageRoot;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(gameObject);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}

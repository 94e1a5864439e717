using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A red badge with a number. Subclasses poll their source and set Count, and hide the badge by
/// the canvas group's alpha.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UiRedCount : MonoBehaviour
{
    public Text CountText;

    protected CanvasGroup Cg;

    private int _count;

    protected virtual void Awake()
    {
        Cg = GetComponent<CanvasGroup>();
        // Hidden until the first poll finds something to count.
        Cg.alpha = 0f;
    }

    public int Count
    {
        get { return _count; }
        set
        {
            _count = value;
            CountText.text = value.ToString();
        }
    }
}

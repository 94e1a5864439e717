/*
 * Shows or hides the sickness sign and remembers the sickness it shows, as set by SetSickness and
 * cleared by CloseSickness.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's sickness sign: which disease the pet has (-1 when none).
/// </summary>
public class SicknessStatus : MonoBehaviour
{
    public static SicknessStatus Instance;

    public GameObject StatusRoot;
    public Text SicknessText;

    public int CurrentSickness { get; private set; }

    private void Awake()
    {
        Instance = this;
        CurrentSickness = -1;
        StatusRoot.SetActive(false);
    }

    private void OnDestroy()
    {
        // Awake in a later instance overwrites the reference, so it is cleared only if it still
        // points here.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetSickness(int sickness)
    {
        CurrentSickness = sickness;
        // The text comes from the translation key "SICKNESS_" followed by the number, e.g.
        // "SICKNESS_2".
        SicknessText.text = TranslationBase.Instance.GetTranslationFor("SICKNESS_" + sickness);
        StatusRoot.SetActive(true);
    }

    public void CloseSickness()
    {
        CurrentSickness = -1;
        StatusRoot.SetActive(false);
    }
}

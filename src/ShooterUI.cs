/*
 * Shooter HUD that writes the score and passes the combo to ComboRoot each frame. On the pet's
 * life-change event it greys out the life icons above the current life.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShooterUI : MonoBehaviour
{
    private readonly Color _greyAlphaColor = new Color(.5f, .5f, .5f, .5f);
    private const int MaxDigits = 8;
    public ShooterComboRoot ComboRoot;
    public Image Life1Image;
    public Image Life2Image;
    public Image Life3Image;
    public Image Life4Image;
    public Text ScoreText;

    private void Start()
    {
        ShooterPet.Instance.OnLifeChanged += OnLifeChange;
    }

    private void OnDestroy()
    {
        // The pet may already be gone on teardown, so the handler is removed only while an
        // instance exists.
        if (ShooterPet.Instance != null)
            ShooterPet.Instance.OnLifeChanged -= OnLifeChange;
    }

    private void Update()
    {
        if (ShooterPet.Instance == null) return;

        ScoreText.text = ((long)CommonMiniGameHandler.Instance.Score).ToString();
        ComboRoot.Advance(ShooterGameHandler.Instance.Combo);
    }

    public void OnLifeChange(short oldLife, short life)
    {
        // Icon n stays white while life is at least n. With life 2, the first two icons are white
        // and the last two grey at half alpha.
        Life1Image.color = life > 0 ? Color.white : _greyAlphaColor;
        Life2Image.color = life > 1 ? Color.white : _greyAlphaColor;
        Life3Image.color = life > 2 ? Color.white : _greyAlphaColor;
        Life4Image.color = life > 3 ? Color.white : _greyAlphaColor;
    }
}

/*
 * Draws the mini-game HUD. Once the pet has started, each frame writes the zero-padded score and
 * handles the combo label. Life icons update only when the game handler raises its life-changed
 * event, which this component subscribes to in Start and unsubscribes from in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvaderUI : MonoBehaviour
{
    private const int MaxDigits = 5;
    public Text ComboText;
    public Image Life1Image;
    public Image Life2Image;
    public Image Life3Image;
    public Image Life4Image;
    public Text ScoreText;
    private readonly Color _greyAlphaColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    private int _initialFontSize;

    private void Start()
    {
        this._initialFontSize = this.ComboText.fontSize;
        InvaderGameHandler.Instance.OnLifeChanged += this.OnLifeChange;
    }

    private void OnDestroy()
    {
        InvaderGameHandler.Instance.OnLifeChanged -= this.OnLifeChange;
    }

    void Update()
    {
        if (InvaderPet.Instance == null || !InvaderPet.Instance.Started)
        {
            return;
        }

        // display the score
        long score = (long)CommonMiniGameHandler.Instance.Score;

        string scoreString = score.ToString();

        // Pads the score to five digits, so 42 becomes 00042; Max keeps the pad count at zero for
        // longer scores such as 123456.
        int addingZeros = Mathf.Max(0, MaxDigits - scoreString.Length);
        this.ScoreText.text = new string('0', addingZeros) + scoreString;

        // display the combo
        int comboValue = 1;
        if (comboValue <= 1)
        {
            this.ComboText.gameObject.SetActive(false);
            return;
        }

        this.ComboText.text = "x " + comboValue;
        float colorValue = 1.0f - Mathf.Min(MaxDigits, comboValue) / (float)MaxDigits;
        this.ComboText.color = new UnityEngine.Color(1f, 1f, colorValue);
        this.ComboText.fontSize = this._initialFontSize + (int)(1.0f - Mathf.Min(MaxDigits, comboValue) / (float)MaxDigits * 4.0f);
    }

    public void OnLifeChange(short life)
    {
        // Each icon stays white while life exceeds its index, so life 2 lights the first two icons
        // and greys the other two at half alpha.
        this.Life1Image.color = life > 0 ? Color.white : this._greyAlphaColor;
        this.Life2Image.color = life > 1 ? Color.white : this._greyAlphaColor;
        this.Life3Image.color = life > 2 ? Color.white : this._greyAlphaColor;
        this.Life4Image.color = life > 3 ? Color.white : this._greyAlphaColor;
    }
}

/*
 * Shows the match-3 score, the combo and the per-colour goals, and tracks how many pieces of each
 * colour were destroyed. Initialise must run before DestroyColor or GetLevelCompletion, because it
 * creates the five counters and sets the shared target; Match3GameHandler calls it with
 * level*5+10. Each destroyed piece increments the counter at its type's integer value and redraws
 * that colour's label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Match3UI : MonoBehaviour
{
    private const int MaxDigits = 5;

    public Text ComboText;
    public Text ScoreText;
    private int _initialFontSize;

    public GameObject ObjectifRoot;

    public Text BlueGely;
    public Text GreenGely;
    public Text YellowGely;
    public Text RoseGely;
    public Text RedGely;

    private readonly Color _greyAlphaColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Indexed by the integer value of Match3PieceType, so the five colour types must map to 0..4.
    /// </summary>
    private List<int> m_colorDestroyedCount;
    private int m_treshold;

    // Use this for initialization
    void Start()
    {
        _initialFontSize = ComboText.fontSize;
    }

    public void Initialise(int treshold)
    {
        m_treshold = treshold;
        m_colorDestroyedCount = new List<int>();
        m_colorDestroyedCount.Add(0);
        m_colorDestroyedCount.Add(0);
        m_colorDestroyedCount.Add(0);
        m_colorDestroyedCount.Add(0);
        m_colorDestroyedCount.Add(0);

        SetText(Match3PieceType.BLUE, 0, treshold);
        SetText(Match3PieceType.RED, 0, treshold);
        SetText(Match3PieceType.GREEN, 0, treshold);
        SetText(Match3PieceType.YELLOW, 0, treshold);
        SetText(Match3PieceType.PURPLE, 0, treshold);
    }

    public float GetLevelCompletion()
    {
        var total = 0f;
        // Each colour counts at most the target, so extra pieces of one colour can't make up for
        // another. With a target of 10 and counts 10, 12, 5, 0 and 3, the result is
        // (10+10+5+0+3)/50 = 0.56.
        total += Mathf.Min(m_colorDestroyedCount[3], m_treshold);
        total += Mathf.Min(m_colorDestroyedCount[2], m_treshold);
        total += Mathf.Min(m_colorDestroyedCount[1], m_treshold);
        total += Mathf.Min(m_colorDestroyedCount[0], m_treshold);
        total += Mathf.Min(m_colorDestroyedCount[4], m_treshold);
        return total / (5 * m_treshold);
    }

	void OnDestroy()
	{
		
	}
	
    // Update is called once per frame
    void Update()
    {
        // ScoreText
        var scoreText = "" + (long)(CommonMiniGameHandler.Instance.Score);
        // Pads with leading zeros to five digits, so 42 shows as 00042; longer scores are not cut.
        ScoreText.text = new string('0', Mathf.Max(0, MaxDigits - scoreText.Length)) + scoreText;

        // ComboText
        var nbCombo = Match3GameHandler.Instance.Combo;
        // A combo of 1 is the resting value, so the label stays hidden until a combo above 1.
        if (nbCombo <= 1)
        {
            ComboText.gameObject.SetActive(false);
            return;
        }
        ComboText.gameObject.SetActive(true);
        ComboText.text = "x " + nbCombo;

        // The blue channel goes from 0.6 at combo 2 to 0 at combo 5 and above, so the text turns
        // from pale to full yellow.
        var factor = 1 - Mathf.Min(5, nbCombo) / 5f;
        ComboText.color = new Color(1, 1, factor);
        // By operator precedence this is 1 - min(5, combo)/5*4: combo 2 gives (int)(-0.6) = 0 and
        // combo 5 gives -3.
        ComboText.fontSize = _initialFontSize + (int)(1 - Mathf.Min(5, nbCombo) / 5f * 4);

    }

    public void DestroyColor(Match3PieceType Color)
    {
        m_colorDestroyedCount[(int)Color]++;
        SetText(Color, m_colorDestroyedCount[(int)Color], m_treshold);
    }

    private void SetText(Match3PieceType color, int value,int treshold)
    {
        switch(color)
        {
            case Match3PieceType.BLUE:
                BlueGely.text = Mathf.Min(value, treshold) + " / " + treshold;
                // The label shows the count capped at the target and turns green once the target
                // is reached.
                BlueGely.color = value >= treshold ? Color.green : Color.white;
                break;
            case Match3PieceType.GREEN:
                GreenGely.text = Mathf.Min(value, treshold) + " / " + treshold;
                GreenGely.color = value >= treshold ? Color.green : Color.white;
                break;
            case Match3PieceType.RED:
                RedGely.text = Mathf.Min(value, treshold) + " / " + treshold;
                RedGely.color = value >= treshold ? Color.green : Color.white;
                break;
            case Match3PieceType.PURPLE:
                RoseGely.text = Mathf.Min(value, treshold) + " / " + treshold;
                RoseGely.color = value >= treshold ? Color.green : Color.white;
                break;
            case Match3PieceType.YELLOW:
                YellowGely.text = Mathf.Min(value, treshold) + " / " + treshold;
                YellowGely.color = value >= treshold ? Color.green : Color.white;
                break;
        }
    }
}

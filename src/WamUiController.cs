/*
 * Singleton that shows the whack-a-mole HUD: score text from CommonMiniGameHandler, the timer in
 * whole seconds, and up to three life icons. WamGameHandler calls its update methods when values
 * change, and a duplicate controller destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class WamUiController : MonoBehaviour
{
    public static WamUiController Instance;
    public Text LblScore;
    public Text LblTimer;
    public Image ImgLife01;
    public Image ImgLife02;
    public Image ImgLife03;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    public void UpdateLife(int life)
    {
        // Hides all three icons and then shows one per life; 0 or less shows none, and more than
        // three still shows three.
        ImgLife01.gameObject.SetActive(false);
        ImgLife02.gameObject.SetActive(false);
        ImgLife03.gameObject.SetActive(false);
        if (life > 0)
            ImgLife01.gameObject.SetActive(true);
        if (life > 1)
            ImgLife02.gameObject.SetActive(true);
        if (life <= 2)
            return;
        ImgLife03.gameObject.SetActive(true);
    }

    public void UpdateScore()
    {
        LblScore.text = CommonMiniGameHandler.Instance.Score.ToString();
    }

    public void UpdateTime(float time)
    {
        // Truncates toward zero and pads to two digits, so 7.9 seconds shows as 07.
        LblTimer.text = string.Format("{0:D2}", (int)time);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The purse panel: the player's gold (kamas) and gems as plain integers.
/// </summary>
public class UiMoneyController : MonoBehaviour
{
    public Text KamaText;
    public Text GemsText;

    /// <summary>
    /// Follows every change of the user's gold and gems: the coin animations (DailyGift,
    /// SpinWheel) expect the text to show the new total already and count up to it.
    /// </summary>
    private void OnEnable()
    {
        User.Instance.OnGoldUpdate += RefreshGold;
        User.Instance.OnGemsUpdate += RefreshGems;
    }

    private void OnDisable()
    {
        User.Instance.OnGoldUpdate -= RefreshGold;
        User.Instance.OnGemsUpdate -= RefreshGems;
    }

    private void RefreshGold()
    {
        KamaText.text = User.Instance.Gold.ToString();
    }

    private void RefreshGems()
    {
        GemsText.text = User.Instance.Gems.ToString();
    }

    private void Start()
    {
        if(User.Instance != null)
        {
            KamaText.text = User.Instance.Gold.ToString();
            GemsText.text = User.Instance.Gems.ToString();
        }
    }
}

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
    /// Set on the main screen's purse: it follows every change of the user's gold and gems (DailyGift
    /// credits first and counts up to the new total). SpinWheel and the mini-game end dialog set their
    /// purse's texts themselves and count a reward up from the balance before it.
    /// </summary>
    public bool FollowUser;

    private void OnEnable()
    {
        if (!FollowUser) return;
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

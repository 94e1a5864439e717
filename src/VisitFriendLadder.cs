/*
 * InitWith fills a row from a Menkoi at once, then the owner's nickname and avatar through chained
 * NetCache callbacks (account, credential, avatar), and asks the parent VisitFriendLadderPanel to
 * sort. CompareTo gives that sort its order: most likes first, ties by uid. The visit button
 * appears only while the row is selected and its pet belongs to another account; pressing it
 * stores a FriendVisitInfo in GameHandler and loads the visit scene.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the likes ladder: the owner's nickname and avatar, the pet, its likes and rank.
/// Selecting the row shows its visit button, which opens the visit scene on that pet (no creeps).
/// </summary>
[RequireComponent(typeof(SelectionButton))]
public class VisitFriendLadder : MonoBehaviour, IComparable<VisitFriendLadder>
{
    public Image Avatar;
    public Text NickName;
    public Text PetName;
    public Image PetIcon;
    public Image PetFace;
    public Text RankTxt;
    public Text LikesTxt;
    public Button VisitButton;

    public Menkoi Menkoi { get; private set; }

    void Awake()
    {
        // Placeholder until SetRank gives the real rank.
        RankTxt.text = "#??";
        VisitButton.gameObject.SetActive(false);

        var btn = GetComponent<SelectionButton>();
        // The player's own pet, or a row not yet initialised, never shows the visit button.
        btn.OnSelect += () => VisitButton.gameObject.SetActive(CanVisit());
        btn.OnDeSelect += () => VisitButton.gameObject.SetActive(false);

        VisitButton.onClick.AddListener(Visit);
    }

    public void InitWith(Menkoi menkoi)
    {
        Menkoi = menkoi;

        PetName.text = menkoi.Creation.Name;
        // Missing likes show 0, as in CompareTo.
        LikesTxt.text = menkoi.Likes.GetValueOrDefault().ToString();
        int breed = menkoi.Creation.Breed ?? 0;
        int stage = menkoi.Evolution.Type ?? 0;
        PetFace.sprite = UiFriendUtils.BreedFace(breed);
        PetIcon.sprite = UiFriendUtils.PetIconFace(breed, stage);

        NetCache.Instance.Account(menkoi.Account, account =>
        {
            NickName.text = account.Name;
            NetCache.Instance.Credential(account.Uid, cred =>
            {
                // A missing credential value falls back to 0.
                NetCache.Instance.DofusPetsAvatar(cred.Pelnerix.GetValueOrDefault(), avatar => { Avatar.sprite = avatar; });
            });
        });

        // Every row asks its panel to sort once filled, so the order is refreshed as rows arrive.
        VisitFriendLadderPanel panel = GetComponentInParent<VisitFriendLadderPanel>();
        if (panel != null)
        {
            panel.Sort();
        }
    }

    private bool CanVisit()
    {
        return Menkoi != null && Menkoi.Account != User.Instance.Uid;
    }

    private void Visit()
    {
        // Checked again on click, since the button could still be reached after the row changed.
        if (!CanVisit())
        {
            return;
        }

        GameHandler.Instance.FriendVisit = new FriendVisitInfo
        {
            PetUids = new System.Collections.Generic.List<string> { Menkoi.Uid },
            Creeps = 0,
        };
        SceneHandler.Load("Scenes/FriendVisit2");
    }

    public void SetRank(int rank)
    {
        RankTxt.text = "#" + rank;
    }

    /// <summary>
    /// Most liked first; equal likes keep the pets' uid order so the ranking is stable.
    /// </summary>
    public int CompareTo(VisitFriendLadder other)
    {
        if (ReferenceEquals(this, other)) return 0;
        // A null row sorts after every real row.
        if (ReferenceEquals(null, other)) return -1;

        // Arguments reversed for descending order: 12 likes against 7 gives a negative result, so
        // 12 comes first.
        int cmp = other.Menkoi.Likes.GetValueOrDefault().CompareTo(Menkoi.Likes.GetValueOrDefault());
        if (cmp != 0) return cmp;
        // Equal likes fall back to an ordinal comparison of the uids.
        return string.Compare(Menkoi.Uid, other.Menkoi.Uid, StringComparison.Ordinal);
    }
}

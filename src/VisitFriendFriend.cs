using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friends' pets: the friend, their pet, its likes and rank, and the creeps a visit
/// awards. Selecting the row shows its visit button, which opens the visit scene on that pet.
/// Loading runs as a chain (avatar, then pet); the callback fires at its end.
/// </summary>
[RequireComponent(typeof(SelectionButton))]
public class VisitFriendFriend : MonoBehaviour, IComparable<VisitFriendFriend>
{
    public Image Avatar;
    public Text NickName;
    public Text PetName;
    public Image PetIcon;
    public Image PetFace;
    public Text RankTxt;
    public Text LikesTxt;
    public Text CreepsTxt;
    public Button VisitButton;

    public Friend Friend { get; private set; }
    public Menkoi Menkoi { get; private set; }

    private int _creeps;
    private Action _callback;

    void Awake()
    {
        RankTxt.text = "#??";
        VisitButton.gameObject.SetActive(false);

        var btn = GetComponent<SelectionButton>();
        btn.OnSelect += () => VisitButton.gameObject.SetActive(CanVisit());
        btn.OnDeSelect += () => VisitButton.gameObject.SetActive(false);

        VisitButton.onClick.AddListener(Visit);
    }

    public void InitWith(Friend friend, int creeps, Action callback = null)
    {
        Friend = friend;
        _creeps = creeps;
        _callback = callback;

        NickName.text = friend.NickName;
        CreepsTxt.gameObject.SetActive(creeps > 0);
        CreepsTxt.text = "+" + creeps;
        LikesTxt.text = "0";

        NetCache.Instance.DofusPetsAvatar(friend.Pelnerix ?? 0, InitAvatar);
    }

    private void InitAvatar(Sprite avatar)
    {
        Avatar.sprite = avatar;
        NetCache.Instance.MenkoiByAccount(Friend.Account, InitPet, true);
    }

    private void InitPet(Menkoi menkoi)
    {
        Menkoi = menkoi;
        if (menkoi != null)
        {
            PetName.text = menkoi.Creation.Name;
            LikesTxt.text = menkoi.Likes.GetValueOrDefault().ToString();
            int breed = menkoi.Creation.Breed ?? 0;
            int stage = menkoi.Evolution.Type ?? 0;
            PetFace.sprite = UiFriendUtils.BreedFace(breed);
            PetIcon.sprite = UiFriendUtils.PetIconFace(breed, stage);
        }
        else
        {
            PetName.text = TranslationBase.Instance.GetTranslationFor("NO_PET");
            PetName.color = UiFriendUtils.NoPetColor;
            PetIcon.sprite = GameHandler.Instance.EvoNoneSprite;
        }

        VisitFriendPanel panel = GetComponentInParent<VisitFriendPanel>();
        if (panel != null)
        {
            panel.Sort();
        }

        if (_callback != null)
        {
            _callback();
        }
    }

    /// <summary>
    /// Only a friend's row with a pet can be visited; the player's own row cannot.
    /// </summary>
    private bool CanVisit()
    {
        return Menkoi != null && Friend != null && Friend.Account != User.Instance.Uid;
    }

    private void Visit()
    {
        if (!CanVisit())
        {
            return;
        }

        GameHandler.Instance.FriendVisit = new FriendVisitInfo
        {
            PetUids = new System.Collections.Generic.List<string> { Menkoi.Uid },
            Creeps = _creeps,
        };
        SceneHandler.Load("Scenes/FriendVisit2");
    }

    public void SetRank(int rank)
    {
        RankTxt.text = "#" + rank;
    }

    /// <summary>
    /// Most liked pets first; rows without a pet (or not loaded yet) last; then by nickname.
    /// </summary>
    public int CompareTo(VisitFriendFriend other)
    {
        if (ReferenceEquals(this, other)) return 0;
        if (ReferenceEquals(null, other)) return -1;

        long likes = Menkoi != null ? Menkoi.Likes.GetValueOrDefault() : -1;
        long otherLikes = other.Menkoi != null ? other.Menkoi.Likes.GetValueOrDefault() : -1;
        int cmp = otherLikes.CompareTo(likes);
        if (cmp != 0) return cmp;

        return string.Compare(Friend != null ? Friend.NickName : null, other.Friend != null ? other.Friend.NickName : null, StringComparison.Ordinal);
    }
}

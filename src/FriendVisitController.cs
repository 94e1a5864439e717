using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The visit scene (Scenes/FriendVisit2): shows the pets of GameHandler.FriendVisit one after the
/// other, with their owner and likes. The player may like each pet once a day. After the last pet
/// (or on back) the visit's creeps are granted and the game returns to the main scene.
/// </summary>
public class FriendVisitController : MonoBehaviour
{
    public PetAnimationHandler PetAnimationHandler;
    public Text PetName;
    public Text NickName;
    public Text LikesTxt;
    public Text CreepsTxt;
    public Button LikeButton;
    public Button NextButton;

    private readonly PetDataController _fakePet = new PetDataController();
    private List<string> _petUids = new List<string>();
    private int _creeps;
    private int _index = -1;
    private Menkoi _current;
    private bool _finished;

    void Awake()
    {
        LikeButton.onClick.AddListener(Like);
        NextButton.onClick.AddListener(Next);
        GlobalInputManager.Instance.OnBack(Finish);
    }

    void Start()
    {
        FriendVisitInfo info = GameHandler.Instance.FriendVisit;
        if (info != null && info.PetUids != null)
        {
            _petUids = info.PetUids;
            _creeps = info.Creeps;
        }
        CreepsTxt.text = _creeps > 0 ? "+" + _creeps : string.Empty;
        Next();
    }

    public void Next()
    {
        _index++;
        if (_index >= _petUids.Count)
        {
            Finish();
            return;
        }

        string uid = _petUids[_index];
        LikeButton.interactable = false;
        NetCache.Instance.MenkoiById(uid, menkoi =>
        {
            // A pet that cannot be read is skipped.
            if (menkoi == null)
            {
                Next();
                return;
            }
            Show(menkoi);
        }, true);
    }

    private void Show(Menkoi menkoi)
    {
        _current = menkoi;
        PetName.text = menkoi.Creation.Name;
        LikesTxt.text = menkoi.Likes.GetValueOrDefault().ToString();
        NickName.text = string.Empty;

        _fakePet.PetData = new PetData();
        _fakePet.PetData.FromNetwork(menkoi);
        PetAnimationHandler.PlugToData(_fakePet);

        NetCache.Instance.Account(menkoi.Account, account => { NickName.text = account.Name; });
        NetCache.Instance.PetVisit(menkoi.Uid, visit =>
        {
            if (_current != menkoi) return;
            LikesTxt.text = visit.Likes.GetValueOrDefault().ToString();
            LikeButton.interactable = !visit.Liked.GetValueOrDefault();
        }, true);

        // The visit is recorded for the pet's owner.
        NetCache.Instance.Credential(menkoi.Account, cred =>
        {
            DataAnalyzeManager.Instance.Send(new VisitFriend { Friend = cred.Pelnerix.GetValueOrDefault() });
        });
    }

    private void Like()
    {
        if (_current == null) return;

        Menkoi menkoi = _current;
        LikeButton.interactable = false;
        DofusPetsApi.Instance.VisitLike(menkoi.Uid)
            .OnSuccess(() =>
            {
                NetCache.Instance.PetVisit(menkoi.Uid, visit =>
                {
                    menkoi.Likes = visit.Likes;
                    if (_current == menkoi) LikesTxt.text = visit.Likes.GetValueOrDefault().ToString();
                }, true);
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to like pet " + menkoi.Uid + " : " + e.ErrorCode);
            })
            .Call();
    }

    /// <summary>
    /// Grants the visit's creeps once, saves and returns to the main scene.
    /// </summary>
    private void Finish()
    {
        if (_finished) return;
        _finished = true;

        if (_creeps > 0)
        {
            User.Instance.InitVisitCreeps();
            User.Instance.Creeps += _creeps;
            SaveManager.Instance.SaveAccount();
        }
        GameHandler.Instance.FriendVisit = null;
        SceneHandler.Load("Scenes/main");
    }
}

/*
 * Shows one received challenge. InitWith fills the game logo and the score to beat at once, then
 * fills the pet through a NetCache callback and the nickname and avatar through three chained
 * callbacks: account, then its credential, then the avatar. Play and Refuse stay hidden until the
 * row's SelectionButton is selected, and their clicks only raise OnPlay and OnRefuse for the
 * owning panel.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One received challenge: the challenger, their pet, the game and the score to beat. Selecting
/// the row shows its play and refuse buttons.
/// </summary>
[RequireComponent(typeof(SelectionButton))]
public class VersusWaitingFriend : MonoBehaviour
{
    public Image Avatar;
    public Text NickName;
    public Text PetName;
    public Image PetIcon;
    public Image PetFace;
    public Image Game;
    public Text Score;

    public Button PlayButton;
    public Button RefuseButton;

    public event Action OnPlay;
    public event Action OnRefuse;

    public VersusRequest Request { get; private set; }

    void Awake()
    {
        // Hidden until the row is selected.
        PlayButton.gameObject.SetActive(false);
        RefuseButton.gameObject.SetActive(false);

        var btn = GetComponent<SelectionButton>();
        btn.OnSelect += () =>
        {
            PlayButton.gameObject.SetActive(true);
            RefuseButton.gameObject.SetActive(true);
        };
        btn.OnDeSelect += () =>
        {
            PlayButton.gameObject.SetActive(false);
            RefuseButton.gameObject.SetActive(false);
        };

        PlayButton.onClick.AddListener(() =>
        {
            if (OnPlay != null) OnPlay();
        });
        RefuseButton.onClick.AddListener(() =>
        {
            if (OnRefuse != null) OnRefuse();
        });
    }

    public void InitWith(VersusRequest request)
    {
        Request = request;

        // A missing game id falls back to game 0, a missing score shows 0.
        Game.sprite = MiniGameLibrary.Instance.GetMiniGameView(request.GameId ?? 0).LogoTexture;
        Score.text = request.Score.GetValueOrDefault().ToString();

        NetCache.Instance.MenkoiByAccount(request.AccountFrom, InitPet, false);
        // Chained because the credential needs the account's uid and the avatar needs the
        // credential's value, 0 when missing.
        NetCache.Instance.Account(request.AccountFrom, account =>
        {
            NickName.text = account.Name;
            NetCache.Instance.Credential(account.Uid, credential =>
            {
                NetCache.Instance.DofusPetsAvatar(credential.Pelnerix ?? 0, avatar => { Avatar.sprite = avatar; });
            });
        });
    }

    void InitPet(Menkoi menkoi)
    {
        // Without a pet the name shows the translated no-pet text in NoPetColor; PetFace keeps the
        // sprite it already had.
        if (menkoi != null)
        {
            PetName.text = menkoi.Creation.Name;
            var breed = menkoi.Creation.Breed ?? 0;
            var stage = menkoi.Evolution.Type ?? 0;

            PetFace.sprite = UiFriendUtils.BreedFace(breed);
            PetIcon.sprite = UiFriendUtils.PetIconFace(breed, stage);
        }
        else
        {
            PetName.text = TranslationBase.Instance.GetTranslationFor("NO_PET");
            PetName.color = UiFriendUtils.NoPetColor;
            PetIcon.sprite = GameHandler.Instance.EvoNoneSprite;
        }
    }
}

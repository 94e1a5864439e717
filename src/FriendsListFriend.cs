/*
 * Fills one friend row from a Friend record and ties its delete button to the row's selection
 * state. InitWith stores the friend, sets the nickname and asks the network cache for the avatar
 * and the pet; their callbacks fill the images later. A click on the delete button only raises the
 * Delete event, so the actual removal is left to whoever subscribed.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friends tab: the friend's avatar, nickname and pet. Selecting the row shows its
/// delete button.
/// </summary>
[RequireComponent(typeof(SelectionButton))]
public class FriendsListFriend : MonoBehaviour
{
    public Image Avatar;
    public Text NickName;
    public Text PetName;
    public Image PetIcon;
    public Image PetFace;
    public Button DeleteButton;

    [HideInInspector]
    public Friend Friend;

    public event Action Delete;

    void Awake()
    {
        // The button stays hidden until the row is selected; the two selection callbacks below
        // show and hide it.
        DeleteButton.gameObject.SetActive(false);

        SelectionButton selectionButton = GetComponent<SelectionButton>();
        selectionButton.OnSelect += () => DeleteButton.gameObject.SetActive(true);
        selectionButton.OnDeSelect += () => DeleteButton.gameObject.SetActive(false);
        DeleteButton.onClick.AddListener(() =>
        {
            if (Delete != null) Delete();
        });
    }

    public void InitWith(Friend friend)
    {
        Friend = friend;
        NickName.text = friend.NickName;
        NetCache.Instance.DofusPetsAvatar(friend.Pelnerix.GetValueOrDefault(), avatar => { Avatar.sprite = avatar; });
        NetCache.Instance.MenkoiByAccount(friend.Account, InitPet);
    }

    void InitPet(Menkoi menkoi)
    {
        if (menkoi != null)
        {
            PetName.text = menkoi.Creation.Name;
            // A missing breed or evolution value falls back to 0 through GetValueOrDefault.
            int breed = menkoi.Creation.Breed.GetValueOrDefault();
            int stage = menkoi.Evolution.Type.GetValueOrDefault();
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

/*
 * Fills one row of the in-game friend search from a Friend record. It stores the record, shows the
 * nickname right away, and then fetches the avatar and the pet through NetCache. Selecting the row
 * shows its invite button and deselecting it hides the button. Clicking invite raises Invite when
 * there are subscribers.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButton))]
public class FriendsSearchFriend : MonoBehaviour
{
	public Image Avatar;
	public Text NickName;
	public Text PetName;
	public Image PetIcon;
	public Image PetFace;
	public Button InviteButton;
	/// <summary>
	/// Set by InitWith; the search panel reads its Pelnerix id when the invite button is clicked.
	/// </summary>
	[HideInInspector]
	public Friend Friend;

	public event Action Invite;

	private void Awake()
	{
		SelectionButton selectionButton = GetComponent<SelectionButton>();
		selectionButton.OnSelect += delegate
		{
			InviteButton.gameObject.SetActive(true);
		};
		selectionButton.OnDeSelect += delegate
		{
			InviteButton.gameObject.SetActive(false);
		};
		InviteButton.onClick.AddListener(delegate
		{
			if (this.Invite != null)
			{
				this.Invite();
			}
		});
	}

	public void InitWith(Friend friend)
	{
		Friend = friend;
		NickName.text = Friend.NickName;
		// A missing Pelnerix id becomes 0 before the avatar lookup.
		NetCache.Instance.DofusPetsAvatar(Friend.Pelnerix.GetValueOrDefault(), delegate(Sprite avatar)
		{
			Avatar.sprite = avatar;
		});
		NetCache.Instance.MenkoiByAccount(Friend.Account, InitPet);
	}

	private void InitPet(Menkoi menkoi)
	{
		if (menkoi != null)
		{
			PetName.text = menkoi.Creation.Name;
			int breedId = menkoi.Creation.Breed.GetValueOrDefault();
			int evoId = menkoi.Evolution.Type.GetValueOrDefault();
			// With a pet, this row also sets the breed face. The no-pet branch below leaves
			// PetFace as it is.
			PetFace.sprite = UiFriendUtils.BreedFace(breedId);
			PetIcon.sprite = UiFriendUtils.PetIconFace(breedId, evoId);
		}
		else
		{
			PetName.text = TranslationBase.Instance.GetTranslationFor("NO_PET");
			PetName.color = UiFriendUtils.NoPetColor;
			PetIcon.sprite = GameHandler.Instance.EvoNoneSprite;
		}
	}
}

/*
 * Fills one search-result row for a game-side friend from a Credential. NetCache fetches the
 * avatar and the account, and the account's callback then requests its pet, so the fields fill in
 * as each reply arrives. Selecting the row shows its invite button and deselecting it hides the
 * button; clicking invite raises Invite only when there are subscribers.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButton))]
public class FriendsSearchDofusFriend : MonoBehaviour
{
	public Image Avatar;
	public Text NickName;
	public Text PetName;
	public Image PetIcon;
	public Button InviteButton;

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

	public void InitWith(Credential cred)
	{
		// A missing Pelnerix id becomes 0 before the avatar lookup.
		NetCache.Instance.DofusAvatar(cred.Pelnerix.GetValueOrDefault(), delegate(Sprite avatar)
		{
			Avatar.sprite = avatar;
		});
		NetCache.Instance.Account(cred.Account, InitAccount);
	}

	private void InitAccount(Account account)
	{
		NickName.text = account.Name;
		NetCache.Instance.MenkoiByAccount(account.Uid, InitPet);
	}

	/// <summary>
	/// A null pet shows the translated NO_PET text in the no-pet colour with the empty evolution
	/// sprite. A missing breed or evolution value becomes 0 before the icon is chosen.
	/// </summary>
	private void InitPet(Menkoi menkoi)
	{
		if (menkoi != null)
		{
			PetName.text = menkoi.Creation.Name;
			int breedId = menkoi.Creation.Breed.GetValueOrDefault();
			int evoId = menkoi.Evolution.Type.GetValueOrDefault();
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

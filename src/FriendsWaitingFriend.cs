/*
 * Fills one row of the pending-request list from a Friend record, with its nickname, avatar and
 * pet, which are fetched the same way as in the search rows. Selecting the row shows both the
 * accept and refuse buttons, and deselecting it hides them. Each button raises its own event,
 * OnAccept or OnRefuse, only when there are subscribers, so the owner of the row decides what
 * accepting or refusing does.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButton))]
public class FriendsWaitingFriend : MonoBehaviour
{
	public Image Avatar;
	public Text NickName;
	public Text PetName;
	public Image PetIcon;
	public Image PetFace;
	public Button AcceptButton;
	public Button RefuseButton;
	/// <summary>
	/// Set by InitWith, so whoever handles the accept and refuse events can tell which request the
	/// row stands for.
	/// </summary>
	[HideInInspector]
	public Friend Friend;

	public event Action OnAccept;

	public event Action OnRefuse;

	private void Awake()
	{
		SelectionButton selectionButton = GetComponent<SelectionButton>();
		// Each button gets its own pair of handlers, so the accept and refuse buttons always show
		// and hide together.
		selectionButton.OnSelect += delegate
		{
			AcceptButton.gameObject.SetActive(true);
		};
		selectionButton.OnDeSelect += delegate
		{
			AcceptButton.gameObject.SetActive(false);
		};
		selectionButton.OnSelect += delegate
		{
			RefuseButton.gameObject.SetActive(true);
		};
		selectionButton.OnDeSelect += delegate
		{
			RefuseButton.gameObject.SetActive(false);
		};
		AcceptButton.onClick.AddListener(delegate
		{
			if (this.OnAccept != null)
			{
				this.OnAccept();
			}
		});
		RefuseButton.onClick.AddListener(delegate
		{
			if (this.OnRefuse != null)
			{
				this.OnRefuse();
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
			PetFace.sprite = UiFriendUtils.BreedFace(breedId);
			PetIcon.sprite = UiFriendUtils.PetIconFace(breedId, evoId);
		}
		else
		{
			PetName.text = TranslationBase.Instance.GetTranslationFor("NO_PET");
			PetName.color = UiFriendUtils.NoPetColor;
			// Unlike the search rows, this row clears the breed face when there is no pet, so a
			// reused row shows no leftover face.
			PetFace.sprite = null;
			PetIcon.sprite = GameHandler.Instance.EvoNoneSprite;
		}
	}
}

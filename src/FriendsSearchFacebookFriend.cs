/*
 * Fills one search-result row for a Facebook friend. The profile picture comes straight from a
 * Graph API call, the Facebook name comes from the user dictionary, and the nickname and pet come
 * through NetCache. The pet is looked up only after the account arrives, since the lookup needs
 * its Uid. Selecting the row shows its invite button, and clicking that button raises Invite when
 * there are subscribers.
 */
using System;
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButton))]
public class FriendsSearchFacebookFriend : MonoBehaviour
{
	public Image Avatar;
	public Text FacebookName;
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

	public void InitWith(Dictionary<string, object> user, Credential cred)
	{
		// The image's preferred size is sent with the picture request; a 128 by 128 image asks for
		// "/{id}/picture?type=large&width=128&height=128".
		float x = Avatar.preferredWidth;
		float y = Avatar.preferredHeight;
		FB.API(string.Format("/{0}/picture?type=large&width={1}&height={2}", user["id"], x, y), HttpMethod.GET, delegate(IGraphResult result)
		{
			Texture2D texture2D = result.Texture;
			// The sprite covers the whole returned texture, with its pivot at the centre.
			Avatar.sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
		});
		FacebookName.text = user["name"].ToString();
		NetCache.Instance.Account(cred.Account, InitAccount);
	}

	private void InitAccount(Account account)
	{
		// The pet request needs this account's Uid, so it is made from here and not from InitWith.
		NickName.text = account.Name;
		NetCache.Instance.MenkoiByAccount(account.Uid, InitPet);
	}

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

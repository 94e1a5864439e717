/*
 * Fills one friend row used to create a versus match. InitWith starts a chain of cache lookups:
 * avatar, then pet, then domination records, each request started from the previous one's
 * callback. When the domination list arrives, the row shows the medal and score for the current
 * game and then calls the callback given to InitWith. ChangeCurrentGame may be called at any time;
 * before the list arrives it only stores the game. Selecting the row shows its create button,
 * whose click raises OnCreateVersus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButton))]
public class VersusCreateFriend : MonoBehaviour
{
	public Image Avatar;
	public Text NickName;
	public Text PetName;
	public Image PetIcon;
	public Image PetFace;

	public Image Medal;
	public Text DominationScore;

	public Button CreateVersusButton;

	/// <summary>
	/// Raised by the create button and carries no friend, so whoever builds the row must attach the
	/// friend itself.
	/// </summary>
	public event Action OnCreateVersus;

	Friend _friend;
	/// <summary>
	/// Stays null until InitDomination runs; ChangeCurrentGame relies on that to recognise a row
	/// that is still loading.
	/// </summary>
	List<Domination> _dominations;
	int? _game;
	Action _callback;

	void Awake()
	{
		Medal.gameObject.SetActive(false);
		DominationScore.text = "-";

		var btn = GetComponent<SelectionButton>();
		btn.OnSelect += () => CreateVersusButton.gameObject.SetActive(true);
		btn.OnDeSelect += () => CreateVersusButton.gameObject.SetActive(false);

		CreateVersusButton.onClick.AddListener(() =>
		{
			if (OnCreateVersus != null) OnCreateVersus();
		});
	}

	public void InitWith(Friend friend, Action callback)
	{
		_friend = friend;
		_callback = callback;

		NickName.text = _friend.NickName;

		// A missing Pelnerix value is passed as 0.
		NetCache.Instance.DofusPetsAvatar(_friend.Pelnerix ?? 0, InitAvatar);
	}

	void InitAvatar(Sprite avatar)
	{
		Avatar.sprite = avatar;

		NetCache.Instance.MenkoiByAccount(_friend.Account, InitPet, false);
	}

	void InitPet(Menkoi menkoi)
	{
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

		NetCache.Instance.Domination(_friend.Account, InitDomination, false);
	}

	void InitDomination(List<Domination> dom)
	{
		_dominations = dom;

		// Shows the game chosen while the row was loading, else the first listed game. First()
		// throws if the game list is empty.
		var firstGame = MiniGameLibrary.Instance.MiniGameList.MiniGameInfosList.First().Id;
		ChangeCurrentGame(_game ?? firstGame);

		// Runs only at the end of the chain, after avatar, pet and domination have all been
		// applied, so a caller waiting on it gets a filled row.
		_callback();
	}

	public void ChangeCurrentGame(int game)
	{
		// A row still loading keeps the game for InitDomination.
		_game = game;
		if (_dominations == null) return;

		// Takes the first record for this game. With no record the medal is hidden and the score
		// reads "-".
		var domination = _dominations.FirstOrDefault(d => d.Game == game && d.Game != null);
		if (domination == null)
		{
			Medal.gameObject.SetActive(false);
			DominationScore.text = "-";
			return;
		}

		Medal.gameObject.SetActive(true);
		// The win medal is shown when the record's winner equals the local user's Uid; otherwise
		// the lose medal is shown.
		Medal.sprite = domination.AccountWin == User.Instance.Uid
			? GameHandler.Instance.MedalWin
			: GameHandler.Instance.MedalLose;

		DominationScore.text = domination.Score.ToString();
	}
}

/*
 * Fills one row of the versus results list. InitWith sets the game logo and a win or lose color,
 * then starts separate cache lookups for the other side's pet, name, avatar and domination. Each
 * lookup writes its part of the row when it returns. The other side is whichever of AccountFrom
 * and AccountTo is not AccountFor. Selecting the row shows a result button whose click raises
 * OnResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButton))]
public class VersusResultFriend : MonoBehaviour
{
	public Image Avatar;
	public Text NickName;
	public Text PetName;
	public Image PetIcon;
	public Image PetFace;

	public Image Medal;
	public Image Game;

	public Image Bay;
	public Image Color;

	public Button ResultButton;

	public event Action OnResult;

	VersusResult _versus;

	static readonly Color ColorWin = new Color32(192, 192, 1, 255);
	static readonly Color ColorLose = new Color32(252, 27, 27, 255);

	void Awake()
	{
		var btn = GetComponent<SelectionButton>();
		btn.OnSelect += () => ResultButton.gameObject.SetActive(true);
		btn.OnDeSelect += () => ResultButton.gameObject.SetActive(false);

		ResultButton.onClick.AddListener(() =>
		{
			if (OnResult != null) OnResult();
		});
	}

	public void InitWith(VersusResult versus)
	{
		_versus = versus;

		// A missing game id is passed as 0.
		Game.sprite = MiniGameLibrary.Instance.GetMiniGameView(versus.GameId ?? 0).LogoTexture;

		var otherAccount = versus.AccountFor == versus.AccountFrom
			? versus.AccountTo
			: versus.AccountFrom;

		var isWin = IsLocalWin(versus);
		Color.color = isWin ? ColorWin : ColorLose;

		NetCache.Instance.MenkoiByAccount(otherAccount, InitPet, false);
		// Name, credential and avatar lookups are nested because each one needs a field from the
		// previous result.
		NetCache.Instance.Account(otherAccount, account =>
		{
			NickName.text = account.Name;
			NetCache.Instance.Credential(account.Uid, credential =>
			{
				NetCache.Instance.DofusPetsAvatar(credential.Pelnerix ?? 0, avatar =>
				{
					Avatar.sprite = avatar;
				});
			});
		});
		NetCache.Instance.Domination(otherAccount, InitDomination, false);
	}

	/// <summary>
	/// AccountFor wins when its side has the higher score, and a tie counts for the From side. For
	/// example, with From 7 and To 7, AccountFor wins if it equals AccountFrom and loses if it
	/// equals AccountTo. A null score makes both lifted comparisons false, which gives a loss.
	/// </summary>
	public static bool IsLocalWin(VersusResult versus)
	{
		var localWin =
			versus.AccountFor == versus.AccountFrom && versus.ScoreFrom >= versus.ScoreTo ||
			versus.AccountFor == versus.AccountTo && versus.ScoreFrom < versus.ScoreTo;

		return localWin;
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
	}

	public void InitDomination(List<Domination> dom)
	{
		// Matches the domination record for this result's game; when there is none, the medal is
		// left untouched.
		var domination = dom.FirstOrDefault(d => d.Game == _versus.GameId);
		if (domination == null) return;

		Medal.gameObject.SetActive(true);
		Medal.sprite = domination.AccountWin == User.Instance.Uid
			? GameHandler.Instance.MedalWin
			: GameHandler.Instance.MedalLose;
	}
}

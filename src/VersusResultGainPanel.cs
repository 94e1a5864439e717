/*
 * Shows the outcome of a versus match and applies its reward. InitWith orders the two sides by
 * score and fills the winner's and loser's name, avatar and pet through cache lookups. It also
 * adds gold for the local side and shows the domination elements for a domination match. Once a
 * domination lookup for the side other than AccountFor returns, achievements are updated and the
 * account is saved.
 */
using UnityEngine;
using UnityEngine.UI;
using Com.Pelnerix.Dofuspets.Swagger.Model;

public class VersusResultGainPanel : MonoBehaviour
{
	public const int GoldWin = 100;
	public const int GoldLose = 25;

	public Image WinnerAvatar;
	public Image WinnerPet;
	public Text WinnerNickname;
	public Text WinnerScore;

	public Image LoserAvatar;
	public Image LoserPet;
	public Text LoserNickname;
	public Text LoserPetname;
	public Text LoserScore;

	public GameObject[] DominationElements;

	public void InitWith(VersusResult versus)
	{
		// Null scores count as 0 in everything below.
		var scoreFrom = versus.ScoreFrom ?? 0;
		var scoreTo = versus.ScoreTo ?? 0;

		// Ties go to the From side: with scores 5 and 5, AccountFrom becomes the winner shown with
		// 5, and AccountTo the loser.
		var winner = scoreFrom >= scoreTo ? versus.AccountFrom : versus.AccountTo;
		WinnerScore.text = (scoreFrom >= scoreTo ? scoreFrom : scoreTo).ToString();
		InitWinner(winner);

		var loser = scoreFrom >= scoreTo ? versus.AccountTo : versus.AccountFrom;
		LoserScore.text = (scoreFrom >= scoreTo ? scoreTo : scoreFrom).ToString();
		InitLoser(loser);

		// Uses the same rule as the winner choice, seen from AccountFor's side: From wins on a
		// tie, while To wins only with a strictly higher score.
		var win = versus.AccountFor == versus.AccountFrom && scoreFrom >= scoreTo ||
		          versus.AccountFor == versus.AccountTo && scoreTo > scoreFrom;

		// Gold is added whether the side won or lost: 100 for a win, 25 for a loss.
		if (win) User.Instance.Gold += GoldWin;
		else User.Instance.Gold += GoldLose;

		var isDomination = versus.Domination ?? false;
		if (isDomination)
			DominationElements.ForEach(e => e.SetActive(true));

		// UpdateAchievements, together with the account save inside it, runs only once this lookup
		// returns.
		NetCache.Instance.Domination(versus.AccountFor == versus.AccountFrom ? versus.AccountTo : versus.AccountFrom, d =>
		{
			UpdateAchievements(win, isDomination);
		}, true);
	}

	/// <summary>
	/// The Versus count always grows by 1. VersusWon grows only on a win, and VersusDominate only
	/// on a win in a domination match. The account is saved after these updates.
	/// </summary>
	static void UpdateAchievements(bool win, bool isDomination)
	{
		NetCache.Instance.CheckDominationAchievement();

		AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Versus, 1);
		if (win)
		{
			AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.VersusWon, 1);
			if (isDomination)
				AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.VersusDominate, 1);
		}

		SaveManager.Instance.SaveAccount();
	}

	/// <summary>
	/// Nickname, credential and avatar lookups are nested because each needs a field from the
	/// previous result, while the pet lookup runs on its own; InitLoser follows the same order.
	/// </summary>
	void InitWinner(string account)
	{
		NetCache.Instance.MenkoiByAccount(account, InitWinnerPet, false);
		NetCache.Instance.Account(account, accountInfo =>
		{
			WinnerNickname.text = accountInfo.Name;
			NetCache.Instance.Credential(accountInfo.Uid, credential =>
			{
				NetCache.Instance.DofusPetsAvatar(credential.Pelnerix ?? 0, avatar =>
				{
					WinnerAvatar.sprite = avatar;
				});
			});
		});
	}

	void InitWinnerPet(Menkoi menkoi)
	{
		if (menkoi != null)
		{
			var breed = menkoi.Creation.Breed ?? 0;
			var stage = menkoi.Evolution.Type ?? 0;

			WinnerPet.sprite = UiFriendUtils.PetIconFace(breed, stage);
		}
		else
		{
			WinnerPet.sprite = GameHandler.Instance.EvoNoneSprite;
		}
	}

	void InitLoser(string account)
	{
		NetCache.Instance.MenkoiByAccount(account, InitLoserPet, false);
		NetCache.Instance.Account(account, accountInfo =>
		{
			LoserNickname.text = accountInfo.Name;
			NetCache.Instance.Credential(accountInfo.Uid, credential =>
			{
				NetCache.Instance.DofusPetsAvatar(credential.Pelnerix ?? 0, avatar =>
				{
					LoserAvatar.sprite = avatar;
				});
			});
		});
	}

	/// <summary>
	/// Unlike the winner's slot, the loser's slot also shows the pet name, using the no-pet text
	/// and color when there is no pet.
	/// </summary>
	void InitLoserPet(Menkoi menkoi)
	{
		if (menkoi != null)
		{
			LoserPetname.text = menkoi.Creation.Name;
			var breed = menkoi.Creation.Breed ?? 0;
			var stage = menkoi.Evolution.Type ?? 0;

			LoserPet.sprite = UiFriendUtils.PetIconFace(breed, stage);
		}
		else
		{
			LoserPetname.text = TranslationBase.Instance.GetTranslationFor("NO_PET");
			LoserPetname.color = UiFriendUtils.NoPetColor;
			LoserPet.sprite = GameHandler.Instance.EvoNoneSprite;
		}
	}
}

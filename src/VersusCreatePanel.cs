/*
 * Links the game choice to the friend list and gates the start of a match. A selected game is
 * stored and passed to the friend panel. A create click then checks the pet: if it is asleep or
 * frozen one message box opens, if its energy is below half the mini-game maximum another opens,
 * and otherwise the match starts against that friend.
 */
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;

public class VersusCreatePanel : MonoBehaviour
{
	public VersusCreateGamePanel GamePanel;
	public VersusCreateFriendPanel FriendPanel;

	MiniGame _currentGame;

	void Awake()
	{
		GamePanel.OnGameSelected += game =>
		{
			_currentGame = game;
			FriendPanel.ChangeCurrentGame(_currentGame);
		};

		FriendPanel.OnCreateVersus += friend =>
		{
			// For example, a maximum of 10 makes 5 the energy needed; energy 4 opens the energy
			// box, while 5 starts the match.
			var energyNeeded = PetSettingsHandler.Instance.PetSettings.MiniGameEnergyMaxCount * 0.5f;

			var petDataController = GameHandler.Instance.PetDataController;
			// Sleep and freeze are checked before energy, so a sleeping pet with no energy gets
			// the sleep message.
			if (petDataController.IsSleeping() || petDataController.IsFrozen())
			{
				OpenSleepingBox();
			}
			else if (petDataController.Energy < energyNeeded)
			{
				OpenEnergyBox();
			}
			else
			{
				StartVersus(friend);
			}
		};
	}

	static void OpenSleepingBox()
	{
		var petName = GameHandler.Instance.PetDataController.Name;

		var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
		messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("NoPlayPetAsleep", petName);
		messageBox.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"), null);
		messageBox.ScrollIn();
	}

	static void OpenEnergyBox()
	{
		var petName = GameHandler.Instance.PetDataController.Name;

		var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
		messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("TOO_TIRED_TO_PLAY", petName);
		messageBox.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"), null);
		messageBox.ScrollIn();
	}

	void StartVersus(Friend friend)
	{
		// Versus info naming the friend's account is stored before the game is selected.
		// _currentGame.Id is read here, so a game must have been selected first.
		GameHandler.Instance.MiniGameVersusInfo = new MiniGameVersusInfo {RequestedAccount = friend.Account};
		GameHandler.Instance.SelectMiniGame(_currentGame.Id, PetSettingsHandler.Instance.PetSettings.VersusMiniGameLevel);
	}
}

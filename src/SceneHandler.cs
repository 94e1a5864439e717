/*
 * Switches scenes through an intermediate loading scene, with a screen fade around each switch.
 * Load and Reconnect both fade in, bring up the loading scene and fade out. They then run a second
 * step that loads the target scene, holds it at 90%, fades in, activates it and fades out.
 * LoadingScene blocks any further Load or Reconnect until that last fade ends. Coroutines run on
 * MainThread because this class is not a MonoBehaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using UnityEngine.Events;

public class SceneHandler
{
	public static bool LoadingScene = false;

	public const string Start = "Scenes/Start";
	public const string Login = "Scenes/Login";
	public const string Tutorial = "Scenes/Tutorial";
	public const string Main = "Scenes/main";
	public const string Loading = "Scenes/Loading/Loading";
	public const string EggCreation = "Scenes/EggCreation";
	public const string ChatTest = "Scenes/tests/chatTest";
	public const string SpinWheel = "Scenes/spinWheel";
	public const string News = "Scenes/News";
	public const string MiniGame = "Scenes/MiniGame";
	public const string Demo = "Scenes/Demo";
	public const string Evolution = "Scenes/EvolutionScene";
	public const string FriendVisit1 = "Scenes/FriendVisit1";
	public const string FriendVisit2 = "Scenes/FriendVisit2";
	public const string Garden = "Scenes/Garden";
	public const string BeautyContest = "Scenes/beautyContest";
	public const string Pdeman = "Scenes/Work/pdeman";
	
	public static readonly Action ApplicationQuitAction = () =>
	{
		var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
		messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("QUESTION_QUIT_APP");
		messageBox.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"), Application.Quit);
		messageBox.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"), () =>
		{
			// Declining hands this same action back to GlobalInputManager.OnBack, so the prompt
			// can come up again.
			GlobalInputManager.Instance.OnBack(ApplicationQuitAction);
		});
		messageBox.ScrollIn();
	};

	public static void Load (string scene)
	{
		if (LoadingScene == true) return;
		LoadingScene = true;
		PlayerPrefs.Save();
		GlobalInputManager.Instance.Clear();
		ScreenFader.Instance.FadeIn(0.5f, () => MainThread.Instance.StartCoroutine(LoadLoading(LoadScene(scene))));
	}

	private static IEnumerator LoadLoading(IEnumerator nextStep)
	{
		AsyncOperation loadingAsync = SceneManager.LoadSceneAsync(Loading);
		// With activation off, Unity stops progress at 0.9 and isDone stays false, so the loop
		// waits until the scene is loaded but not yet shown.
		loadingAsync.allowSceneActivation = false;
		while (!loadingAsync.isDone && loadingAsync.progress < .9f) yield return null;
		loadingAsync.allowSceneActivation = true;
		ScreenFader.Instance.FadeOut(0.5f, () => MainThread.Instance.StartCoroutine(nextStep));
	}

	private static IEnumerator LoadScene(string scene)
	{		
		AsyncOperation sceneAsync = SceneManager.LoadSceneAsync(scene);
		sceneAsync.allowSceneActivation = false;
		while (!sceneAsync.isDone && sceneAsync.progress < .9f) yield return null;
		// Activation happens under the fade-in, which hides the swap, and only the final fade-out
		// clears LoadingScene.
		ScreenFader.Instance.FadeIn(0.5f, () => 
		{
			sceneAsync.allowSceneActivation = true;
			ScreenFader.Instance.FadeOut(0.5f, () => LoadingScene = false);
		});
	}

	public static void Reconnect()
	{
		if (LoadingScene == true) return;
		LoadingScene = true;
		// The account is saved before saving is switched off and before the user and each listed
		// manager are cleared.
		SaveManager.Instance.SaveAccount();
		SaveManager.Instance.SaveEnabled = false;
		PlayerPrefs.Save();
		User.Instance.Reset();
		FriendsManager.Instance.Clear();
		VersusRequestManager.Instance.Clear();
		VersusResultManager.Instance.Clear();
		GiftRequestManager.Instance.Clear();
		NewsManager.Instance.Clear();
		GardenMissionManager.Instance.Clear();
		GlobalInputManager.Instance.Clear();
		ScreenFader.Instance.FadeIn(0.5f, () => MainThread.Instance.StartCoroutine(LoadLoading(LoginGlobal())));
	}

	private static IEnumerator LoginGlobal()
	{
		string nextScene = null;

		// Only the main outcome goes to the main scene, while egg creation, login and no network
		// all lead to the Login scene. The coroutine waits until one of these callbacks sets
		// nextScene.
		var login = new LoginGlobal
		{
			GoToMain = () => { nextScene = Main; },
			GoToEggCreation = () => { nextScene = Login; },
			GoToLogin = () => { nextScene = Login; },
			OnNoNetwork = ()=> { nextScene = Login; }
		};
		login.Start();


		yield return new WaitWhile(() => nextScene == null);
		yield return LoadScene(nextScene);
	}

	public static void LoadBeautyContest()
	{
		// The beauty contest needs at least one pet of CHILD age in the collection. Otherwise a
		// message box explains and no scene loads.
		if (User.Instance.HasOnePetWithAgeInCollection(AgeType.CHILD) == false)
		{
			var mb = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
			mb.Message.text = TranslationBase.Instance.GetTranslationFor("FINISH_BABY_TO_UNLOCK_BEAUTY_CONTEST");
			mb.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
			mb.ScrollIn();
			return;
		}

		Load(BeautyContest);
	}
}

/*
 * Runs the main pet scene: a single instance schedules a leaderboard popup, offers a daily gift
 * and plays the evolution effect. _futureBeautyBestDate is the next moment Update may fetch the
 * best beauty-contest pet. Tutorials, the gift and an open dialog push it later, a failed or empty
 * fetch retries it after ten seconds, and a shown result moves it a day ahead and saves it. A gift
 * goes through CheckGift, then a time-cheat check, then the gift dialog.
 */
using System;
using UnityEngine;
using System.Collections;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using CodeStage.AntiCheat.Detectors;
using Com.Pelnerix.Swf;

public class MainScene : MonoBehaviour
{
	public static MainScene Instance;

	public GameObject GiftGo;
	public ParticleSystem EvolutionParticleSystem;
	public float EvolutionDuration = 0.5f;
	private ParticleSystem _particleSystem;

	public AudioEventSimple music;
	private bool _shopInit;
	private float _shopPacksTimeOut = 5;

	private const string BeautyContestBestDateKey = "BeautyContestBestDate";
	public GameObject BeautyContestBestDialogPrefab;

	public GameObject CrossPromoSplashScreenPrfab;

	[Header("Shop")]
	public ShopTimerWarning ShopWarning;

	private void Awake()
	{
		// A second copy destroys itself before any setup, so only the first instance fetches shop
		// articles or spawns the splash screen.
		if (Instance != null)
		{
			Destroy(gameObject);			
			return;
		}
		
		Instance = this;

		GameHandler.Instance.OnMiniGameContext(false);
		
		ShopWarning.gameObject.SetActive(false);
		ShopPackManager.Instance.FetchShopArticles();

		try
		{
			// A saved date is the next scheduled popup, and without one the popup is due now.
			// Either way two seconds are added, so the first fetch comes just after the scene
			// starts.
			string dateStr = PlayerPrefs.GetString(BeautyContestBestDateKey);
			if (!string.IsNullOrEmpty(dateStr))
			{
				_futureBeautyBestDate = DateTime.Parse(dateStr);
			}
			else
			{
				_futureBeautyBestDate = DateTime.Now;
			}

			_futureBeautyBestDate = _futureBeautyBestDate.AddSeconds(2);
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}

		Instantiate(CrossPromoSplashScreenPrfab);
	}

	private void OnShopArticlesFetched()
	{
		var shopDuration = ShopPackManager.Instance.GetShortestPackRemainingDuration();
		var warningGo = ShopWarning.gameObject;
		
		// A duration of -1 leaves the warning hidden, as Awake set it, and any other value shows
		// the countdown.
		if (Math.Abs(shopDuration -(-1)) < 0.00001f)
		{
			return;
		}
		
		warningGo.SetActive(true);
		ShopWarning.SetDuration(shopDuration);
	}

	private void OnEnable()
	{
		Tutos.DisplayTutoLocks++;
		Tutos.Instance.AllowTuto(3f);

		StartCoroutine(CheckGift());
	}

	private void Update()
	{
		// Shop data is not awaited by a callback. After five seconds of frames, the warning is set
		// up once from whatever has arrived.
		if (_shopInit == false)
		{
			_shopPacksTimeOut -= Time.deltaTime;
			if (_shopPacksTimeOut < 0)
			{
				_shopInit = true;
				OnShopArticlesFetched();
			}
		}
		TimeSpan delta = DateTime.Now - GameHandler.Instance.PetDataController.StartDate;
		// While tutorial 6 stays undone, every frame past this point pushes the popup ten seconds
		// further.
		if (delta.Hours > 0 || delta.Minutes > 10)
		{
			if (User.Instance.IsTutorialDone(6) == false)
			{
				_futureBeautyBestDate = _futureBeautyBestDate.AddSeconds(10);
				User.Instance.ShowTutorial(6, 51,
					() =>
					{
						User.Instance.UnlockTuto(6);
					});
			}
		}
		
		if (User.Instance.IsTutorialDone(4) == false && GameHandler.Instance.PetDataController.IsSick() == true)
		{
			_futureBeautyBestDate = _futureBeautyBestDate.AddSeconds(10);
			Tutos.Instance.OnSick();
		}

		// The request flag stops a new fetch on each frame while one is in flight. An open gift
		// dialog delays the check by fifteen seconds instead.
		if (_futureBeautyBestDate < DateTime.Now && _requestingBeautyContest == false)
		{
			if (_dialog != null)
			{
				_futureBeautyBestDate = DateTime.Now.AddSeconds(15);
				return;
			}

			GetBestBeautyContest();
		}
	}

	private GameObject _dialog;

	private void DisplayBestBeautyContest(BeautyContestCandidate beautyContestCandidate)
	{
		var go = Instantiate(BeautyContestBestDialogPrefab);
		go.GetComponentInChildren<BeautyContestBestDialog>().BeautyContestPetView.InitPet(beautyContestCandidate.Pet);
		go.transform.localScale = Vector3.one;
	}

	private DateTime _futureBeautyBestDate;
	private bool _requestingBeautyContest;

	private void GetBestBeautyContest()
	{
		// Cleared again by the season error, an empty leaderboard, success or a leaderboard error.
		_requestingBeautyContest = true;
		BeautyContestManager.Instance.CurrentSeason(OnCurrentSeason,
			() =>
			{
				_requestingBeautyContest = false;
				_futureBeautyBestDate = DateTime.Now.AddSeconds(10);
				Debug.LogWarning("Unable to get BeautyContestSeason ");
			});
	}

	private void OnCurrentSeason(Season s)
	{
		DofusPetsApi.Instance.BeautyContestLeaderboard(s.Uid, s.EloMax).OnSuccess(result =>
		{
			// An empty leaderboard retries in ten seconds. Otherwise the next popup is a day away,
			// saved with its time zone offset so Awake can parse it back, and only the first entry
			// is shown.
			if (result.Count < 1)
			{
				_futureBeautyBestDate = DateTime.Now.AddSeconds(10);
				_requestingBeautyContest = false;
				return;
			}

			_futureBeautyBestDate = DateTime.Now.AddDays(1);
			PlayerPrefs.SetString(BeautyContestBestDateKey, _futureBeautyBestDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"));

			DisplayBestBeautyContest(result[0]);
			_requestingBeautyContest = false;

		}).OnError(e =>
		{
			_futureBeautyBestDate = DateTime.Now.AddSeconds(10);
			_requestingBeautyContest = false;
			Debug.LogWarning("Unable to get BeautyContestLeaderboard : " + e.ErrorCode + " > " + e.ErrorContent);
			

		}).Call();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == true)
		{
			return;
		}
		StartCoroutine(CheckGift());
	}

	private bool m_giftGiven = false;

	private IEnumerator CheckGift()
	{
		if (m_giftGiven == true || GiftGo == null || Pet.Instance.PetDead == true)
		{
			yield break;
		}

		var lastGiftDate = GameHandler.Instance.PetDataController.LastGiftDate;
		// Example: a last gift at 09:00 on day 1 makes a gift due after 09:00 on day 2. If the
		// player returns after 09:00 on day 3, the consecutive-gift count first resets to 0.
		var nextGiftDate = lastGiftDate.AddDays(1);
		if (DateTime.Now > nextGiftDate.AddDays(1))
		{
			Debug.Log("ResetGift count");
			GameHandler.Instance.PetDataController.ConsecutifGift = 0;
		}

		if (DateTime.Now > nextGiftDate)
		{
			// The flag is set before the half-second wait, so a resume during the wait cannot
			// start a second gift.
			m_giftGiven = true;
			Tutos.DisplayTutoLocks++;
			yield return new WaitForSeconds(.5f);
			TryOpenGift();
		}
	}


	private void TryOpenGift()
	{
		if (TimeCheatingDetector.Instance.IsCheckingForCheat)
		{
			return;
		}

		// The second callback is routed to TimeCheatingCallBack(true), so that path opens no gift,
		// the same as detected cheating.
		TimeCheatingDetector.Instance.ForceCheck(new UnityEngine.Events.UnityAction<bool>(TimeCheatingCallBack), () => TimeCheatingCallBack(true));
	}

	void TimeCheatingCallBack(bool cheat)
	{
		if (cheat)
		{
			return;
		}

		// Keeping the dialog lets Update postpone the leaderboard popup while it exists.
		_dialog = Instantiate(GiftGo);
		// Once opened, the gift gives back its tutorial lock and shows its own tutorial.
		DailyGift gift = _dialog.GetComponent<DailyGift>();
		gift.OnEnd = () => { Tutos.Instance.AllowTuto(0f); gift.TryShowTuto(); };
		_futureBeautyBestDate = _futureBeautyBestDate.AddSeconds(10);
	}

	private void CheckEvolutionParticles()
	{
		// Created once under the PetFxParent object and reused on later evolutions.
		if (_particleSystem == null)
		{
			_particleSystem = (Instantiate(EvolutionParticleSystem).GetComponent<ParticleSystem>());
			_particleSystem.transform.SetParent(GameObject.Find("PetFxParent").transform);
			_particleSystem.transform.localPosition = Vector3.zero;
			_particleSystem.transform.localScale = Vector3.one;
		}
	}

	private IEnumerator EvolutionAnim(Action callBack)
	{
		CheckEvolutionParticles();
		_particleSystem.gameObject.SetActive(true);

		// With the default 0.5 s, the callback runs half a second in and the win animation one
		// second in.
		yield return new WaitForSeconds(EvolutionDuration);
		callBack?.Invoke();
		
		yield return new WaitForSeconds(EvolutionDuration);
		Pet.Instance.PetAnimationHandler.PlayAnimOneShot(AnimationSequences.WinSequence, null, false);
	}

	public void OnEvolve(Action callBack)
	{
		StartCoroutine(EvolutionAnim(callBack));
	}
}

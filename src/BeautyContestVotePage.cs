/*
 * Runs a two-pet voting screen. It fetches a pair of candidates from DofusPetsApi and shows them
 * in two views. On a vote it posts the choice, rewards a vote for the higher-Elo pet, spends one
 * of the user's votes and fetches the next pair. Votes refill once per calendar day after a
 * time-cheat check, or on demand for kamas, gems or a rewarded ad. Each paid and ad refill can be
 * used three times a day, tracked as flags in User.Instance.BeautyContestVoteBonusMask, which the
 * daily reset clears.
 */
using System;
using System.Collections.Generic;
using Pelnerix.OMG.Audio;
using CodeStage.AntiCheat.Detectors;
using Com.Pelnerix.Dofuspets.Swagger.Api;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BeautyContestVotePage : MonoBehaviour
{
    public BeautyContestPetView BeautyContextPetViewLeft;
    public BeautyContestPetView BeautyContextPetViewRight;

    public GameObject KamaKollectFx;

    public Text VoteCountText;

    public Text FreeVoteInText;

    public GameObject VoteRefillParent;

    public Button VoteRefillKamas;

    public Button VoteRefillGems;

    public Button VoteRefillAd;

    public Button VoteLeft;

    public Button VoteRight;

    /// <summary>
    /// Set once a pair has arrived. OnEnable checks it, so showing the page again keeps the current
    /// pair instead of requesting a new one.
    /// </summary>
    private bool _pairLoaded;

    /// <summary>
    /// The spinner shown during a pair or vote request. VoteFor treats a live canvas as a request
    /// in flight. Once destroyed, Unity's overloaded null comparison reports it as null.
    /// </summary>
    private GameObject _loadingCanvas;
    /// <summary>
    /// The two candidates of the current pair. Index 0 is shown on the left and 1 on the right, and
    /// both Uids are sent with every vote.
    /// </summary>
    private List<BeautyContestCandidate> _pair;
    /// <summary>
    /// The pair member with the higher Elo. Choosing it counts as a good vote.
    /// </summary>
    private BeautyContestCandidate _bestCandidate;
    /// <summary>
    /// True while a rewarded video has been requested, so RefillWithAd ignores further taps.
    /// </summary>
    private bool _displayingAd;

    #region InitTest

    /// <summary>
    /// Fixed sample pets that InitTest puts into the two views in place of a server pair.
    /// </summary>
    private readonly BeautyContestPet _beautyContestPetTest1 = new BeautyContestPet
    {
        Creation = new Creation
        {
            Breed = 0,
            Name = "Test1"
        },
        Evolution = new Evolution
        {
            Age = 2,
            Type = 3,
        },
        Decoration = new Com.Pelnerix.Dofuspets.Swagger.Model.Decoration
        {
            BottomLeft = 504,
            BottomRight = 505,
            TopLeft = 532,
            TopRight = 533,
        },
        Customization = new Customization
        {
            Background = 1000 + 8,
            Accessory = 100 + 26,
            Hat = 100 + 55,
            PooItemId = 500 + 44
        },
        AnimationIndex = 3,
        AnimationFrame = 15,
        Poos = new List<Poo> { new Poo { X = 1.88f, Y = 1.2f }, new Poo { X = 0.06f, Y = 1.6f } },
    };

    private readonly BeautyContestPet _beautyContestPetTest2 = new BeautyContestPet
    {
        Creation = new Creation
        {
            Breed = 3,
            Name = "Test2"
        },
        Evolution = new Evolution
        {
            Age = 2,
            Type = 6,
        },
        Decoration = new Com.Pelnerix.Dofuspets.Swagger.Model.Decoration
        {
            BottomLeft = 502,
            BottomRight = 506,
            TopLeft = null,
            TopRight = 533,
        },
        Customization = new Customization
        {
            Background = 1000 + 3,
            Accessory = 100 + 29,
            Hat = 100 + 59,
            PooItemId = 500 + 43
        },
        AnimationIndex = 4,
        AnimationFrame = 15,
        Poos = new List<Poo> { new Poo { X = 0.88f, Y = 1.4f }, new Poo { X = -0.16f, Y = 1.8f } },
    };

    #endregion

    /// <summary>
    /// Wires the buttons, runs the daily reset check and draws the current count. InvokeRepeating
    /// then calls UpdateTimer every second, finding it by its name string, so renaming that method
    /// breaks the timer.
    /// </summary>
    private void Start()
    {
        VoteLeft.onClick.AddListener(VoteForLeft);
        VoteRight.onClick.AddListener(VoteForRight);
        VoteRefillKamas.onClick.AddListener(RefillWithKamas);
        VoteRefillGems.onClick.AddListener(RefillWithGems);
        VoteRefillAd.onClick.AddListener(RefillWithAd);

        CheckVoteCountDates();

        OnVoteCountUpdate();

        InvokeRepeating("UpdateTimer", 0f, 1f);
    }

    /// <summary>
    /// Daily reset, run when the time-cheat check ends. A reported cheat changes nothing, and
    /// neither does a failed check, whose handler passes true. Otherwise a start date of yesterday
    /// 00:00 against today 00:00 sets the date to today, clears every refill flag and gives a full
    /// vote count.
    /// </summary>
    private void TimeCheatingCallBack(bool cheat)
    {
        if (cheat)
            return;

        // The time of day is dropped, so the comparison works per local calendar day.
        var now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        if (User.Instance.BeautyContestVoteStartDate < now)
        {
            User.Instance.BeautyContestVoteStartDate = now;
            User.Instance.BeautyContestVoteBonusMask = 0;
            RefillVoteCount();
            OnVoteCountUpdate();
        }
    }

    /// <summary>
    /// Starts a forced TimeCheatingDetector check. While one is already running this returns at
    /// once, and that check's callback does the reset instead.
    /// </summary>
    private void CheckVoteCountDates()
    {
        if (TimeCheatingDetector.Instance.IsCheckingForCheat)
            return;

        TimeCheatingDetector.Instance.ForceCheck(TimeCheatingCallBack, () => TimeCheatingCallBack(true));
    }

    /// <summary>
    /// Sets the count to the configured maximum rather than adding to it. It saves the account and
    /// clears _displayingAd so another ad can be requested.
    /// </summary>
    private void RefillVoteCount()
    {
        _displayingAd = false;
        User.Instance.BeautyContestVoteCount = PetSettingsHandler.Instance.PetSettings.BeautyContestVoteCount;
        SaveManager.Instance.SaveAccount();
        OnVoteCountUpdate();
    }

    private void OnEnable()
    {
        if (!_pairLoaded)
            AskForPair();
    }

    /// <summary>
    /// Shows the loading canvas and requests a new pair. The success handler reads result[0] and
    /// result[1], so it expects at least two entries.
    /// </summary>
    private void AskForPair()
    {
        _loadingCanvas = Instantiate(GameHandler.Instance.GenericLoadingCanvas);
        DofusPetsApi.Instance.BeautyContestPair()
            .OnSuccess(result =>
            {
                Debug.LogWarning("Pair recieved");
                BeautyContextPetViewLeft.InitPet(result[0].Pet);
                BeautyContextPetViewRight.InitPet(result[1].Pet);
                _pair = result;
                // Only a strictly higher Elo picks index 0, so a tie makes the right pet the best
                // candidate.
                _bestCandidate = _pair[0].Elo > _pair[1].Elo ? _pair[0] : _pair[1];
                Destroy(_loadingCanvas);
                _pairLoaded = true;
            })
            .OnError(ErrorPair)
            .Call();
    }

    /// <summary>
    /// Removes the spinner and shows a translated message. _pair and _pairLoaded keep their values,
    /// so if no pair has ever arrived, the next OnEnable asks again.
    /// </summary>
    private void ErrorPair(ApiException e)
    {
        Debug.LogWarning("Unable to create BeautyContestCandidate : " + e.ErrorCode + " > " + e.ErrorContent);

        Destroy(_loadingCanvas);

        var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        box.Message.text = TranslationBase.Instance.GetTranslationFor("BeautyContestNotEnoughCandidates");
        box.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
        box.ScrollIn();
    }

    /// <summary>
    /// At zero votes, both vote buttons are disabled, the count label is hidden and the refill
    /// panel is shown. Above zero, it is the other way round. The refill buttons are refreshed on
    /// every call.
    /// </summary>
    private void OnVoteCountUpdate()
    {
        var voteCount = User.Instance.BeautyContestVoteCount;
        VoteLeft.interactable = voteCount > 0;
        VoteRight.interactable = voteCount > 0;

        VoteRefillParent.SetActive(voteCount == 0);

        VoteCountText.gameObject.SetActive(voteCount > 0);
        VoteCountText.text = "Votes restants : " + voteCount;

        UpdateVoteBonusButtons();
    }

    /// <summary>
    /// Runs every second to show the countdown to the next free refill. It shows nothing while the
    /// count is full and no start date has ever been stored.
    /// </summary>
    private void UpdateTimer()
    {
        FreeVoteInText.text = string.Empty;

        if (User.Instance.BeautyContestVoteCount == PetSettingsHandler.Instance.PetSettings.BeautyContestVoteCount &&
            User.Instance.BeautyContestVoteStartDate == default(DateTime))
            return;

        // Time left until the start date plus one day. For example, start 00:00 and now 21:30:15
        // gives 02:29:45. Once it goes negative, the Math.Max calls show 00:00:00.
        var timeSpan = User.Instance.BeautyContestVoteStartDate.AddDays(1) - DateTime.Now;
        // Once the refill time has passed, the date check runs again and refills the votes.
        if (timeSpan <= TimeSpan.Zero)
            CheckVoteCountDates();

        FreeVoteInText.text = "Votes gratuits dans : " + string.Format("{0:00}:{1:00}:{2:00}", Math.Max(0, timeSpan.Hours), Math.Max(0, timeSpan.Minutes), Math.Max(0, timeSpan.Seconds));
    }


    private void InitTest()
    {
        BeautyContextPetViewLeft.InitPet(_beautyContestPetTest1);
        BeautyContextPetViewRight.InitPet(_beautyContestPetTest2);
    }

    public void VoteForLeft()
    {
        // No pair has been received yet (its request failed): nothing to vote for.
        if (_pair != null)
            VoteFor(_pair[0], BeautyContextPetViewLeft);
    }

    public void VoteForRight()
    {
        if (_pair != null)
            VoteFor(_pair[1], BeautyContextPetViewRight);
    }

    private void UpdateVoteBonusButtons()
    {
        var kamasCount = GetCurrentKamasCount();
        // int.MaxValue means all three kamas refills are used today. The button is then disabled
        // and shows the last price, 5000.
        VoteRefillKamas.interactable = kamasCount != int.MaxValue && User.Instance.Gold >= kamasCount;
        VoteRefillKamas.GetComponentInChildren<Text>().text = (kamasCount != int.MaxValue) ? kamasCount.ToString() : 5000.ToString();

        var gemCount = GetCurrentGemCount();
        // Same rule for gems. When all three gem refills are used, the button is disabled and
        // shows 20.
        VoteRefillGems.interactable = gemCount != int.MaxValue && User.Instance.Gems >= gemCount;
        VoteRefillGems.GetComponentInChildren<Text>().text = (gemCount != int.MaxValue) ? gemCount.ToString() : 20.ToString();

        //On utilise exactement la même logique pour afficher le boutton AD, que pour donner les votes.
        VoteRefillAd.interactable = GetCurrentAdStatus() && AdManager.Instance.IsAdAvailable();
    }

    /// <summary>
    /// The first call only reads the price. The second call, with update true, also sets that
    /// tier's flag, so the check and the charge use the same tier. When every tier is used the
    /// price is int.MaxValue, and the Gold check returns for any smaller balance.
    /// </summary>
    public void RefillWithKamas()
    {
        var kamasCount = GetCurrentKamasCount();
        if (User.Instance.Gold < kamasCount)
            return;

        User.Instance.Gold -= GetCurrentKamasCount(true);

        RefillVoteCount();
    }

    /// <summary>
    /// Price of the next kamas refill today, taken from the first unset flag among 1, 2 and 3:
    /// 1000, then 2000, then 5000, then int.MaxValue once all are set. With update true, the chosen
    /// flag is set. For example, a mask with only flag 1 set gives 2000 and, when updating, sets
    /// flag 2.
    /// </summary>
    private int GetCurrentKamasCount(bool update = false)
    {
        var count = 0;
        if (!FlagsHelper.IsSet(User.Instance.BeautyContestVoteBonusMask, 1)) //Kamas Flag0
        {
            if (update)
            {
                FlagsHelper.Set(ref User.Instance.BeautyContestVoteBonusMask, 1);
            }
            count = 1000;
        }
        else if (!FlagsHelper.IsSet(User.Instance.BeautyContestVoteBonusMask, 2)) //Kamas Flag1
        {
            if (update)
            {
                FlagsHelper.Set(ref User.Instance.BeautyContestVoteBonusMask, 2);
            }
            count = 2000;
        }
        else if (!FlagsHelper.IsSet(User.Instance.BeautyContestVoteBonusMask, 3)) //Kamas Flag2
        {
            if (update)
            {
                FlagsHelper.Set(ref User.Instance.BeautyContestVoteBonusMask, 3);
            }
            count = 5000;
        }
        else
        {
            count = int.MaxValue;
        }

        return count;
    }

    /// <summary>
    /// Same scheme as the kamas price on flags 7, 8 and 9, giving 5, then 10, then 20 gems, then
    /// int.MaxValue.
    /// </summary>
    private int GetCurrentGemCount(bool update = false)
    {
        var count = 0;
        if (!FlagsHelper.IsSet(User.Instance.BeautyContestVoteBonusMask, 7)) //Gems Flag0
        {
            if (update)
            {
                FlagsHelper.Set(ref User.Instance.BeautyContestVoteBonusMask, 7);
            }
            count = 5;
        }
        else if (!FlagsHelper.IsSet(User.Instance.BeautyContestVoteBonusMask, 8)) //Gems Flag1
        {
            if (update)
            {
                FlagsHelper.Set(ref User.Instance.BeautyContestVoteBonusMask, 8);
            }
            count = 10;
        }
        else if (!FlagsHelper.IsSet(User.Instance.BeautyContestVoteBonusMask, 9)) //Gems Flag2
        {
            if (update)
            {
                FlagsHelper.Set(ref User.Instance.BeautyContestVoteBonusMask, 9);
            }
            count = 20;
        }
        else
        {
            count = int.MaxValue;
        }

        return count;
    }

    /// <summary>
    /// True while one of today's three ad refills is left, checking flags 4, 5 and 6 in order. With
    /// update true, it sets the first unset one. Once all three are set it returns false, which
    /// disables the ad button.
    /// </summary>
    private bool GetCurrentAdStatus(bool update = false)
    {
        if (!FlagsHelper.IsSet(User.Instance.BeautyContestVoteBonusMask, 4)) //AD Sans aucun flags
        {
            if (update)
            {
                FlagsHelper.Set(ref User.Instance.BeautyContestVoteBonusMask, 4);
            }
            return true;
        }

        if (!FlagsHelper.IsSet(User.Instance.BeautyContestVoteBonusMask, 5)) //AD Flag0
        {
            if (update)
            {
                FlagsHelper.Set(ref User.Instance.BeautyContestVoteBonusMask, 5);
            }
            return true;
        }
        else if (!FlagsHelper.IsSet(User.Instance.BeautyContestVoteBonusMask, 6)) //AD Flag1 Avec le Flag0 Setter
        {
            if (update)
            {
                FlagsHelper.Set(ref User.Instance.BeautyContestVoteBonusMask, 6);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same read-then-charge order as RefillWithKamas, but against Gems.
    /// </summary>
    public void RefillWithGems()
    {
        var gemCount = GetCurrentGemCount();
        if (User.Instance.Gems < gemCount)
            return;

        User.Instance.Gems -= GetCurrentGemCount(true);

        RefillVoteCount();
    }

    public void RefillWithAd()
    {
        // Returns when no ad is ready or one is already being shown.
        if (!AdManager.Instance.IsAdAvailable() || _displayingAd)
            return;

        // Blocks repeated taps while the video is up. It is cleared in RefillVoteCount, or when
        // the video fails.
        _displayingAd = true;
        // The ad use is recorded once the video has rewarded the player.
        if (!GetCurrentAdStatus())
        {
            return;
        }

        AdManager.Instance.ShowRewardedVideo(p =>
        {
            GetCurrentAdStatus(true);
            RefillVoteCount();
        }, () => _displayingAd = false, null);
    }

    /// <summary>
    /// Sends both Uids of the pair plus the chosen one. A good vote plays a coin sound, adds 5 gold
    /// and spawns five kama effects at the voted view. Any other vote sets the
    /// BeautyContestGoodVote achievement value back to 0.
    /// </summary>
    private void VoteFor(BeautyContestCandidate beautyContestCandidate, BeautyContestPetView votedView)
    {
        // A canvas still present means a pair or vote request is in flight, so the tap is ignored.
        if (_loadingCanvas != null)
            return;

        _loadingCanvas = Instantiate(GameHandler.Instance.GenericLoadingCanvas);
        DofusPetsApi.Instance.BeautyContestVote(_pair[0].Uid, _pair[1].Uid, beautyContestCandidate.Uid)
            .OnSuccess(() =>
            {
                Destroy(_loadingCanvas);

                AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.BeautyContestVote, 1);
                // Compared by reference. _bestCandidate is one of the two _pair objects, so this
                // matches exactly when the higher-Elo entry was chosen.
                if (ReferenceEquals(beautyContestCandidate, _bestCandidate))
                {
                    AudioManager.Play("event:/GAME/Arcanoid/GAM_Arcanoid_Coin");
                    AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.BeautyContestGoodVote, 1);
                    User.Instance.Gold += 5;

                    for (var i = 0; i < 5; i++)
                        Instantiate(KamaKollectFx, votedView.transform.position, Quaternion.identity);
                }
                else
                {
                    AchievementManager.Instance.SetAchievementValue(AchievementEvent.BeautyContestGoodVote, 0);
                }

                // A vote is spent only after the server accepts it, and the next pair is requested
                // only then.
                User.Instance.BeautyContestVoteCount--;
                SaveManager.Instance.SaveAccount();
                OnVoteCountUpdate();

                AskForPair();
            })
            .OnError(e =>
            {
                // On failure the same pair stays shown and no vote is spent.
                Debug.LogWarning("Unable to vote : " + e.ErrorCode + " > " + e.ErrorContent);

                Destroy(_loadingCanvas);

                var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
                box.Message.text = TranslationBase.Instance.GetTranslationFor("BeautyContestNotEnoughCandidates");
                box.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
                box.ScrollIn();
            })
            .Call();
    }
}

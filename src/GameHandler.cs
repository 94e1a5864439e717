/*
 * Runs as the single persistent game controller. It holds lazily loaded dialog prefabs and pet
 * sprites, the current mini game context, and the PetDataController shared with registered
 * listeners. Application pause, resume and quit drive game sessions, notifications and pet saving.
 * Scene loads, tracked by build index, decide when the pet is saved and when a queued coroutine
 * runs on return to the main scene. It also handles pet death with an optional paid revival, pet
 * deletion through the server, and mini game selection with achievement setup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using IO.Swagger.Client;
using JetBrains.Annotations;
using Pelnerix.OMG.Audio;
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;
using RestSharp;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameHandler : MonoBehaviour
{
    public static GameHandler Instance;

    [SerializeField]
    public DelayedAsset TooltipPrefabReference;

    /// <summary>
    /// Each prefab property calls Load on its DelayedAsset at every read and takes the component
    /// from the resulting GameObject. The face properties cast the loaded asset to Sprite instead.
    /// </summary>
    public UiItemTooltip TooltipPrefab
    {
        get { return ((GameObject)TooltipPrefabReference.Load()).GetComponent<UiItemTooltip>(); }
    }

    [SerializeField]
    public DelayedAsset ShopPrefabReference;

    public ShopDialog ShopPrefab
    {
        get { return ((GameObject)ShopPrefabReference.Load()).GetComponent<ShopDialog>(); }
    }

    [SerializeField]
    public DelayedAsset GiftListPrefabReference;

    public GiftListDialog GiftListPrefab
    {
        get { return ((GameObject)GiftListPrefabReference.Load()).GetComponent<GiftListDialog>(); }
    }

    [SerializeField]
    public DelayedAsset NewsPrefabReference;

    public UiNewsOffersController NewsPrefab
    {
        get { return ((GameObject)NewsPrefabReference.Load()).GetComponent<UiNewsOffersController>(); }
    }

    [SerializeField]
    public DelayedAsset VersusPrefabReference;

    public VersusDialog VersusPrefab
    {
        get { return ((GameObject)VersusPrefabReference.Load()).GetComponent<VersusDialog>(); }
    }

    [SerializeField]
    public DelayedAsset FriendsPrefabReference;

    public FriendsDialog FriendsPrefab
    {
        get { return ((GameObject)FriendsPrefabReference.Load()).GetComponent<FriendsDialog>(); }
    }

    [SerializeField]
    public DelayedAsset FaceTofuReference;

    public Sprite FaceTofuPrefab
    {
        get { return (Sprite)FaceTofuReference.Load(); }
    }

    [SerializeField]
    public DelayedAsset FaceChachaReference;

    public Sprite FaceChachaPrefab
    {
        get { return (Sprite)FaceChachaReference.Load(); }
    }

    [SerializeField]
    public DelayedAsset FaceBoonReference;

    public Sprite FaceBoonPrefab
    {
        get { return (Sprite)FaceBoonReference.Load(); }
    }

    public Sprite IconTofuBaby;
    public Sprite IconTofuBonta;
    public Sprite IconTofuBrakmar;
    public Sprite IconTofuCharming;
    public Sprite IconTofuDirty;
    public Sprite IconTofuFat;
    public Sprite IconTofuNormal;
    public Sprite IconCatBaby;
    public Sprite IconCatBonta;
    public Sprite IconCatBrakmar;
    public Sprite IconCatCharming;
    public Sprite IconCatDirty;
    public Sprite IconCatFat;
    public Sprite IconCatNormal;
    public Sprite IconBoonBaby;
    public Sprite IconBoonBonta;
    public Sprite IconBoonBrakmar;
    public Sprite IconBoonCharming;
    public Sprite IconBoonDirty;
    public Sprite IconBoonFat;
    public Sprite IconBoonNormal;
    public Sprite IconDragonBaby;
    public Sprite IconDragonBonta;
    public Sprite IconDragonBrakmar;
    public Sprite IconDragonCharming;
    public Sprite IconDragonDirty;
    public Sprite IconDragonFat;
    public Sprite IconDragonNormal;
    public Sprite EvoNoneSprite;
    public Sprite MedalWin;
    public Sprite MedalLose;

    [SerializeField]
    public DelayedAsset PromoGiftPrefabReference;

    public PromotionalGiftDialog PromoGiftPrefab
    {
        get { return ((GameObject)PromoGiftPrefabReference.Load()).GetComponent<PromotionalGiftDialog>(); }
    }

    public GameObject GenericLoadingCanvas;

    /// <summary>
    /// Set in SelectMiniGame from the save id of the selected mini game view.
    /// </summary>
    [HideInInspector]
    public int CurrentMiniGameId;

    [HideInInspector]
    public int MiniGameLevel;

    /// <summary>
    /// Non-null while a mini game runs. It is cleared when the main scene loads and checked on
    /// resume to skip the pet reload.
    /// </summary>
    [HideInInspector]
    public CommonMiniGameHandler CurrentMiniGameHandler;

    [HideInInspector, CanBeNull]
    public MiniGameVersusInfo MiniGameVersusInfo;

    [HideInInspector, CanBeNull]
    public FriendVisitInfo FriendVisit;

    /// <summary>
    /// Started as a coroutine each time the main scene loads while this is set.
    /// </summary>
    [HideInInspector]
    public IEnumerator ActionAtStart;

    [HideInInspector]
    public bool NewPet;

    [HideInInspector]
    public bool ApplicationClosing;

    [SerializeField]
    public DelayedAsset WebViewPrefabReference;

    public GameObject WebViewPrefab
    {
        get { return (GameObject) WebViewPrefabReference.Load(); }
    }

    /// <summary>
    /// Starts at int.MaxValue, so no scene counts as main until a scene named "main" loads.
    /// </summary>
    private int _mainLevelIndex = int.MaxValue;
    private int _currentLevel;
    /// <summary>
    /// Listeners waiting for pet data. SetPetData plugs them in and empties the list.
    /// </summary>
    private readonly List<PetDataListener> _petDataListeners = new List<PetDataListener>();
    public readonly PetDataController PetDataController = new PetDataController();

    private EventInstance _mutePetSnapshot;

    void Awake()
    {
        Debug.Log("Time scale = "+Time.timeScale);
        // Any time scale left from before, logged above, is reset to normal speed.
        Time.timeScale = 1;
        // These AotHelper calls reference generic list and dictionary types so Json.NET can build
        // them on ahead-of-time compiled platforms. They run even in an instance that then
        // destroys itself.
        AotHelper.EnsureList<string>();
        AotHelper.EnsureList<Com.Pelnerix.Dofuspets.Swagger.Model.Poo>();
        AotHelper.EnsureList<int?>();
        AotHelper.EnsureList<int>();
        AotHelper.EnsureList<long?>();
        AotHelper.EnsureList<long>();
        AotHelper.EnsureDictionary<string, int?>();
        AotHelper.EnsureDictionary<string, int>();
        AotHelper.EnsureDictionary<string, string>();
        AotHelper.EnsureDictionary<string, FileParameter>();
        AotHelper.EnsureDictionary<string, Com.Pelnerix.Dofuspets.Swagger.Model.Game>();
        if (Instance != null)
        {
            // A duplicate is destroyed at once, before it can register the scene callback.
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;

        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded += OnLevelLoaded;
    }

    private void OnApplicationPause(bool pause)
    {
        Debug.Log("Application pause : " + pause);
        IronSource.Agent.onApplicationPause(pause);
        // Pausing ends the API game session and resuming starts a new one, before the pause or
        // resume work below.
        if (pause)
        {
            PelnerixApi.Instance.EndGameSession();
        }
        else
        {
            PelnerixApi.Instance.StartGameSession();
        }

        if (pause)
        {
            OnPause();
        }
        else
        {
            OnUnPause();
        }
    }

    /// <summary>
    /// Flushes preferences, schedules notifications from the current state and saves the pet.
    /// </summary>
    static void OnPause()
    {
        PlayerPrefs.Save();
        NotificationManager.CalculateAndPushNotifications();
        SaveManager.Instance.SavePet();
    }

    void OnUnPause()
    {
        // During a mini game the resume stops here, so notifications and the pet stay as they are.
        if (CurrentMiniGameHandler != null) //minigame
        {
            return;
        }
        Debug.LogError("Unpausing and reloading");
        NotificationManager.CancelNotifications();
        PetReloader.ReloadPet();
    }

    void OnApplicationQuit()
    {
        // Marks the closing state before ending the session and signing off, then schedules
        // notifications and saves the pet as a pause does.
        ApplicationClosing = true;
        Debug.Log("Application quit " + PetDataController);
        PelnerixApi.Instance.EndGameSession();
        PelnerixApi.Instance.SignOff();
        NotificationManager.CalculateAndPushNotifications();
        SaveManager.Instance.SavePet();
    }

    public void AddPetDataListener(PetDataListener petDataListener)
    {
        if (_petDataListeners.Contains(petDataListener))
        {
            return;
        }
        // If pet data is already loaded, the listener is plugged in at once and not stored.
        // Otherwise it waits in the list for SetPetData.
        if (PetDataController != null && PetDataController.PetData != null)
        {
            petDataListener.PlugToData(PetDataController);
        }
        else
        {
            _petDataListeners.Add(petDataListener);
        }
    }

    public void RemovePetDataListener(PetDataListener petDataListener)
    { 
        _petDataListeners.Remove(petDataListener);
    }

    public void SetPetData(PetData petData)
    {
        Debug.Log("Pet loaded = " + petData);
        PetDataController.PetData = petData;
        // Mini games and visit creeps are loaded for the new pet before any waiting listener is
        // plugged in.
        User.Instance.LoadMiniGames();
        User.Instance.InitVisitCreeps();
        // Each PlugToData removes its listener from the list, so the plugging runs over a copy.
        _petDataListeners.ToList().ForEach(l => l.PlugToData(PetDataController));
        _petDataListeners.Clear();
    }

    void OnLevelLoaded(Scene scene, LoadSceneMode mode)
    {
        // Build indexes drive this logic. Example: with main at index 2, going from 2 to 5 saves
        // the pet. Going from 2 to 1, or any load before main was seen, only logs.
        int previousLevel = _currentLevel;

        _currentLevel = scene.buildIndex;

        if ("main".Equals(scene.name))
        {
            _mainLevelIndex = scene.buildIndex;
        }
        Debug.Log("Loading scene : " + scene.name + " CURENT THREAD ID = "+System.Threading.Thread.CurrentThread.ManagedThreadId);
        if (_currentLevel != _mainLevelIndex)
        {
            if (previousLevel == _mainLevelIndex && _currentLevel > _mainLevelIndex)
            {
                Debug.Log("Scene after than main loaded, saving...");
                SaveManager.Instance.SavePet();
            }
            Debug.Log("Scene other than main loaded");
            return;
        }
        // Back in main no mini game is running, so the handler reference is cleared before the
        // start action runs.
        CurrentMiniGameHandler = null;
        if (ActionAtStart != null)
        {
            StartCoroutine(ActionAtStart);
        }
    }

    public void ApplyPetDeath()
    {
        // At Age 4 the pet is deleted without a dialog. At any other age the death is reported and
        // a choice is offered.
        if (PetDataController.PetData.Age != 4)
        {
            DataAnalyzeManager.Instance.Send(new StepPetLife
            {
                Time = System.DateTime.UtcNow,
                Status = StepPetLife.PetStatus.Dead.ToString(),
                Death = StepPetLife.PetDeath.No.ToString()
            });
            // Revival costs 5 gems times (|Age| + 1). For example, Age 2 costs 5 * 3 = 15, and Age
            // -1 costs 10 because of Abs.
            int phenixPrice = 5 * (Mathf.Abs(PetDataController.Age) + 1);
            bool havePhoenixPrice = phenixPrice <= User.Instance.Gems;
            UiMessageBoxController dialog = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            string petName = PetDataController.Name;
            dialog.Message.text = TranslationBase.Instance.GetTranslationFor("PET_DEAD_START",petName) + (havePhoenixPrice ? TranslationBase.Instance.GetTranslationFor("PET_DEAD_END_PHOENIX",phenixPrice.ToString()) : TranslationBase.Instance.GetTranslationFor("PET_DEAD_END"));
            if (havePhoenixPrice)
            {
                dialog.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"), () =>
                {
                    // Does nothing if the pet is no longer dead when the button is pressed, so
                    // gems are not taken twice.
                    if (!Pet.Instance.PetDead)
                    {
                        return;
                    }
                    User.Instance.Gems -= phenixPrice;
                    // Health returns to the default maximum. Account and pet are saved right away,
                    // so the gem spend and the revival persist together.
                    PetDataController.Health = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
                    Pet.Instance.PetDead = false;
                    SaveManager.Instance.SaveAccount();
                    SaveManager.Instance.SavePet();

                });
                // Declining the revival, or lacking the gems for it, deletes the pet.
                dialog.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"), DeletePet);
            }
            else
            {
                dialog.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"), DeletePet);
            }
            dialog.ScrollIn();
        }
        else
        {
            DeletePet();
        }
    }

    void DeletePet()
    {
        // Removes the local pet save, then picks the next scene: egg creation when tutorial 0 is
        // done, otherwise the tutorial.
        LocalSaveManager.DeletePetSave();
        string sceneToLoad = User.Instance.IsTutorialDone(0) ? "Scenes/EggCreation" : "Scenes/Tutorial";
        PetData petData = PetDataController.PetData;
        // Success and error handlers are attached before Call. On success the pet data is cleared
        // and the next scene loads with NewPet set.
        DofusPetsApi.Instance.MenkoiDelete(petData.ToNetwork()).OnSuccess(() =>
        {
            {
                PetDataController.PetData = null;
                // Main runs on while it fades out: the deleted pet's timers and wishes stop here.
                Pet.Instance.CancelInvoke();
                Pet.Instance.enabled = false;
                NewPet = true;
                SceneHandler.Load(sceneToLoad);
            }
        }).OnError((e) =>
        {
            UiMessageBoxController dialog = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            // The error text depends on whether the API reports a connection.
            string messageId = DofusPetsApi.Instance.Connected ? "DeleteGardenPetError" : "VerifyConnection";
            dialog.Message.text = TranslationBase.Instance.GetTranslationFor(messageId);
            dialog.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"), null);
            dialog.ScrollIn();
        })
            .Call();
    }

    public void SelectMiniGame(int gameId, int level)
    {

        AudioManager.Play("event:/GUI/GUI_MenuStart");
        // Freezes pet desires for this game before the scene load is requested.
        PetDesireManager.Instance.Freeze(gameId);


        MiniGameLevel = level;
        MiniGameView miniGameView = MiniGameLibrary.Instance.GetMiniGameView(gameId);

        // Versus matches turn off the view's achievements; solo play turns them on.
        if (MiniGameVersusInfo != null)
        {
            miniGameView.DisactivateAchievements();
        }
        else
        {
            miniGameView.ActivateAchievements();
        }

        SceneHandler.Load(miniGameView.SceneName);

        // After the scene load is requested, the mini game id is stored. The current values of
        // this game's achievements are recorded, readable through GetSavedAchievementValue until
        // ClearHistory.
        CurrentMiniGameId = miniGameView.Save.Id;
        AchievementManager.Instance.BuildAchievementValuesHistory(miniGameView.Save.CurrentAchievements);
    }

    public void OnMiniGameContext(bool activate)
    {
        if (activate)
        {
            // The snapshot that mutes pet voices starts only once; activating again while it runs
            // does nothing.
            if (_mutePetSnapshot == null)
            {
                _mutePetSnapshot = AudioManager.Get().PlaySnapshot("Without_Voice_Pets");
            }
            return;
        }
        // Deactivating stops the snapshot and clears the handle, so the next activation can start
        // it again.
        if (_mutePetSnapshot != null)
        {
            AudioManager.Get().StopSnapshot(_mutePetSnapshot);
            _mutePetSnapshot = null;

        }
    }
}

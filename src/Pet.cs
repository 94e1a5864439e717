using System;
using System.Collections;
using System.Collections.Generic;
using Pelnerix.OMG.Audio;
using DG.Tweening;
using GooglePlayGames;
using Com.Pelnerix.Swf;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Pet : MonoBehaviour, PetDataListener
{
    private enum AngryEvolutionType
    {
        None,
        Bontarian,
        Brakmarian
    }

    public delegate void OnPetSleepHandler(bool sleep);

    private const float DeltaUpdateGauges = 10f;

    private const float DeltaUpdateCaress = 10f;

    public static Pet Instance;

    public Canvas DecorationCanvas;

    public InGameUIController InGameUiController;

    public PetAnimationHandler PetAnimationHandler;

    public Dream PetDream;

    private bool _caress;

    private Sequence _jumpSequence;

    private CharacFeedbackManager _characFeedbackManager;

    public Text LblDebug;

    private PooManager _pooManager;

    public bool PetDead;

    private float _dreamDuration = 5f;

    private float _desireDuration = 10f;

    private const float DreamMinDuration = 5f;

    private const float DreamMaxDuration = 30f;

    private const float DesireMinDuration = 30f;

    private const float DesireMaxDuration = 120f;

    private bool _mAwakePopup;

    private bool _mFrozenPopup;

    private PetDataController _petDataController;

    private bool _mWaitForEvolution;

    public event OnPetSleepHandler OnPetSleepEvent;

    public PooManager PooManager
    {
        get
        {
            return _pooManager ?? (_pooManager = GetComponent<PooManager>());
        }
    }

    /// <summary>
    /// Awake registers this pet as a listener and this call unregisters it, so only the first
    /// controller given is kept.
    /// </summary>
    public void PlugToData(PetDataController dataController)
    {
        _petDataController = dataController;
        GameHandler.Instance.RemovePetDataListener(this);
    }

    /// <summary>
    /// Unhappiness only hurts health once happiness is at or below zero and it drops by at least 1
    /// in one update. Each such drop costs 1 health.
    /// </summary>
    private static void OnHappinessUpdate(PetDataController value, float delta)
    {
        if (value.Happiness <= 0f && delta <= -1f)
        {
            value.Health--;
        }
    }

    private void OnDestroy()
    {
        if (_petDataController != null)
        {
            _petDataController.OnHappinessUpdate -= OnHappinessUpdate;
        }
    }

    /// <summary>
    /// Unity's null check treats a destroyed earlier pet as null, so only a live duplicate destroys
    /// itself. A duplicate returns before it registers as a data listener.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            UnityEngine.Object.Destroy(base.gameObject);
            return;
        }
        Instance = this;
        GameHandler.Instance.AddPetDataListener(this);
    }

    private void Start()
    {
        SaveManager.Instance.SaveEnabled = true;
        Achievement achievement = AchievementManager.Instance.GetAchievement(5000);
        if (achievement != null && !achievement.IsFinished())
        {
            // Sent only while achievement 5000 is still unfinished, and before FirstPet is set
            // below.
            com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN_FIRST_PET");
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }
        AchievementManager.Instance.SetAchievementValue(AchievementEvent.FirstPet, 1);
        PlayGamesPlatform.Instance.IncrementAchievement("PLAY_GAMES_ACHIEVEMENT_ID_FIRST_PET", 1, null);
        UpdateUi();
        if (GameHandler.Instance.NewPet)
        {
            GameHandler.Instance.NewPet = false;
        }
        else
        {
            PetReloader.ReloadPet();
        }
        // Subscribed here and removed in OnDestroy. _petDataController must already be plugged by
        // the time Start runs.
        _petDataController.OnHappinessUpdate += OnHappinessUpdate;
        PetGestures.Instance.Activate(true);
        AnimationSequenceData jumpAnimation = AnimationSequences.TouchSequence;
        Vector3 worldPos = base.transform.position;
        // Built once, paused and never auto-killed, so OnJump can restart it as often as needed.
        // The animation starts at 0 s and the hop 0.2 s later, landing back on the position taken
        // at Start.
        _jumpSequence = DOTween.Sequence().InsertCallback(0f, delegate
        {
            PetAnimationHandler.PlayAnimOneShot(jumpAnimation, null, true);
        }).Insert(0.2f, base.transform.DOJump(worldPos, 1f, 1, 0.5f)).Pause().SetAutoKill(false);
        // The 0, 1 and 2 second delays stagger the three 10 second loops. The 10 passed to each
        // gauge update matches that interval.
        InvokeRepeating("UpdateGauges", 0f, DeltaUpdateGauges);
        InvokeRepeating("UpdateCaress", 1f, DeltaUpdateCaress);
        InvokeRepeating("CheckStatus", 2f, 10f);
        InvokeRepeating("UpdateUi", 1f, 1f);
        InvokeRepeating("UpdatePetRefusals", 1f, 1f);
        PetAnimationHandler.UpdateStaticAnim();
        PetAnimationHandler.ResetStaticAnim();
        if (_petDataController.IsSick())
        {
            // After the 2 second wait, the saved sickness is applied only if SicknessStatus still
            // shows none (-1).
            StartCoroutine(InitSickness(_petDataController.GetSickStateId()));
        }
        InGameUiController.CheckFrostEffect(0.5f);
        // A health check at start lets a pet reloaded at zero health die without waiting for a
        // gauge tick.
        _petDataController.UpdateHealth(0f);
        if (_petDataController.Health <= 0f)
        {
            OnPetDead();
        }
    }

    public void EquipSkin(SkinItemInfo item)
    {
        if (GameHandler.Instance.PetDataController.IsSkinEquiped(item.SkinType))
        {
            UnEquipSkin(item.SkinType);
        }
        AudioManager.Play("event:/GUI/GUI_Clothes");
        PetAnimationHandler.Equip(item);
        DataAnalyzeManager.Instance.Send(new PetDress
        {
            ItemId = item.ItemId
        });
    }

    public void UnEquipSkin(SkinType type)
    {
        AudioManager.Play("event:/GUI/GUI_Clothes");
        SerializableSkin serializableSkin = PetAnimationHandler.UnEquip(type);
        DataAnalyzeManager.Instance.Send(new PetUndress
        {
            ItemId = serializableSkin.ItemId
        });
    }

    private IEnumerator InitSickness(int sicknessId)
    {
        yield return new WaitForSeconds(2f);
        if (SicknessStatus.Instance.CurrentSickness == -1)
        {
            SetPetSickness(sicknessId);
        }
    }

    private void UpdateGauges()
    {
        // Frozen pets (state 9) keep every gauge unchanged.
        if (_petDataController.HasState(9))
        {
            return;
        }
        _petDataController.UpdateEvolution(DeltaUpdateGauges);
        _petDataController.UpdateHealth(DeltaUpdateGauges);
        _petDataController.UpdateHappiness(DeltaUpdateGauges);
        _petDataController.UpdateHungriness(DeltaUpdateGauges);
        _petDataController.UpdateEnergy(DeltaUpdateGauges);
        PetAnimationHandler.UpdateStaticAnim();
        if (_petDataController.Health <= 0f)
        {
            OnPetDead();
        }
    }

    private void UpdateCaress()
    {
        if (_caress)
        {
            // While caressing, Happiness rises by 1 every 10 seconds.
            _petDataController.Happiness += 1f;
        }
    }

    private void UpdatePetRefusals()
    {
        if (!_petDataController.HasState(9))
        {
            _petDataController.CheckRefusalsDate(GameHandler.Instance.PetDataController.GetTime());
        }
    }

    private void CheckDream()
    {
        // The dream countdown runs only while asleep (state 5), not frozen, with the animation
        // handler enabled and no dream shown. It then restarts at a random 5 to 30 seconds.
        if (!PetAnimationHandler.enabled || !_petDataController.HasState(PetStates.SleepTime) || _petDataController.HasState(9) || PetDream.isActiveAndEnabled)
        {
            return;
        }
        _dreamDuration -= Time.deltaTime;
        if (!(_dreamDuration > 0f))
        {
            _dreamDuration = UnityEngine.Random.Range(DreamMinDuration, DreamMaxDuration);
            OnPetDreaming();
        }
    }

    private void CheckDesire()
    {
        // The awake counterpart of CheckDream. It pauses while the desire panel is open and
        // restarts at a random 30 to 120 seconds.
        if (!PetAnimationHandler.enabled || _petDataController.HasState(PetStates.SleepTime) || _petDataController.HasState(9) || PetDesireManager.Instance.Openned)
        {
            return;
        }
        _desireDuration -= Time.deltaTime;
        if (!(_desireDuration > 0f))
        {
            _desireDuration = UnityEngine.Random.Range(DesireMinDuration, DesireMaxDuration);
            PetDesireManager.Instance.OpenDesireManager(_petDataController.IsBontarianDesire());
        }
    }

    public void CheckStatus()
    {
        if (!(_petDataController == null))
        {
            // Age 4 ends the pet's life. It is the value ToGardenTuto2 writes before OnPetDead, so
            // a pet reloaded at that age dies on the next status check.
            if (_petDataController.PetData.Age == 4)
            {
                User.Instance.SetTutorial(11);
                OnPetDead();
            }
            else if (!_petDataController.HasState(9))
            {
                // Illness and melancholy drain health separately, so a sick, melancholic pet loses
                // twice the amount per tick.
                CheckIllnessHealth();
                CheckMelancolyHealth();
                CheckWeight();
                CheckDirtiness();
                CheckEvolution();
                CheckIllnessApparitionByTime();
                CheckDefecate();
                OnPetNeedSave();
            }
        }
    }

    private void Update()
    {
        CheckDream();
        CheckDesire();
    }

    public void OnPetDreaming()
    {
        Debug.Log("Pet is dreaming");
        if (!(PetDream == null) && !PetDream.gameObject.activeSelf)
        {
            LocalEvolution nextEvolution = EvolutionManager.Instance.GetNextEvolutionFor(_petDataController);
            if (nextEvolution != null)
            {
                PetDream.SetSprite(_petDataController.PetType, nextEvolution);
            }
        }
    }

    public void PlayGame()
    {
        if (CheckPetStateForAction())
        {
            return;
        }
        // Playing needs at least MiniGameEnergyMaxCount energy. Less only shows a message and
        // never reaches the refusal check.
        if (_petDataController.Energy < PetSettingsHandler.Instance.PetSettings.MiniGameEnergyMaxCount)
        {
            UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("TOO_TIRED_TO_PLAY", _petDataController.Name);
            uiMessageBoxController.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
            uiMessageBoxController.ScrollIn();
            return;
        }
        Action playSignal = PlayWithoutAngrinessCheck;
        string message = TranslationBase.Instance.GetTranslationFor("PetRefusePlay", _petDataController.Name);
        if (!CheckAngryEvent(PetDesireManager.DesireType.Game, null, message, playSignal))
        {
            PlayWithoutAngrinessCheck();
        }
    }

    /// <summary>
    /// On a Bontarian refusal, accepting adds Kindness. On a Brakmarian one, it adds Malice. The
    /// refusal stays in Refusals, because only OnActionNo removes it.
    /// </summary>
    private void OnActionYes(PetRefusal petRefusal, int? itemId, bool newRefusal, int value = 10)
    {
        if (newRefusal)
        {
            if (petRefusal.Bontarian)
            {
                _petDataController.Kindness += value;
                DataAnalyzeManager.Instance.Send(new PetRefuseAction
                {
                    Category = petRefusal.DesireType.ToString(),
                    Item = itemId.GetValueOrDefault(),
                    Orientation = PetDesireManager.DesireOrientation.Bontarian.ToString(),
                    Action = "Accept"
                });
            }
            else
            {
                _petDataController.Malice += value;
                DataAnalyzeManager.Instance.Send(new PetRefuseAction
                {
                    Category = petRefusal.DesireType.ToString(),
                    Item = itemId.GetValueOrDefault(),
                    Orientation = PetDesireManager.DesireOrientation.Brakmarian.ToString(),
                    Action = "Accept"
                });
            }
            _petDataController.Happiness += 10f;
        }
        AnimationSequenceData animToPlay = petRefusal.Bontarian ? AnimationSequences.HappySequence : AnimationSequences.MockingSequence;
        PetAnimationHandler.PlayAnimOneShot(petRefusal.Bontarian ? AnimationSequences.HappySequence : AnimationSequences.MockingSequence);
        if (animToPlay == AnimationSequences.HappySequence)
        {
            StartCoroutine(PetAnimationHandler.PlayHappy(2.5f));
        }
    }

    /// <summary>
    /// Mirrors OnActionYes. Forcing a Bontarian refusal adds Malice, and forcing a Brakmarian one
    /// adds Kindness. Either way it costs 10 Happiness.
    /// </summary>
    private void OnActionNo(PetRefusal petRefusal, int? itemId, Action todo, int value = 10)
    {
        if (petRefusal.Bontarian)
        {
            _petDataController.Malice += value;
            DataAnalyzeManager.Instance.Send(new PetRefuseAction
            {
                Category = petRefusal.DesireType.ToString(),
                Item = itemId.GetValueOrDefault(),
                Orientation = PetDesireManager.DesireOrientation.Bontarian.ToString(),
                Action = "Refuse"
            });
        }
        else
        {
            _petDataController.Kindness += value;
            DataAnalyzeManager.Instance.Send(new PetRefuseAction
            {
                Category = petRefusal.DesireType.ToString(),
                Item = itemId.GetValueOrDefault(),
                Orientation = PetDesireManager.DesireOrientation.Brakmarian.ToString(),
                Action = "Refuse"
            });
        }
        _petDataController.Happiness -= 10f;
        // The forced action runs before the cry animation and before the refusal is removed from
        // the list.
        todo.Invoke();
        PetAnimationHandler.PlayAnimLoopDuration(AnimationSequences.CrySequence, 1f, true);
        _petDataController.Refusals.Remove(petRefusal);
    }

    private void OnActionNegoce(PetRefusal petRefusal, int? itemId, Action todo)
    {
        DataAnalyzeManager.Instance.Send(new PetRefuseAction
        {
            Category = petRefusal.DesireType.ToString(),
            Item = itemId.GetValueOrDefault(),
            Orientation = (petRefusal.Bontarian ? PetDesireManager.DesireOrientation.Bontarian : PetDesireManager.DesireOrientation.Brakmarian).ToString(),
            Action = "Negoce"
        });
        // A 50/50 draw. Both outcomes use weight 20 instead of 10. A win always counts as a new
        // refusal, so Kindness or Malice and Happiness change even when the refusal already
        // existed.
        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            OnActionYes(petRefusal, itemId, true, 20);
        }
        else
        {
            OnActionNo(petRefusal, itemId, todo, 20);
        }
    }

    private AngryEvolutionType GetAngryEvolutionType(PetDesireManager.DesireType desireType)
    {
        // The sides are crossed. A desire that IsADesire reports for true refuses only when the
        // pet is brakmarian-angry, and one reported for false only when it is bontarian-angry.
        bool isBontarianDesire = PetDesireManager.Instance.IsADesire(desireType, true);
        bool isBrakmarianDesire = PetDesireManager.Instance.IsADesire(desireType, false);
        // A desire reported for both sides is treated as no refusal, and an error is logged.
        if (isBontarianDesire && isBrakmarianDesire)
        {
            Debug.LogError("Can't be bontarian AND brakmarian ! for desire");
            return AngryEvolutionType.None;
        }
        if (isBontarianDesire && _petDataController.IsBrakmarianAngry())
        {
            return AngryEvolutionType.Brakmarian;
        }
        if (isBrakmarianDesire && _petDataController.IsBontarianAngry())
        {
            return AngryEvolutionType.Bontarian;
        }
        return AngryEvolutionType.None;
    }

    public void PlayWithoutAngrinessCheck()
    {
        SceneHandler.Load("Scenes/MiniGame");
    }

    private void OnActionRefused(PetRefusal activeRefusal, string message, UnityAction yesAction, UnityAction negoceAction, UnityAction noAction)
    {
        // The Contains guard keeps a reused refusal from being listed twice. The save at the end
        // keeps the refusal across restarts.
        if (!_petDataController.Refusals.Contains(activeRefusal))
        {
            _petDataController.Refusals.Add(activeRefusal);
        }
        PetAnimationHandler.PlayAngry(true);
        UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        uiMessageBoxController.Message.text = message;
        uiMessageBoxController.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("ACCEPT"), yesAction);
        uiMessageBoxController.AddButton(UiMessageBoxController.Color.Orange, TranslationBase.Instance.GetTranslationFor("NEGOCIATE"), negoceAction);
        uiMessageBoxController.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OBLIGATE"), noAction);
        uiMessageBoxController.OnScrollOut(delegate
        {
            PetAnimationHandler.PlayAngry(false);
        });
        uiMessageBoxController.ScrollIn();
        OnPetNeedSave();
    }

    public void Feed(FoodItemInfo foodItem)
    {
        if (!CheckPetStateForAction())
        {
            Action todo = delegate
            {
                FeedWithoutAngrinessCheck(foodItem);
            };
            string message = TranslationBase.Instance.GetTranslationFor("PetRefuseEat", _petDataController.Name);
            if (!CheckAngryEvent(PetDesireManager.DesireType.Eat, foodItem.ItemId, message, todo))
            {
                FeedWithoutAngrinessCheck(foodItem);
                // FeedWithoutAngrinessCheck already saves, so this is a second save.
                OnPetNeedSave();
            }
        }
    }

    /// <summary>
    /// Sleeping takes precedence over frozen. Either one opens its own dialog and blocks the
    /// action.
    /// </summary>
    public bool CheckPetStateForAction()
    {
        if (_petDataController.HasState(PetStates.SleepTime))
        {
            MakePetAwake();
            return true;
        }
        if (_petDataController.HasState(9))
        {
            MakePetUnfreeze();
            return true;
        }
        return false;
    }

    private bool CheckAngryEvent(PetDesireManager.DesireType desireType, int? itemId, string message, Action todo)
    {
        // An existing refusal for this desire is reused as it stands. Only when there is none does
        // the pet's angry side decide whether a new one is made.
        PetRefusal activeRefusal = _petDataController.GetActiveRefusal(desireType);
        AngryEvolutionType angryEvolutionType = AngryEvolutionType.None;
        if (activeRefusal == null)
        {
            angryEvolutionType = GetAngryEvolutionType(desireType);
        }
        if (angryEvolutionType == AngryEvolutionType.None && activeRefusal == null)
        {
            return false;
        }
        bool newRefusal = false;
        if (activeRefusal == null)
        {
            activeRefusal = new PetRefusal
            {
                Bontarian = (angryEvolutionType == AngryEvolutionType.Bontarian),
                Date = (long)GameHandler.Instance.PetDataController.GetTime(),
                DesireType = desireType
            };
            // newRefusal is false for a reused refusal, so accepting it again changes no Kindness,
            // Malice or Happiness.
            newRefusal = true;
        }
        OnActionRefused(activeRefusal, message, delegate
        {
            OnActionYes(activeRefusal, itemId, newRefusal);
        }, delegate
        {
            OnActionNegoce(activeRefusal, itemId, todo);
        }, delegate
        {
            OnActionNo(activeRefusal, itemId, todo);
        });
        return true;
    }

    public void FeedWithoutAngrinessCheck(FoodItemInfo foodItem)
    {
        // Overfeeding is read before this meal changes Hungriness, so it reflects the state before
        // eating. An overfed pet gains 2 × calories.
        bool wasOverfed = _petDataController.IsOverFeed();
        PetAnimationHandler.PlayAnimOneShot(AnimationSequences.EatSequence);
        PetAnimationHandler.UpdateStaticAnim();
        LocalEvolution currentLocalEvolution = _petDataController.CurrentLocalEvolution;
        float health = foodItem.Health;
        float happiness = foodItem.Happiness;
        float satiety = foodItem.Satiety;
        int calories = foodItem.Calories;
        int energyBonus = foodItem.EnergyBonus;
        _petDataController.Health += health;
        // The food's satiety and happiness are scaled by the current evolution's factors and
        // truncated to int before being added.
        _petDataController.Hungriness += (int)(currentLocalEvolution.EatHungrinessFactor * satiety);
        _petDataController.Happiness += (int)(currentLocalEvolution.EatHappinessFactor * happiness);
        _petDataController.Energy += energyBonus;
        _petDataController.Dirtiness += PetSettingsHandler.Instance.PetSettings.DIRTINESS_WITH_EAT;
        // Only the part of Dirtiness above the threshold feeds the tendency, capped at
        // DIRTINESS_WITH_EAT. With a threshold of 50 and 10 per meal, going from 45 to 55 adds 5,
        // and going from 60 to 70 adds 10.
        if (_petDataController.Dirtiness > PetSettingsHandler.Instance.PetSettings.DIRTINESS_MIN_THRESHOLD)
        {
            _petDataController.DirtinessTendency += Mathf.Min(_petDataController.Dirtiness - PetSettingsHandler.Instance.PetSettings.DIRTINESS_MIN_THRESHOLD, PetSettingsHandler.Instance.PetSettings.DIRTINESS_WITH_EAT);
        }
        if (!wasOverfed)
        {
            _petDataController.Weight += calories;
        }
        else
        {
            _petDataController.Weight += 2 * calories;
        }
        // Eating can trigger disease 1, and only when the pet is not already sick.
        CheckIllnessApparitionByBehaviour(PetStates.SickDiarrhea);
        PetDesireManager.Instance.CheckDesire(_petDataController, PetDesireManager.DesireType.Eat, foodItem.ItemId);
        PetDesireManager.Instance.CheckDesire(_petDataController, PetDesireManager.DesireType.SweetFood, foodItem.ItemId);
        PetDesireManager.Instance.CheckDesire(_petDataController, PetDesireManager.DesireType.Life, foodItem.ItemId);
        AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Feed);
        DataAnalyzeManager.Instance.Send(new PetCare
        {
            ItemId = foodItem.ItemId
        });
        OnItemConsumed(foodItem);
        OnPetNeedSave();
    }

    public void OnItemConsumed(ItemInfo item)
    {
        Inventory.Instance.RemoveItem(item.ItemId, 1);
        SaveManager.Instance.SaveAccount();
    }

    public void Heal(TreatmentItemInfo treatmentItem)
    {
        if (CheckPetStateForAction())
        {
            return;
        }
        PetDesireManager.DesireType desireType = PetDesireManager.DesireType.None;
        // Only these treatment types can be refused. WeightLoss, FullHeal, the growth treatments
        // and Freeze always go straight to HealWithoutAngrinessCheck.
        switch (treatmentItem.TreatmentType)
        {
            case TreatmentType.RemoveFlueDisease:
            case TreatmentType.RemoveCoughDisease:
            case TreatmentType.RemoveVirusDisease:
            case TreatmentType.RemoveSolitaryDisease:
                desireType = PetDesireManager.DesireType.Heal;
                break;
            case TreatmentType.FullEnergy:
                desireType = PetDesireManager.DesireType.Sleep;
                break;
            case TreatmentType.FullHappiness:
                desireType = PetDesireManager.DesireType.SweetFood;
                break;
            case TreatmentType.FullHealth:
                desireType = PetDesireManager.DesireType.Life;
                break;
            case TreatmentType.FullSaciety:
                desireType = PetDesireManager.DesireType.Eat;
                break;
            case TreatmentType.Soap:
                desireType = PetDesireManager.DesireType.Clean;
                break;
        }
        if (desireType != PetDesireManager.DesireType.None)
        {
            Action todo = delegate
            {
                HealWithoutAngrinessCheck(treatmentItem);
            };
            string message = TranslationBase.Instance.GetTranslationFor((treatmentItem.TreatmentType != TreatmentType.Soap) ? "PetRefuseHeal" : "PetRefuseClean", _petDataController.Name);
            if (CheckAngryEvent(desireType, treatmentItem.ItemId, message, todo))
            {
                return;
            }
        }
        HealWithoutAngrinessCheck(treatmentItem);
    }

    public void HealWithoutAngrinessCheck(TreatmentItemInfo treatmentItem)
    {
        bool showHeart = false;
        TreatmentType treatmentType = treatmentItem.TreatmentType;
        switch (treatmentType)
        {
            case TreatmentType.WeightLoss:
                showHeart = true;
                _petDataController.Weight = 0f;
                break;
            case TreatmentType.Soap:
                {
                    // A Soap item must carry SoapData as AdditionnalData. It is used without a
                    // check.
                    TreatmentItemInfo.SoapData soapData = treatmentItem.AdditionnalData;
                    // Washing a pet that is below the dirtiness threshold costs happiness instead
                    // of giving it. Dirtiness is reduced in both cases.
                    if (_petDataController.Dirtiness < PetSettingsHandler.Instance.PetSettings.DIRTINESS_MIN_THRESHOLD)
                    {
                        _petDataController.Happiness -= PetSettingsHandler.Instance.PetSettings.CLEAN_HAPPINESS_MALUS;
                        PetAnimationHandler.PlayAnimLoopDuration(AnimationSequences.AngrySequence, 10f, true);
                    }
                    else
                    {
                        _petDataController.Happiness += _petDataController.CurrentLocalEvolution.CleanHappinessFactor * PetSettingsHandler.Instance.PetSettings.CLEAN_HAPPINESS_BONUS;
                        _petDataController.Beauty += soapData.BeautyBonus;
                        PetAnimationHandler.PlayAnimOneShot(AnimationSequences.LaughSequence);
                    }
                    PetAnimationHandler.PlayBubbles();
                    _petDataController.Dirtiness -= soapData.DirtinessLoss;
                    AudioManager.Play("event:/GUI/GUI_WashPets");
                    break;
                }
            case TreatmentType.RemoveCoughDisease:
            case TreatmentType.RemoveSolitaryDisease:
            case TreatmentType.RemoveFlueDisease:
            case TreatmentType.RemoveVirusDisease:
                showHeart = true;
                RemoveDisease(treatmentType);
                break;
            case TreatmentType.FullHeal:
                showHeart = true;
                // Each RemoveDisease applies the heal happiness malus, so FullHeal takes it four
                // times. Happiness is then set to the maximum below, which cancels it.
                RemoveDisease(TreatmentType.RemoveCoughDisease);
                RemoveDisease(TreatmentType.RemoveSolitaryDisease);
                RemoveDisease(TreatmentType.RemoveFlueDisease);
                RemoveDisease(TreatmentType.RemoveVirusDisease);
                _petDataController.Energy = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
                _petDataController.Happiness = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
                _petDataController.Health = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
                _petDataController.Hungriness = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
                break;
            case TreatmentType.FullEnergy:
                showHeart = true;
                _petDataController.Energy = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
                break;
            case TreatmentType.FullHappiness:
                showHeart = true;
                _petDataController.Happiness = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
                break;
            case TreatmentType.FullHealth:
                showHeart = true;
                _petDataController.Health = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
                break;
            case TreatmentType.FullSaciety:
                showHeart = true;
                _petDataController.Hungriness = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
                break;
            case TreatmentType.AccelerateGrowth10:
            case TreatmentType.AccelerateGrowth20:
            case TreatmentType.AccelerateGrowth30:
                {
                    // Blocked when state 8 is already held, when AccelerateGrowth30 meets any
                    // growth factor above 0, or when AccelerateGrowth20 meets a factor above 0.1.
                    // AccelerateGrowth10 is only blocked by state 8.
                    if (_petDataController.HasState(8) || (treatmentType == TreatmentType.AccelerateGrowth30 && _petDataController.GetGrowthFactor() > 0f) || (treatmentType == TreatmentType.AccelerateGrowth20 && _petDataController.GetGrowthFactor() > 0.1f))
                    {
                        UiMessageBoxController box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
                        box.Message.text = TranslationBase.Instance.GetTranslationFor("MUSHROOM_LIMIT_REACHED");
                        box.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"));
                        box.ScrollIn();
                        // Returning here skips OnItemConsumed and the save, so the treatment stays
                        // in the inventory.
                        return;
                    }
                    int growthStateFromTreatment = GetGrowthStateFromTreatment(treatmentType);
                    int currentGrowthState = _petDataController.GetGrowthState();
                    _petDataController.RemoveGrowthStates();
                    // The new growth state adds the treatment's step to the one already held. With
                    // no growth state, AccelerateGrowth20 gives 7. With state 6,
                    // AccelerateGrowth10 gives 6 + (6 - 6 + 1) = 7. With state 6,
                    // AccelerateGrowth20 gives 6 + 2 = 8.
                    int growthState = (currentGrowthState > 0) ? (currentGrowthState + (growthStateFromTreatment - GetGrowthStateFromTreatment(TreatmentType.AccelerateGrowth10) + 1)) : growthStateFromTreatment;
                    _petDataController.AddState(growthState);
                    InGameUiController.RefreshEvolutionFactor(true);
                    break;
                }
            case TreatmentType.Freeze:
                _petDataController.AddState(9);
                InGameUiController.CheckFrostEffect(0.2f);
                PetAnimationHandler.ResetStaticAnim();
                AudioManager.Play("event:/GUI/GUI_Hibernatus");
                break;
        }
        if (showHeart)
        {
            AudioManager.Play("event:/Pets/GEN/FOL_Pets_Drink");
        }
        PetAnimationHandler.PlayAnimOneShot(AnimationSequences.TouchSequence);
        PetAnimationHandler.UpdateStaticAnim();
        PetDesireManager.Instance.CheckDesire(_petDataController, PetDesireManager.DesireType.Clean, treatmentItem.ItemId);
        PetDesireManager.Instance.CheckDesire(_petDataController, PetDesireManager.DesireType.Heal, treatmentItem.ItemId);
        PetDesireManager.Instance.CheckDesire(_petDataController, PetDesireManager.DesireType.Life, treatmentItem.ItemId);
        PetDesireManager.Instance.CheckDesire(_petDataController, PetDesireManager.DesireType.SweetFood, treatmentItem.ItemId);
        PetDesireManager.Instance.CheckDesire(_petDataController, PetDesireManager.DesireType.Eat, treatmentItem.ItemId);
        DataAnalyzeManager.Instance.Send(new PetCare
        {
            ItemId = treatmentItem.ItemId
        });
        OnItemConsumed(treatmentItem);
        Debug.Log("Pet healed");
        OnPetNeedSave();
    }

    private static int GetGrowthStateFromTreatment(TreatmentType treatmentType)
    {
        switch (treatmentType)
        {
            case TreatmentType.AccelerateGrowth10:
                return 6;
            case TreatmentType.AccelerateGrowth20:
                return 7;
            case TreatmentType.AccelerateGrowth30:
                return 8;
            default:
                return -1;
        }
    }

    private void RemoveDisease(TreatmentType treatmentType)
    {
        // Sickness is read before the removal. The achievement, the closing of the status and the
        // end of the sick animation therefore happen only when this call cures the last disease.
        bool wasSick = _petDataController.IsSick();
        switch (treatmentType)
        {
            case TreatmentType.RemoveCoughDisease:
                _petDataController.RemoveState(0);
                break;
            case TreatmentType.RemoveSolitaryDisease:
                _petDataController.RemoveState(1);
                break;
            case TreatmentType.RemoveFlueDisease:
                _petDataController.RemoveState(2);
                break;
            case TreatmentType.RemoveVirusDisease:
                _petDataController.RemoveState(3);
                break;
        }
        // The malus applies even when the pet did not have this disease.
        _petDataController.Happiness -= _petDataController.CurrentLocalEvolution.HealHappinessMalusFactor * PetSettingsHandler.Instance.PetSettings.HEAL_HAPPINESS_MALUS;
        if (wasSick && !_petDataController.IsSick())
        {
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Heal);
            SicknessStatus.Instance.CloseSickness();
            PetAnimationHandler.PlaySick(false, -1);
        }
        OnPetNeedSave();
    }

    /// <summary>
    /// The refusal check runs only after the player confirms in the warning box.
    /// </summary>
    public void MakePetSleep()
    {
        if (!CheckPetStateForAction())
        {
            UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("SLEEP_WARNING", _petDataController.Name);
            uiMessageBoxController.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"), delegate
            {
                Action todo = delegate
                {
                    OnPetSleep(true);
                };
                string message = TranslationBase.Instance.GetTranslationFor("SLEEP_REFUSAL", _petDataController.Name);
                if (!CheckAngryEvent(PetDesireManager.DesireType.Sleep, null, message, todo))
                {
                    OnPetSleep(true);
                }
            });
            uiMessageBoxController.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"));
            uiMessageBoxController.ScrollIn();
        }
    }

    /// <summary>
    /// Nothing is saved once the pet is dead.
    /// </summary>
    public void OnPetNeedSave()
    {
        if (!PetDead)
        {
            SaveManager.Instance.SavePet();
        }
    }

    private void UpdateUi()
    {
        // The debug label is filled only when the DebugMode pref is nonzero. A missing key reads
        // as 0.
        if (UnityEngine.PlayerPrefs.GetInt("DebugMode") == 0)
        {
            return;
        }
        string text = string.Empty;
        text = text + _petDataController.Name + "\n";
        text = text + "Time " + GameHandler.Instance.PetDataController.GetFormatedTime() + "\n";
        text = text + "Evolution " + _petDataController.Evolution + " bonus = +" + _petDataController.GetGrowthFactor() * 100f + "%\n";
        text = text + "Poos : " + _petDataController.PooCount + "\n";
        text = text + "LocalEvolution : " + _petDataController.CurrentLocalEvolution.AnimName + "\n";
        text = text + "Bonta : " + _petDataController.Kindness.ToString("F2") + "\n";
        text = text + "Brakmar : " + _petDataController.Malice.ToString("F2") + "\n";
        text = text + "Weight : " + _petDataController.Weight.ToString("F2") + " / " + _petDataController.WeightTendency.ToString("F2") + ")\n";
        text = text + "Dirtiness : " + _petDataController.Dirtiness.ToString("F2") + " / " + _petDataController.DirtinessTendency.ToString("F2") + "\n";
        text = text + "Beauty : " + _petDataController.Beauty.ToString("F2") + "\n";
        text = text + "Ill : " + _petDataController.IsSick() + "\n";
        text = text + "Health : " + _petDataController.Health.ToString("F2") + "\n";
        text = text + "Hungriness : " + _petDataController.Hungriness.ToString("F2") + "\n";
        text = text + "Happiness : " + _petDataController.Happiness.ToString("F2") + " mel=" + _petDataController.HasState(4) + "\n";
        text = text + "Energy : " + _petDataController.Energy.ToString("F2") + " sleep " + _petDataController.HasState(PetStates.SleepTime) + "\n";
        LblDebug.text = text;
    }

    private void CheckWeight()
    {
        if (_petDataController.Weight > 0f)
        {
            // Each tick moves the same amount from Weight into WeightTendency. With a tick of 10
            // and an average duration of 600, that is 1/60 per tick. Weight only has to be above
            // zero before the step, so it can end just below zero.
            float weightStep = PetSettingsHandler.Instance.PetSettings.GLOBAL_TICK_DURATION / PetSettingsHandler.Instance.PetSettings.WEIGHT_AVERAGE_DURATION;
            _petDataController.WeightTendency += weightStep;
            _petDataController.Weight += 0f - weightStep;
        }
    }

    private void CheckDirtiness()
    {
        float tickDirtiness = _petDataController.GetTickDirtiness();
        // Only dirt gained while above the threshold counts toward DirtinessTendency.
        _petDataController.Dirtiness += tickDirtiness;
        if (_petDataController.Dirtiness > PetSettingsHandler.Instance.PetSettings.DIRTINESS_MIN_THRESHOLD)
        {
            _petDataController.DirtinessTendency += tickDirtiness;
        }
    }

    public void OnPetSleep(bool sleeping)
    {
        if (this.OnPetSleepEvent != null)
        {
            this.OnPetSleepEvent(sleeping);
        }
        // The sleep desire is checked before state 5 is added. Listeners are told before the state
        // changes.
        if (sleeping)
        {
            PetDesireManager.Instance.CheckDesire(_petDataController, PetDesireManager.DesireType.Sleep, -1);
            _petDataController.AddState(PetStates.SleepTime);
            DataAnalyzeManager.Instance.Send(new PetSleeping());
        }
        else
        {
            _petDataController.RemoveState(PetStates.SleepTime);
            DataAnalyzeManager.Instance.Send(new PetWakeUp());
        }
        PetAnimationHandler.UpdateStaticAnim();
        PetAnimationHandler.ResetStaticAnim();
        OnPetNeedSave();
    }

    private void CheckEvolution()
    {
        // Evolution does not happen here. The flag stops the charge animation from restarting
        // every tick until a touch calls TriggerEvolution.
        if (!(_petDataController.Evolution < PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE) && !_mWaitForEvolution)
        {
            _mWaitForEvolution = true;
            PetAnimationHandler.PlayEvolutionCharge();
        }
    }

    public void TriggerEvolution()
    {
        Dictionary<EvolutionType, double> evolutionRates = _petDataController.GetEvolutionRates();
        // 0.800000011920929 is 0.8f widened to double. The achievement is given when any single
        // evolution rate reaches it.
        if (!(evolutionRates[EvolutionType.Normal] < 0.800000011920929) || !(evolutionRates[EvolutionType.Gorgeous] < 0.800000011920929) || !(evolutionRates[EvolutionType.Dirty] < 0.800000011920929) || !(evolutionRates[EvolutionType.Fat] < 0.800000011920929) || !(evolutionRates[EvolutionType.Reflection] < 0.800000011920929) || !(evolutionRates[EvolutionType.Evil] < 0.800000011920929))
        {
            AchievementManager.Instance.SetAchievementValue(AchievementEvent.EvolutionTendency80, 1);
        }
        PetAnimationHandler.KillEvolutionCharge();
        _mWaitForEvolution = false;
        SetEvolution(EvolutionManager.Instance.GetNextEvolutionFor(_petDataController));
    }

    public void SetEvolution(LocalEvolution evolution)
    {
        // A null next evolution means the pet has no further stage. The tutorial chain then sets
        // age 4 and kills the pet.
        if (evolution == null)
        {
            Achievement achievement = AchievementManager.Instance.GetAchievement(5018);
            if (achievement != null && !achievement.IsFinished())
            {
                com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN_FINISH_PET");
                com.adjust.sdk.Adjust.trackEvent(adjustEvent);
            }
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.FinishPet);
            TempoEvolutionNullCase(_petDataController.Name);
        }
        else
        {
            _petDataController.PetData.Age = (int)evolution.AgeType;
            _petDataController.PetData.EvolutionTypeId = (int)evolution.EvolutionType;
            _petDataController.Evolution = 0f;
            // Growth states from mushrooms are cleared at every evolution, so their bonus lasts
            // only one stage.
            _petDataController.RemoveGrowthStates();
            InGameUiController.RefreshEvolutionFactor(false);
            switch (evolution.AgeType)
            {
                case AgeType.CHILD:
                    {
                        Achievement achievement = AchievementManager.Instance.GetAchievement(5010);
                        if (achievement != null && !achievement.IsFinished())
                        {
                            com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN_CHILD");
                            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
                        }
                        AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Child);
                        break;
                    }
                case AgeType.ADULT:
                    AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Adult);
                    break;
                case AgeType.MATURE:
                    AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Mature);
                    break;
            }
            User.Instance.UnlockEvolution(_petDataController.MenkoiTypeId, _petDataController.PetData.Age, _petDataController.PetData.EvolutionTypeId);
            SaveManager.Instance.SaveAccount();
            OnPetNeedSave();
            Debug.Log("Pet evolved to = " + evolution);
            PetAnimationHandler.PlayEvolutionStart();
            MainScene.Instance.OnEvolve(delegate
            {
                PetAnimationHandler.PlugToData(_petDataController);
                PetAnimationHandler.RefreshScaleByEvolutionType();
                PetAnimationHandler.PlayEvolutionEnd();
                PetAnimationHandler.ResetStaticAnim();
            });
            // The logged time is StartDate plus the new age's total duration, converted to UTC. It
            // is not the moment of evolving.
            DateTime date = _petDataController.StartDate.AddSeconds(evolution.GetAge().GetTotalDuration()).ToUniversalTime();
            DataAnalyzeManager.Instance.Send(new StepPetLife
            {
                Time = date,
                Status = StepPetLife.PetStatus.Evolve.ToString(),
                Death = StepPetLife.PetDeath.No.ToString()
            });
        }
    }

    public void TempoEvolutionNullCase(string petName)
    {
        User.Instance.ShowTutorial(11, 60, ToGardenTuto2, GameHandler.Instance.PetDataController.Name);
    }

    private void ToGardenTuto2()
    {
        User.Instance.ShowTutorial(11, 61, delegate
        {
            _petDataController.PetData.Age = 4;
            SaveManager.Instance.SavePet();
            User.Instance.UnlockEvolution(_petDataController.MenkoiTypeId, _petDataController.PetData.Age, _petDataController.PetData.EvolutionTypeId);
            SaveManager.Instance.SaveAccount();
            User.Instance.UnlockTuto(11);
            OnPetDead();
        });
    }

    private void CheckIllnessHealth()
    {
        if (_petDataController.IsSick())
        {
            // Drains GLOBAL_TICK_DURATION / IllnessDelay per CheckStatus tick. With a tick of 10
            // and a delay of 1000, that is 0.01 health every ten seconds.
            _petDataController.Health -= PetSettingsHandler.Instance.PetSettings.GLOBAL_TICK_DURATION / _petDataController.CurrentLocalEvolution.IllnessDelay;
        }
    }

    private void CheckIllnessApparitionByTime()
    {
        if (!_petDataController.IsSick() && _petDataController.IsFallingIllByTime())
        {
            SetPetSickness(PetStates.Sick);
        }
    }

    public void CheckIllnessApparitionByBehaviour(int disease)
    {
        if (!_petDataController.IsSick() && _petDataController.IsFallingIllByBehaviour(disease))
        {
            SetPetSickness(disease);
        }
    }

    /// <summary>
    /// No sickness starts before the pet is one full day old, counted with local DateTime.Now
    /// against StartDate. Every caller that tries earlier is ignored.
    /// </summary>
    private void SetPetSickness(int disease)
    {
        if ((DateTime.Now - _petDataController.StartDate).Days >= 1)
        {
            _petDataController.AddState(disease);
            SicknessStatus.Instance.SetSickness(disease);
            PetAnimationHandler.PlaySick(true, disease);
            PetAnimationHandler.UpdateStaticAnim();
            DataAnalyzeManager.Instance.Send(new StepPetLife
            {
                Time = DateTime.UtcNow,
                Status = StepPetLife.PetStatus.Sick.ToString(),
                Death = StepPetLife.PetDeath.No.ToString()
            });
            OnPetNeedSave();
        }
    }

    private void CheckMelancolyHealth()
    {
        if (_petDataController.HasState(4))
        {
            _petDataController.Health -= PetSettingsHandler.Instance.PetSettings.GLOBAL_TICK_DURATION / _petDataController.CurrentLocalEvolution.IllnessDelay;
        }
    }

    private void CheckDefecate()
    {
        if (_petDataController.IsDefecating())
        {
            _petDataController.DoDefecate();
        }
    }

    public void OnPooCleaned(SerializableVector3 position)
    {
        // A null position is ignored without any change.
        if (position != null)
        {
            _petDataController.Happiness += _petDataController.CurrentLocalEvolution.CleanHappinessFactor * PetSettingsHandler.Instance.PetSettings.CLEAN_HAPPINESS_BONUS;
            _petDataController.Beauty += PetSettingsHandler.Instance.PetSettings.CLEAN_BEAUTY_BONUS;
            _petDataController.PooPositions.Remove(position);
            PetAnimationHandler.UpdateStaticAnim();
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.CleanPoo);
            OnPetNeedSave();
        }
    }

    public void OnPetDead()
    {
        // Guards against applying death twice when several checks reach zero on the same tick.
        if (!PetDead)
        {
            PetDead = true;
            GameHandler.Instance.ApplyPetDeath();
        }
    }

    public void OnTouch()
    {
        if (!CheckPetStateForAction() && !PetDead)
        {
            // While an evolution is waiting, a touch triggers it instead of the touch animation.
            if (_mWaitForEvolution)
            {
                TriggerEvolution();
            }
            else
            {
                PetAnimationHandler.PlayAnimOneShot(AnimationSequences.TouchSequence, null, true);
            }
        }
    }

    public void OnJump()
    {
        // A jump that is still playing is not restarted.
        if (!CheckPetStateForAction() && !_jumpSequence.IsPlaying())
        {
            _jumpSequence.Restart();
        }
    }

    public void OnCaress(bool enable)
    {
        // Reacts only to a change, so repeated calls with the same value do nothing.
        if (!CheckPetStateForAction() && _caress != enable)
        {
            _caress = enable;
            PetAnimationHandler.PlayCaress(enable);
        }
    }

    public void OnSlap(bool leftToRight, Action animationEndCallback = null)
    {
        if (!CheckPetStateForAction())
        {
            _petDataController.Happiness -= 10f;
            PetAnimationHandler.PlayAnimOneShot(leftToRight ? AnimationSequences.RightSlapSequence : AnimationSequences.LeftSlapSequence, animationEndCallback, true);
            PetAnimationHandler.PlaySlap(leftToRight);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            PetAnimationHandler.UpdateStaticAnim();
        }
    }

    public void WakeUp()
    {
        // The popup flag is cleared first so the wake-up dialog can open again, even if the pet
        // was no longer asleep.
        _mAwakePopup = false;
        if (!_petDataController.HasState(PetStates.SleepTime))
        {
            return;
        }
        // Energy below the maximum means the pet was woken before it had rested. That risks
        // disease 0 and costs 30 Happiness. Waking at full energy costs nothing.
        bool wasRandomSleep = _petDataController.Energy < PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
        if (wasRandomSleep)
        {
            CheckIllnessApparitionByBehaviour(0);
            Debug.Log("Pet forced to wake up");
            _petDataController.Happiness -= 30f;
        }
        OnPetSleep(false);
        PetAnimationHandler.PlayAnimOneShot(AnimationSequences.TouchSequence);
        PetAnimationHandler.UpdateStaticAnim();
        OnPetNeedSave();
    }

    public void MakePetAwake()
    {
        // The flag keeps repeated taps from stacking wake-up dialogs. Both buttons clear it.
        if (!_mAwakePopup)
        {
            UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            _mAwakePopup = true;
            uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("WAKE_UP_WARNING", _petDataController.Name);
            uiMessageBoxController.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"), WakeUp);
            uiMessageBoxController.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"), delegate
            {
                _mAwakePopup = false;
            });
            uiMessageBoxController.ScrollIn();
        }
    }

    public void MakePetUnfreeze()
    {
        // Same guard as the wake-up dialog, for the frozen one.
        if (!_mFrozenPopup)
        {
            UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            _mFrozenPopup = true;
            uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("UnFreezeWarning", _petDataController.Name);
            uiMessageBoxController.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"), Unfreeze);
            uiMessageBoxController.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"), delegate
            {
                _mFrozenPopup = false;
            });
            uiMessageBoxController.ScrollIn();
        }
    }

    private void Unfreeze()
    {
        _mFrozenPopup = false;
        _petDataController.RemoveState(9);
        InGameUiController.CheckFrostEffect(0.2f);
        PetAnimationHandler.SetFrozenMode(false);
        PetAnimationHandler.UpdateStaticAnim();
        PetAnimationHandler.PlayAnimOneShot(AnimationSequences.TouchSequence, null, true);
        AudioManager.Play("event:/GUI/GUI_Hibernatus");
    }

    public void FadeMainSceneElements(bool fade, bool butPetAndDecorations = false)
    {
        float endValue = fade ? 0f : 1f;
        CanvasGroup uiCanvasGroup = InGameUiController.GetComponent<CanvasGroup>();
        uiCanvasGroup.DOFade(endValue, 0.25f);
        // Input is cut or restored at once, while the alpha takes 0.25 s to fade.
        uiCanvasGroup.interactable = !fade;
        uiCanvasGroup.blocksRaycasts = !fade;
        CharacFeedbackManager.Instance.SetActive(!fade);
        PetGestures.Instance.Activate(!fade);
        // Disabling the animation handler also pauses the dream and desire countdowns, because
        // both check that it is enabled.
        PetAnimationHandler.enabled = !fade;
        // With butPetAndDecorations set, the pet and the four corner decorations keep their alpha.
        if (!butPetAndDecorations)
        {
            DOTween.To(() => PetAnimationHandler.GetAlpha(), delegate(float a)
            {
                PetAnimationHandler.SetAlpha(a);
            }, endValue, 0.25f);
            BackgroundManager.Instance.TopLeftDecoration.SpriteRenderer.DOFade(endValue, 0.25f);
            BackgroundManager.Instance.TopRightDecoration.SpriteRenderer.DOFade(endValue, 0.25f);
            BackgroundManager.Instance.BottomLeftDecoration.SpriteRenderer.DOFade(endValue, 0.25f);
            BackgroundManager.Instance.BottomRightDecoration.SpriteRenderer.DOFade(endValue, 0.25f);
        }
        CanvasGroup decorationCanvasGroup = DecorationCanvas.GetComponent<CanvasGroup>();
        decorationCanvasGroup.DOFade(endValue, 0.25f);
        decorationCanvasGroup.interactable = !fade;
        decorationCanvasGroup.blocksRaycasts = !fade;
        CanvasGroup menuCanvasGroup = InGameUiController.Menu.transform.parent.GetComponent<CanvasGroup>();
        menuCanvasGroup.DOFade(endValue, 0.25f);
        menuCanvasGroup.interactable = !fade;
        menuCanvasGroup.blocksRaycasts = !fade;
    }
}

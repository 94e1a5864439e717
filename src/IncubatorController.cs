/*
 * Drives the incubator screen, which has an editor tab for choosing breed, evolution and name and
 * buying a slot, and an incubator tab for browsing the incubators that already exist. Enabling the
 * screen requests the incubator list from IncubatorManager, and OnIncubatorRefreshed then picks
 * the tab and fills the slot icons. InitIAP fetches the shop article and wires BuyButton either to
 * spend an owned incubator item or to a PelnerixIapButton. Both paths confirm in OnPurchaseTrigger
 * before OnPurchaseSuccess creates the incubator on the server and reloads the list.
 * _currentIncubatorIndex is shared by arrow navigation, the displayed incubator, the countdown
 * coroutine and the egg shake in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelnerix.Purchasing;
using static Pelnerix.Purchasing.PelnerixIapButton;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using DG.Tweening;
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Boolean = System.Boolean;
using Exception = System.Exception;
using IAPProduct = UnityEngine.Purchasing.Product;

public class IncubatorController : MonoBehaviour
{
    /// <summary>
    /// IncubatorEvolutionButton and IncubatorPetButton reach the controller through this field, so
    /// it must be set before their clicks; the Tofu pet button even calls it from its own Awake.
    /// </summary>
    public static IncubatorController Instance;

    public InputField NameField;

    public SelectionButton EditorButton;
    public SelectionButton IncubatorButton;

    public GameObject EditorParent;
    public GameObject IncubatorParent;

    /// <summary>
    /// SelectPetType passes the chosen breed to each of these so their face icons follow it.
    /// </summary>
    public List<IncubatorEvolutionButton> EvolutionButtons = new List<IncubatorEvolutionButton>();

    public Image FirstIncubatorImage;
    public Image SecondIncubatorImage;
    public Image ThirdIncubatorImage;

    /// <summary>
    /// Starts at Normal, so a purchase made without touching an evolution button still sends a type
    /// that GetPetTypeDesc can describe.
    /// </summary>
    private EvolutionType _evolutionType = EvolutionType.Normal;
    /// <summary>
    /// Holds the enum default until SelectPetType runs.
    /// </summary>
    private NetworkMenkoiType _petType;

    public Sprite TofuEggSprite;
    public Sprite ChachaEggSprite;
    public Sprite BouneEggSprite;
    public Sprite DragonEggSprite;

    public Button LeftArrow;
    public Button RightArrow;

    public Image EggImage;
    public Image IncubatorPetFaceImage;
    public Slider IncubatorProgressBar;
    public Text IncubatorPetNameText;
    public Text IncubatorRemainingTimeText;
    public Text IncubatorIndexText;
    public Text IncubatorEndedIndexText;

    public GameObject IncubatorSlotParent;
    public GameObject PetParent;

    private GameObject _loadingCanvas;

    /// <summary>
    /// -1 means no incubator has been shown yet; SelectIncubator uses it to show the first one, and
    /// Update and RefreshShakeDuration do nothing while it stays -1.
    /// </summary>
    private int _currentIncubatorIndex = -1;

    private long _orderId;
    /// <summary>
    /// Filled by OnPurchaseTrigger and sent by OnPurchaseSuccess, so it carries the name across the
    /// confirmation box.
    /// </summary>
    private string _petName;

    public Button BuyButton;
    public Button SendToGardenButton;
    public Button RandomNameButton;
    public PetAnimationHandler PetAnimationHandler;

    /// <summary>
    /// Not tied to a real pet; SetPetAnimation replaces its PetData to preview a breed and
    /// evolution.
    /// </summary>
    private readonly PetDataController _fakePet = new PetDataController();
    public Text PriceText;

    private void Awake()
    {
        // A second instance destroys its own GameObject and returns before adding listeners, so
        // handlers exist only on the first one.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        EditorButton.GetComponent<Button>().onClick.AddListener(SelectEditor);
        IncubatorButton.GetComponent<Button>().onClick.AddListener(SelectIncubator);
        LeftArrow.onClick.AddListener(PreviousIncubator);
        RightArrow.onClick.AddListener(NextIncubator);
        SendToGardenButton.onClick.AddListener(SendToGarden);
        RandomNameButton.onClick.AddListener(OnGenerateRandomName);
    }

    void OnEnable()
    {
        // The slot icons stay hidden until the refresh callback knows how many incubators exist.
        FirstIncubatorImage.gameObject.SetActive(false);
        SecondIncubatorImage.gameObject.SetActive(false);
        ThirdIncubatorImage.gameObject.SetActive(false);
        SetPetAnimation();

        // The refresh is asynchronous; OnIncubatorRefreshed runs when the list arrives, after
        // InitIAP has already started its own request.
        RefreshIncubator();
        InitIAP();

        // Back input destroys the whole screen; pet gestures are off while it is open and are
        // turned back on in OnDisable.
        GlobalInputManager.Instance.OnBack(() => { Destroy(gameObject); });

        PetGestures.Instance.Activate(false);
    }

    private void RefreshIncubator()
    {
        IncubatorManager.Instance.Refresh(OnIncubatorRefreshed);
    }

    void OnDisable()
    {
        // Stops the countdown started by RefreshCurrentIncubator; the field stays null until an
        // incubator has been shown.
        if (_currentUpdateTimeCoroutine != null)
            StopCoroutine(_currentUpdateTimeCoroutine);

        PetGestures.Instance.Activate(true);
    }

    /// <summary>
    /// Last valid index, count - 1, so -1 for an empty list; NextIncubator wraps past it to 0.
    /// </summary>
    private int _maxIndex;

    /// <summary>
    /// Three or more incubators disable buying and switch to the incubator tab, none switches to
    /// the editor, and one or two leave the current tab. For example, a count of 2 gives _maxIndex
    /// 1 and shows both arrows.
    /// </summary>
    private void OnIncubatorRefreshed()
    {
        var incubators = IncubatorManager.Instance.Incubators();
        var count = incubators.Count;
        _maxIndex = count - 1;
        RefreshIncubatorCountDisplay(count);
        if (count >= 3)
        {
            BuyButton.interactable = false;
            SelectIncubator();
        }
        else if (count == 0)
        {
            SelectEditor();
        }
    }

    private void RefreshIncubatorCountDisplay(int count)
    {
        // The incubator tab can only be opened when at least one incubator exists, and the arrows
        // appear only for two or more.
        IncubatorButton.GetComponent<Button>().interactable = count > 0;
        _maxIndex = count - 1;


        var incubators = IncubatorManager.Instance.Incubators();
        LeftArrow.gameObject.SetActive(incubators.Count > 1);
        RightArrow.gameObject.SetActive(incubators.Count > 1);

        // Each of the three icons shows the face of the incubator at the same position; with two
        // incubators the first two are shown and the third is hidden, and entries past the third
        // get no icon.
        if (incubators.Count > 0)
        {
            FirstIncubatorImage.gameObject.SetActive(true);
            FirstIncubatorImage.sprite = GetPetSpriteFromIncubator(incubators[0]);
        }
        else
        {
            FirstIncubatorImage.gameObject.SetActive(false);
        }

        if (incubators.Count > 1)
        {
            SecondIncubatorImage.gameObject.SetActive(true);
            SecondIncubatorImage.sprite = incubators.Count > 1 ? GetPetSpriteFromIncubator(incubators[1]) : null;
        }
        else
        {
            SecondIncubatorImage.gameObject.SetActive(false);
        }

        if (incubators.Count > 2)
        {
            ThirdIncubatorImage.gameObject.SetActive(true);
            ThirdIncubatorImage.sprite = incubators.Count > 2 ? GetPetSpriteFromIncubator(incubators[2]) : null;
        }
        else
        {
            ThirdIncubatorImage.gameObject.SetActive(false);
        }
    }

    private Sprite GetPetSpriteFromIncubator(Incubator incubator)
    {
        // Breed and Type are nullable; a missing value becomes 0 before the icon lookup.
        return UiFriendUtils.PetIconFace(incubator.Breed.GetValueOrDefault(), incubator.Type.GetValueOrDefault());
    }

    string GetPetTypeDesc()
    {
        // Gives the translation key for the evolution line of the confirmation text; values not
        // listed return null, which is then passed to GetTranslationFor.
        switch (_evolutionType) {
            case EvolutionType.Dirty: return "IDENTITY_DIRTY";
            case EvolutionType.Fat: return "IDENTITY_FAT";
            case EvolutionType.Normal: return "IDENTITY_NEUTRAL";
            case EvolutionType.Evil: return "IDENTITY_BRAK";
            case EvolutionType.Reflection: return "IDENTITY_BONTA";
            case EvolutionType.Gorgeous: return "IDENTITY_CHARMING";
            default: return null;
        }
    }

    /// <summary>
    /// Runs after payment, or for an item with onCreated, which spends it once the incubator is
    /// created; with the name the confirmation showed.
    /// </summary>
    private void OnPurchaseSuccess(Action onCreated = null)
    {
        Debug.Log("Purchase success !");

        // Breed and evolution go as ints, together with the name and the local time as start date.
        DofusPetsApi.Instance.IncubatorCreate(
            (int)_petType, (int)_evolutionType, _petName, DateTime.Now
        ).OnSuccess((result) =>
        {
            // Runs only after the server accepted the creation, so an item is spent only when an
            // incubator was created.
            if (onCreated != null)
            {
                onCreated();
            }
            // Re-reading the article updates the buy button to the new item count, and reloading
            // the list may disable buying once there are three incubators.
            InitIAP();
            RefreshIncubator();
        }).OnError(e =>
        {
            // On failure onCreated is not called; the box shows the translated error followed by
            // the error code.
            Debug.LogWarning("Unable to load incubators : " + e.ErrorCode + " > " + e.ErrorContent);
            var c = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            c.Message.text = TranslationBase.Instance.GetTranslationFor("IncubatorCreatePetError") + ' ' + e.ErrorCode;
            c.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
            c.ScrollIn();
        }).Call();
    }

    public void SelectPetType(NetworkMenkoiType networkMenkoiType)
    {
        // Every evolution button redraws its icon for the new breed before the breed is stored for
        // creation.
        EvolutionButtons.ForEach(a => a.SetPetType(networkMenkoiType));
        _petType = networkMenkoiType;
    }

    public void SelectEvolutionType(EvolutionType evolutionType)
    {
        _evolutionType = evolutionType;
    }

    public void OnGenerateRandomName()
    {
        NameField.text = NameGenerator.GenPetName();
    }

    public void InitIAP()
    {
        GetHaapiArticle();
    }

    private void GetHaapiArticle()
    {
        // Asks for one article by key; InitializeIapButton runs only on success, so a failed
        // request leaves the buy button as it was.
        PelnerixApi.Instance.GetArticleByKey(
            new List<string> {
                "com.pelnerix.dofuspets.incubatorslot"
            }
        ).OnSuccess(InitializeIapButton).Call();
    }

    private void InitializeIapButton(global::Com.Pelnerix.Haapi.Swagger.Api.RShopApi<System.Collections.Generic.List<global::Com.Pelnerix.Haapi.Swagger.Model.ShopArticle>> result)
    {
        // Only the first returned article is used; an empty result leaves the button untouched.
        var article = result.Data.FirstOrDefault();
        if (article == null)
        {
            return;
        }

        var key = article.Key;
        var product = PelnerixIapButtonStoreManager.Instance.GetProduct(key);

        // This check comes before the inventory check, so the item path also needs an available
        // store product.
        if (product == null || !product.availableToPurchase)
        {
            Debug.LogWarning("No IAP product for article " + key);
            return;
        }

        // Remove all existing listeners
        BuyButton.onClick.RemoveAllListeners();

        var itemId = PetSettingsHandler.Instance.PetSettings.IncubatorItemId;

        // An owned incubator item replaces payment: the price text shows the quantity, e.g. "x 2",
        // and a click goes through the confirmation, the creation and then removal of one item
        // with an account save.
        if (Inventory.Instance.HasItem(itemId))
        {
            PriceText.text = "x " + Inventory.Instance.GetItemQuantity(itemId);
            BuyButton.onClick.AddListener(
                () => OnPurchaseTrigger(
                    () =>
                    {
                        OnPurchaseSuccess(() =>
                        {
                            Inventory.Instance.RemoveItem(itemId, 1);
                            SaveManager.Instance.SaveAccount();
                        });
                    }
                )
            );
            return;
        }


        // On the paid path a PelnerixIapButton attached by an earlier call is kept as is, and the
        // price text is left unchanged.
        if (BuyButton.gameObject.GetComponent<PelnerixIapButton>())
        {
            return;
        }


        // The added component gets the article, its key as product id, OnPurchaseTrigger as
        // pre-purchase action and OnPurchaseSuccess with no item to spend.
        var button = BuyButton.gameObject.AddComponent<PelnerixIapButton>();
        button.OnPurchaseSuccess = () => OnPurchaseSuccess();
        button.Article = article;
        button.ProductId = key;
        button.PrePurchaseAction = OnPurchaseTrigger;
        button.OnPurchaseCompleteText = "IncubatorCreatePet";
        // Two decimals followed directly by the currency code, e.g. 1.99 with code USD gives
        // "1.99USD" in an English culture; the separators follow the current culture.
        PriceText.text = product.metadata.localizedPrice.ToString("n2") + product.metadata.isoCurrencyCode;
    }

    /// <summary>
    /// Shows breed, look and name for confirmation. onSuccess runs only on YES, and NO is the
    /// default button. An empty field gets a generated name; otherwise surrounding spaces are
    /// trimmed.
    /// </summary>
    void OnPurchaseTrigger(Action onSuccess)
    {
        _petName = string.IsNullOrEmpty(NameField.text) ? NameGenerator.GenPetName() : NameField.text.Trim();

        var c = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        // The message holds three lines: the translated breed name, taken from the enum member
        // name (e.g. Tofu), the evolution description and the chosen name, all inserted into
        // INCUBATOR_CONFIRMATION.
        var evolutionTypeTranslated = TranslationBase.Instance.GetTranslationFor(Enum.GetName(typeof(NetworkMenkoiType), _petType));
        evolutionTypeTranslated += "\n" + TranslationBase.Instance.GetTranslationFor(GetPetTypeDesc());
        evolutionTypeTranslated += "\n" + _petName;
        c.Message.text = TranslationBase.Instance.GetTranslationFor("INCUBATOR_CONFIRMATION", evolutionTypeTranslated);
        c.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"),
            delegate
            {
                onSuccess();
            });

        c.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"));
        c.ScrollIn();
    }

    public void SelectEditor()
    {
        EditorButton.SetSelected(true);
        IncubatorButton.SetSelected(false);

        EditorParent.SetActive(true);
        IncubatorParent.SetActive(false);
    }

    public void SelectIncubator()
    {
        IncubatorButton.SetSelected(true);
        EditorButton.SetSelected(false);

        EditorParent.SetActive(false);
        IncubatorParent.SetActive(true);

        // On the first visit the index is -1, so NextIncubator moves it to 0 and displays it;
        // later visits keep the position.
        if (_currentIncubatorIndex == -1)
        {
            NextIncubator();
        }
    }

    public void PreviousIncubator()
    {
        // Wraps below 0 to the last entry of the live list: with three incubators, index 0 becomes
        // 2.
        _currentIncubatorIndex--;
        if (_currentIncubatorIndex < 0)
        {
            _currentIncubatorIndex = IncubatorManager.Instance.Incubators().Count - 1;
        }

        RefreshCurrentIncubator();
    }

    public void NextIncubator()
    {
        // Wraps past _maxIndex to 0: with _maxIndex 2, index 2 becomes 0. With an empty list the
        // index becomes 0 and RefreshCurrentIncubator returns early.
        _currentIncubatorIndex++;
        if (_currentIncubatorIndex > _maxIndex)
        {
            _currentIncubatorIndex = 0;
        }

        RefreshCurrentIncubator();
    }

    /// <summary>
    /// Only one countdown runs at a time; RefreshCurrentIncubator stops the previous one before
    /// starting another.
    /// </summary>
    private Coroutine _currentUpdateTimeCoroutine;
    private const float MinShakeDuration = 2F;
    private const float MaxShakeDuration = 8F;
    /// <summary>
    /// Absolute Time.time at which Update next shakes the egg; the shake duration constants are in
    /// seconds.
    /// </summary>
    private float _nextEggShakeTime;

    /// <summary>
    /// Recomputes the remaining time from the clock each second, writes days, hours, minutes and
    /// seconds with a small punch on the text, and ends on its own once the incubator has ended,
    /// leaving the last text shown.
    /// </summary>
    private IEnumerator UpdateTime(Incubator incubator)
    {
        while (true)
        {
            if (incubator.Ended())
            {
                yield break;
            }

            var remainingTime = incubator.RemainingTime();
            IncubatorRemainingTimeText.text = TranslationBase.Instance.GetTranslationFor(
                "FormatedDayHourMinuteSecond", remainingTime.Days, remainingTime.Hours,
                remainingTime.Minutes, remainingTime.Seconds
            );

            IncubatorRemainingTimeText.transform.DOPunchScale(Vector3.one * 0.05F, 0.25F);
            yield return new WaitForSeconds(1F);
        }
    }

    public void SendToGarden()
    {
        var incubators = IncubatorManager.Instance.Incubators();

        // Nothing is sent when the list is empty.
        if (incubators.Count == 0)
        {
            return;
        }

        // The loading canvas covers the screen until the result box is handled.
        _loadingCanvas = Instantiate(GameHandler.Instance.GenericLoadingCanvas);

        // Captured before the request, so both callbacks work on this incubator even if the index
        // changes meanwhile.
        var currentIncubator = incubators[_currentIncubatorIndex];

        DofusPetsApi.Instance
            .IncubatorFinish(currentIncubator.Uid)
            .OnSuccess(
                () =>
                {
                    var breedId = currentIncubator.Breed.GetValueOrDefault();
                    var typeId = currentIncubator.Type.GetValueOrDefault();
                    // Unlocks the evolution for the incubator's breed and type locally, then saves
                    // the account.
                    User.Instance.UnlockEvolution(breedId, 4, typeId);
                    SaveManager.Instance.SaveAccount();

                    var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
                    box.Message.text = TranslationBase.Instance.GetTranslationFor("IncubatorSentPet");
                    box.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"),
                        () =>
                        {
                            // The list shrinks after the finish, so the view returns to the first
                            // incubator once the new list has come.
                            _currentIncubatorIndex = 0;
                            IncubatorManager.Instance.Refresh(() =>
                            {
                                OnIncubatorRefreshed();
                                RefreshCurrentIncubator();
                            });

                            // On success the canvas is removed only when OK is pressed, after the
                            // reload has started; on error it is removed right after the box
                            // appears.
                            Destroy(_loadingCanvas);
                        });
                    box.ScrollIn();
                }
            )
            .OnError(
                e =>
                {
                    Debug.LogWarning("Unable to send garden : " + e.ErrorCode + " > " + e.ErrorContent);
                    var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
                    box.Message.text = TranslationBase.Instance.GetTranslationFor("IncubatorSentPetError") + ' ' +
                                      e.ErrorCode;
                    box.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
                    box.ScrollIn();

                    Destroy(_loadingCanvas);
                }
            ).Call();
    }

    void RefreshCurrentIncubator()
    {
        var incubators = IncubatorManager.Instance.Incubators();

        if (incubators.Count == 0)
        {
            return;
        }

        // Progress is 0 to 1: with 7 days left of 14, 1 - 604800 / 1209600 = 0.5, which gives an
        // egg scale of 0.6 and a bar at 0.5. An ended incubator gives 1 and a scale of 0.7.
        var incubator = incubators[_currentIncubatorIndex];

        var relative = incubator.Ended() ? 1F : 1F - ((float)incubator.RemainingTime().TotalSeconds / IncubatorExtension.TotalSecondsDuration);

        // Scale grows from 0.5 at the start to 0.7 at the end.
        EggImage.transform.localScale = Vector3.one * 0.5F + Vector3.one * 0.2F * relative;
        EggImage.sprite = GetEggSpriteFromBreed(incubator.Breed.GetValueOrDefault());
        IncubatorPetFaceImage.sprite = GetPetSpriteFromIncubator(incubator);

        IncubatorProgressBar.value = relative;

        IncubatorPetNameText.text = incubator.Name;

        // Restarts the countdown for the newly shown incubator so two coroutines never write the
        // same text.
        if (_currentUpdateTimeCoroutine != null)
            StopCoroutine(_currentUpdateTimeCoroutine);
        _currentUpdateTimeCoroutine = StartCoroutine(UpdateTime(incubator));

        // Index shown 1-based.
        IncubatorIndexText.text = (_currentIncubatorIndex + 1).ToString();
        // An ended incubator swaps the egg slot for a pet preview built from its breed and type.
        if (incubator.Ended())
        {
            IncubatorSlotParent.SetActive(false);
            PetParent.SetActive(true);
            IncubatorEndedIndexText.text = (_currentIncubatorIndex + 1).ToString();

            SetPetAnimation(incubator);
        }
        else
        {
            IncubatorSlotParent.SetActive(true);
            PetParent.SetActive(false);
        }
    }

    private void SetPetAnimation(Incubator incubator = null)
    {
        // Without an incubator this previews evolution type 1 and breed 0; age is always 3.
        _fakePet.PetData = new PetData
        {
            Age = 3,
            EvolutionTypeId = incubator == null ? 1 : incubator.Type.GetValueOrDefault(),
            MenkoiTypeId = incubator == null ? 0 : incubator.Breed.GetValueOrDefault()
        };
        PetAnimationHandler.Enabled = true;
        PetAnimationHandler.PlugToData(_fakePet);
        PetAnimationHandler.RefreshScaleByEvolutionType();
        PetAnimationHandler.UpdateStaticAnim();
        PetAnimationHandler.ResetStaticAnim();
    }

    /// <summary>
    /// Picks the egg sprite per breed; an unknown breed gets null.
    /// </summary>
    Sprite GetEggSpriteFromBreed(int breedId)
    {
        if (breedId == (int)NetworkMenkoiType.Tofu)
        {
            return TofuEggSprite;
        }

        if (breedId == (int)NetworkMenkoiType.Chacha)
        {
            return ChachaEggSprite;
        }

        if (breedId == (int)NetworkMenkoiType.Boune)
        {
            return BouneEggSprite;
        }

        if (breedId == (int)NetworkMenkoiType.Dragon)
        {
            return DragonEggSprite;
        }

        return null;
    }

    void RefreshShakeDuration()
    {
        if (_currentIncubatorIndex < 0)
            return;

        var incubators = IncubatorManager.Instance.Incubators();

        if (incubators.Count == 0)
        {
            return;
        }

        var incubator = incubators[_currentIncubatorIndex];

        // The next shake comes after a random delay between 2 and 8 - 4 × progress seconds, e.g.
        // Range(2, 6) at half progress and Range(2, 4) once ended, so eggs closer to hatching
        // shake more often.
        var relative = incubator.Ended() ? 1F : 1F - ((float) incubator.RemainingTime().TotalSeconds / IncubatorExtension.TotalSecondsDuration);
        var duration = UnityEngine.Random.Range(MinShakeDuration, MaxShakeDuration - (relative * 4F));
        _nextEggShakeTime = Time.time + duration;
    }

    void Update()
    {
        if (_currentIncubatorIndex < 0)
        {
            return;
        }

        // Nothing happens until the scheduled time passes, and the next time is scheduled before
        // this shake.
        if (_nextEggShakeTime > Time.time)
        {
            return;
        }

        RefreshShakeDuration();

        var incubators = IncubatorManager.Instance.Incubators();

        if (incubators.Count == 0)
        {
            return;
        }

        var incubator = incubators[_currentIncubatorIndex];

        var relative = incubator.Ended() ? 1F : 1F - ((float) incubator.RemainingTime().TotalSeconds / IncubatorExtension.TotalSecondsDuration);

        var rect = EggImage.GetComponent<RectTransform>();

        // A 20% chance of a scale shake lasting 0.3 to 0.7 s with strength 0.075 to 0.1.
        if (UnityEngine.Random.Range(0F, 1F) < 0.2F)
        {
            rect.DOShakeScale(0.2F + UnityEngine.Random.Range(0.1F, 0.5F), 0.05F + UnityEngine.Random.Range(0.025F, 0.05F)).Play();
        }
        else
        {
            // Otherwise the egg tilts back and then forward by 2 to 4 + progress degrees and
            // returns to zero, 0.4 s in all.
            DOTween.Sequence()
                .Append(rect.DORotate((Vector3.back * UnityEngine.Random.Range(2F, 4F + (relative))), 0.1F))
                .Append(rect.DORotate((Vector3.forward * UnityEngine.Random.Range(2F, 4F + (relative))), 0.2F))
                .Append(rect.DORotate(Vector3.zero, 0.1F));
        }
    }
}

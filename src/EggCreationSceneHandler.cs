using System;
using System.Collections;
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scenes/EggCreation: a player without a pet picks a breed and a name (typed, or a random one).
/// The pet is created on the game service (only in the local save when offline) and its egg shows;
/// Egg and EggInputManager hatch it, then the pet and its HUD appear, and the game goes on in main.
/// </summary>
public class EggCreationSceneHandler : MonoBehaviour
{
    private const int PetLayer = 8;

    public Button TofuButton;
    public Button ChachaButton;
    public Button BouneButton;
    public Button DragonButton;
    public InputField PetName;
    public Button RandomNameButton;
    public Button ValidateButton;
    public Egg Egg;

    private int _breed = -1;
    private bool _hatching;

    protected virtual void Awake()
    {
        // The pet waits for its egg to break, and the HUD fades in then (Egg.OnEnd). The egg
        // shows once the pet exists, since it is drawn after the pet's breed.
        Pet.Instance.gameObject.SetActive(false);
        CanvasGroup hud = Pet.Instance.InGameUiController.GetComponent<CanvasGroup>();
        hud.alpha = 0;
        hud.interactable = false;
        Egg.gameObject.layer = PetLayer;
        Egg.gameObject.SetActive(false);
    }

    protected virtual void Start()
    {
        TofuButton.onClick.AddListener(() => SelectBreed(NetworkMenkoiType.Tofu));
        ChachaButton.onClick.AddListener(() => SelectBreed(NetworkMenkoiType.Chacha));
        BouneButton.onClick.AddListener(() => SelectBreed(NetworkMenkoiType.Boune));
        DragonButton.onClick.AddListener(() => SelectBreed(NetworkMenkoiType.Dragon));
        PetName.onValueChanged.AddListener(_ => CheckFields());
        RandomNameButton.onClick.AddListener(() => PetName.text = NameGenerator.GenPetName());
        ValidateButton.onClick.AddListener(Create);
        CheckFields();
    }

    private void SelectBreed(NetworkMenkoiType breed)
    {
        _breed = (int)breed;
        CheckFields();
    }

    private void CheckFields()
    {
        ValidateButton.interactable = _breed >= 0 && !string.IsNullOrEmpty(PetName.text.Trim());
    }

    private void Create()
    {
        ValidateButton.interactable = false;
        var creation = new Creation
        {
            Name = PetName.text.Trim(),
            Breed = _breed,
            BirthDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz")
        };
        if (ConnectionType.Instance.Type == ConnectionType.CType.Offline)
        {
            Hatch(LocalMenkoi(creation));
            return;
        }
        DofusPetsApi.Instance.MenkoiCreate(creation)
            .OnSuccess(Hatch)
            .OnError(OnCreateError)
            .Call();
    }

    /// <summary>
    /// Offline, the pet is made here as the game service would, and lives in the local save.
    /// </summary>
    private static Menkoi LocalMenkoi(Creation creation)
    {
        return new Menkoi
        {
            Uid = Guid.NewGuid().ToString("N"),
            SaveDate = creation.BirthDate,
            Gift = creation.BirthDate,
            Creation = creation,
            Evolution = new Evolution { Age = 0, Type = 0 },
            Customization = new Customization(),
            Decoration = new Com.Pelnerix.Dofuspets.Swagger.Model.Decoration(),
            Meters = new Meters { States = new List<int?>(), Poos = new List<Poo>() },
            Refusals = new List<Refusal>()
        };
    }

    private void Hatch(Menkoi menkoi)
    {
        var petData = new PetData();
        petData.FromNetwork(menkoi);
        // A new pet starts with its gauges full, the default background and poo.
        float max = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
        petData.Health = max;
        petData.Happiness = max;
        petData.Hungriness = max;
        petData.Energy = max;
        petData.Background = PetSettingsHandler.Instance.PetSettings.DefaultBackgroundItemId;
        petData.PooItemId = PetSettingsHandler.Instance.PetSettings.DefaultPooItemId;

        GameHandler.Instance.NewPet = true;
        GameHandler.Instance.SetPetData(petData);
        SaveManager.Instance.SavePet();

        TofuButton.gameObject.SetActive(false);
        ChachaButton.gameObject.SetActive(false);
        BouneButton.gameObject.SetActive(false);
        DragonButton.gameObject.SetActive(false);
        PetName.gameObject.SetActive(false);
        RandomNameButton.gameObject.SetActive(false);
        ValidateButton.gameObject.SetActive(false);
        Egg.gameObject.SetActive(true);
        _hatching = true;
        OnEggShown();
    }

    protected virtual void OnEggShown()
    {
    }

    /// <summary>
    /// Once the egg has broken and the pet shown, the pet lives on in main.
    /// </summary>
    protected virtual void OnHatched()
    {
        SceneHandler.Load(SceneHandler.Main);
    }

    private void Update()
    {
        if (_hatching && Pet.Instance.gameObject.activeSelf)
        {
            _hatching = false;
            StartCoroutine(AfterHatch());
        }
    }

    private IEnumerator AfterHatch()
    {
        // The pet's win animation plays before the scene changes.
        yield return new WaitForSeconds(2f);
        OnHatched();
    }

    private void OnCreateError(ApiException e)
    {
        CheckFields();
        var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("VerifyConnection") + " (" + e.ErrorCode + ")";
        messageBox.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
        messageBox.ScrollIn();
    }
}

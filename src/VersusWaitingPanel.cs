/*
 * OnEnable clears the list and asks VersusRequestManager to refresh, then builds one
 * VersusWaitingFriend row per cached request and initialises the selection group. A row's Play
 * checks the player's pet, records the challenge in GameHandler and selects its game. Refuse
 * deletes the request on the server and removes the row only once that succeeds; a failure shows
 * an error box.
 */
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;

/// <summary>
/// The challenges received. Each enable refreshes the list from the server. Playing one starts its
/// game in versus mode with the request to beat; the end of the round sends the result. Refusing
/// deletes the request.
/// </summary>
[RequireComponent(typeof(SelectionButtonGroup))]
public class VersusWaitingPanel : MonoBehaviour
{
    public RectTransform List;
    public VersusWaitingFriend RequestPrefab;
    public GameObject NoRequestPanel;

    SelectionButtonGroup _btnGroup;

    void Awake()
    {
        _btnGroup = GetComponent<SelectionButtonGroup>();
    }

    void OnEnable()
    {
        Clear();
        NoRequestPanel.SetActive(false);
        VersusRequestManager.Instance.Refresh(() =>
        {
            // The panel may have been closed while the list was loading.
            if (this == null || !isActiveAndEnabled) return;
            Build();
        });
    }

    void OnDisable()
    {
        Clear();
    }

    void Clear()
    {
        // The group's button list is cleared with the rows so it never keeps buttons of destroyed
        // rows.
        _btnGroup.Buttons.Clear();
        foreach (Transform child in List.transform)
        {
            Destroy(child.gameObject);
        }
    }

    void Build()
    {
        Clear();
        var requests = VersusRequestManager.Instance.Requests();
        // An empty list shows the no-request panel.
        NoRequestPanel.SetActive(requests.Count <= 0);
        requests.ForEach(ToUiRequest);
        // Init runs after every row's button has been added.
        _btnGroup.Init();
    }

    void ToUiRequest(VersusRequest request)
    {
        var ui = Instantiate(RequestPrefab, List.transform, false);
        ui.transform.localScale = Vector3.one;
        ui.InitWith(request);
        ui.OnPlay += () => Play(request);
        ui.OnRefuse += () => Refuse(ui, request);
        _btnGroup.Buttons.Add(ui.GetComponent<SelectionButton>());
    }

    /// <summary>
    /// Static: uses only the request and global handlers, not the panel.
    /// </summary>
    static void Play(VersusRequest request)
    {
        var pet = GameHandler.Instance.PetDataController;
        // Half the settings' maximum: with a maximum of 10, the pet needs at least 5 energy.
        var energyNeeded = PetSettingsHandler.Instance.PetSettings.MiniGameEnergyMaxCount * 0.5f;
        // Sleep or freeze is checked first, so that message wins over the tiredness one.
        if (pet.IsSleeping() || pet.IsFrozen())
        {
            Box("NoPlayPetAsleep", pet.Name);
            return;
        }
        if (pet.Energy < energyNeeded)
        {
            Box("TOO_TIRED_TO_PLAY", pet.Name);
            return;
        }

        DataAnalyzeManager.Instance.Send(new VersusAccepted { Request = request.Uid, Game = request.GameId ?? 0 });
        // Set before SelectMiniGame so the game can find it when it starts;
        // SnakeGameHandler.StartGame switches to versus mode when it is set.
        GameHandler.Instance.MiniGameVersusInfo = new MiniGameVersusInfo { RequestToBeat = request };
        // The level comes from the pet settings' versus level.
        GameHandler.Instance.SelectMiniGame(request.GameId ?? 0, PetSettingsHandler.Instance.PetSettings.VersusMiniGameLevel);
    }

    void Refuse(VersusWaitingFriend ui, VersusRequest request)
    {
        DofusPetsApi.Instance.VersusRequestDelete(request.Uid)
            .OnSuccess(() =>
            {
                DataAnalyzeManager.Instance.Send(new VersusRefused { Request = request.Uid, Game = request.GameId ?? 0 });
                VersusRequestManager.Instance.Requests().Remove(request);
                // The row may have been destroyed meanwhile, when the panel was disabled and
                // cleared.
                if (ui != null)
                {
                    _btnGroup.Buttons.Remove(ui.GetComponent<SelectionButton>());
                    Destroy(ui.gameObject);
                }
                NoRequestPanel.SetActive(VersusRequestManager.Instance.Requests().Count <= 0);
            })
            .OnError(e =>
            {
                // On error the request stays listed and can be refused again.
                Debug.LogWarning("Unable to refuse versus request : " + e.ErrorCode);
                var box = MessageBox2.Instance.Create();
                box.Message.text = TranslationBase.Instance.GetTranslationFor("VersusRefuseError") + " (" + e.ErrorCode + ")";
                box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
                box.ScrollIn();
            })
            .Call();
    }

    static void Box(string key, string petName)
    {
        var box = MessageBox2.Instance.Create();
        // The translation takes the pet name as its argument; the single red OK button is also the
        // default, so Back closes the box.
        box.Message.text = TranslationBase.Instance.GetTranslationFor(key, petName);
        box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
        box.ScrollIn();
    }
}

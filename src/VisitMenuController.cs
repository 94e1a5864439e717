/*
 * Switches the visit menu between a friends panel and a ladder panel, keeping the open tab's
 * button selected and non-interactable. A third button starts a random visit. Enabling the menu
 * always opens the friends panel and registers back input to the main scene, and disabling it
 * deselects both tabs. A random visit asks the API for pet ids and drops the player's own pet. It
 * then loads the friend-visit scene with that list and zero creeps, or shows a translated error
 * box on failure.
 */
using System.Collections.Generic;
using System.Linq;
using Pelnerix.OMG.Audio;
using IO.Swagger.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class VisitMenuController : MonoBehaviour
{
    public Button BtnFriends;
    public Button BtnLadder;
    public Button BtnTinder;

    public RectTransform PanelFriends;
    public RectTransform PanelLadder;

    private SelectionButton _selectionFriends;
    private SelectionButton _selectionLadder;

    private void Awake()
    {
        BtnFriends.onClick.AddListener(OpenFriends);
        BtnLadder.onClick.AddListener(OpenLadder);
        BtnTinder.onClick.AddListener(OpenTinder);
    }

    private void OnEnable()
    {
        // unlocker input
        GlobalInputManager.Instance.OnBack(() => SceneHandler.Load("Scenes/main"));

        OpenFriends();
    }

    private void OnDisable()
    {
        SelectFriends(false);
        SelectLadder(false);
    }

    public void OpenFriends()
    {
        AudioManager.Play("event:/GUI/GUI_FXFriendMenu");

        SelectFriends(true);
        SelectLadder(false);
        PanelFriends.gameObject.SetActive(true);
        PanelLadder.gameObject.SetActive(false);
    }

    public void OpenLadder()
    {
        AudioManager.Play("event:/GUI/GUI_FXFriendMenu");

        SelectFriends(false);
        SelectLadder(true);
        PanelFriends.gameObject.SetActive(false);
        PanelLadder.gameObject.SetActive(true);
    }

    public void CloseAll()
    {
        SelectFriends(false);
        SelectLadder(false);
        PanelFriends.gameObject.SetActive(false);
        PanelLadder.gameObject.SetActive(false);
    }

    private void SelectFriends(bool selected)
    {
        // The selection component is looked up on first use and cached, so this works even when
        // OnDisable runs before any tab has been opened.
        if (_selectionFriends == null)
            _selectionFriends = BtnFriends.GetComponent<SelectionButton>();

        // The open tab is made non-interactable, so pressing it again does nothing.
        BtnFriends.interactable = !selected;
        _selectionFriends.SetSelected(selected);
    }

    private void SelectLadder(bool selected)
    {
        if (_selectionLadder == null)
            _selectionLadder = BtnLadder.GetComponent<SelectionButton>();

        BtnLadder.interactable = !selected;
        _selectionLadder.SetSelected(selected);
    }

    private static void OpenTinder()
    {
        DofusPetsApi.Instance.VisitRandom()
        .OnSuccess(r =>
        {
            // remove personal pets
            List<string> petUids = r.Pets.Where((petId, index) => petId != GameHandler.Instance.PetDataController.Uid).ToList();

            GameHandler.Instance.FriendVisit = new FriendVisitInfo { PetUids = petUids, Creeps = 0 };
            SceneHandler.Load("Scenes/FriendVisit2");
        })
        .OnError(VisitRandomErrorBox)
        .Call();
    }

    private static void VisitRandomErrorBox(ApiException e)
    {
        // A null exception is logged with code -1.
        Debug.LogWarning("[FRIEND VISIT] error : " + (e == null ? -1 : e.ErrorCode));

        UiMessageBoxController box = MessageBox2.Instance.Create();
        box.Message.text = TranslationBase.Instance.GetTranslationFor("FriendVisitRandomNotFound");
        box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
        box.ScrollIn();
    }
}

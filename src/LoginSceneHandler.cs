/*
 * Drives the login screen. Start wires the buttons and input fields, and each button then launches
 * one connection flow: Google, Facebook, login and password, or guest. The Google and Facebook
 * flows pass a Session to LaunchConnected, which stores it, sets the API bearer header and runs
 * LoadNetwork. The other flows take the same outcome callbacks directly. Those callbacks destroy
 * the loading overlay held in _loadingCanvas, then load a scene or offer an offline start. Guest
 * login first checks a stored terms-acceptance flag.
 */
using Com.Pelnerix.Dofuspets.Swagger.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoginSceneHandler : MonoBehaviour
{
    public Button ConnectGoogleButton;
    public Button ConnectFacebookButton;
    public Button PelnerixConnectButton;
    public InputField PelnerixLogin;
    public InputField PelnerixPassword;
    public Button CreateGuestButton;
    /// <summary>
    /// Overlay created by the credential and guest flows; every outcome callback destroys it, and
    /// each new attempt overwrites the reference.
    /// </summary>
    GameObject _loadingCanvas;

    public Button CreateAccountButton;
    public Button ForgotPasswordButton;

    // Use this for initialization
    private void Start()
    {
        ConnectionType.Instance.Type = ConnectionType.CType.Connecting;

        ConnectGoogleButton.onClick.AddListener(ConnectGoogle);
        ConnectFacebookButton.onClick.AddListener(ConnectFacebook);
        PelnerixConnectButton.onClick.AddListener(ConnectPelnerix);
        CreateGuestButton.onClick.AddListener(CheckGDPR);

        // The typed value is discarded because CheckEmptyFields rereads both fields, so editing
        // either one re-evaluates the button.
        PelnerixLogin.onValueChanged.AddListener(_ => OnEdit());
        PelnerixPassword.onValueChanged.AddListener(_ => OnEdit());

        CreateAccountButton.onClick.AddListener(GoToAccountCreation);
        ForgotPasswordButton.onClick.AddListener(GoToForgotPassword);

        GlobalInputManager.Instance.OnBack(SceneHandler.ApplicationQuitAction);

        // Starts disabled so the connect button stays off until both fields hold text; it only
        // changes again through CheckEmptyFields.
        PelnerixConnectButton.interactable = false;
    }

    public void OnEdit()
    {
        CheckEmptyFields();
    }

    private void CheckEmptyFields()
    {
        // Example: login "a" with an empty password makes IsNullOrEmpty true, so the button is
        // disabled; only two non-empty fields enable it.
        PelnerixConnectButton.interactable = !(string.IsNullOrEmpty(PelnerixLogin.text) || string.IsNullOrEmpty(PelnerixPassword.text));
    }

    void GoToAccountCreation()
    {
        var webview = Instantiate(GameHandler.Instance.WebViewPrefab);
        var script = webview.GetComponent<SampleWebView>();
        // The page address comes from the translation table under a key, so it can differ per
        // language.
        script.Url = TranslationBase.Instance.GetTranslationFor("CreateAccountUrl");
        script.Load();
    }

    void GoToForgotPassword()
    {
        var webview = Instantiate(GameHandler.Instance.WebViewPrefab);
        var script = webview.GetComponent<SampleWebView>();
        script.Url = TranslationBase.Instance.GetTranslationFor("ForgotPasswordUrl");
        script.Load();
    }

    void ConnectGoogle()
    {
        Debug.Log("[LOGIN] ConnectGoogle");
        // On success the Google flow hands its Session to LaunchConnected; no loading overlay is
        // created here.
        new ConnectGoogle(LaunchConnected).Start();
    }

    void ConnectFacebook()
    {
        Debug.Log("[LOGIN] ConnectFacebook");
        new ConnectFacebook(LaunchConnected).Start();
    }

    void ConnectPelnerix()
    {
        Debug.Log("[LOGIN] ConnectPelnerix");
        _loadingCanvas = Instantiate(GameHandler.Instance.GenericLoadingCanvas);
        new ConnectPelnerix()
        {
            // GoToLogin only removes the overlay, leaving the user on this scene to retry with the
            // same fields.
            GoToMain = GoToMain,
            GoToEggCreation = GoToEggCreation,
            GoToLogin = () => Destroy(_loadingCanvas),
            OnNoNetwork = OnNoNetwork
        }.Start(PelnerixLogin.text, PelnerixPassword.text);
    }

    void ConnectGuestMessage()
    {
        Debug.Log("[LOGIN] ConnectGuestMessage");

        //Show info message about link
        var msg = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        msg.Message.text = TranslationBase.Instance.GetTranslationFor("LinkWarningMessage");
        // Only OK proceeds to ConnectGuest; the default Cancel button just closes the box.
        msg.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"), ConnectGuest);
        msg.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("CANCEL"));
        msg.ScrollIn();
    }

    private void CheckGDPR()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so a player with no stored acceptance is
        // shown the terms prefab first.
        if (PlayerPrefs.GetInt("cgu") == 1)
            ConnectGuestMessage();
        else
        {
            var cguProvider = ((GameObject)Instantiate(Resources.Load("Prefabs/cnv_cgu"))).GetComponent<CGUProvider>();
            // Accepting the terms leads to the same warning box as the already-accepted path.
            cguProvider.OnAccept = ConnectGuestMessage;
        }
    }

    void ConnectGuest()
    {
        Debug.Log("[LOGIN] ConnectGuest");
        _loadingCanvas = Instantiate(GameHandler.Instance.GenericLoadingCanvas);
        new ConnectGuest()
        {
            GoToMain = GoToMain,
            GoToEggCreation = GoToEggCreation,
            GoToLogin = () => Destroy(_loadingCanvas),
            OnNoNetwork = OnNoNetwork
        }.Start();
    }

    void LaunchConnected(Session session)
    {
        Debug.Log("[LOGIN] LaunchConnected");
        // The session is stored before the game session starts and before the header is built from
        // session.Uid.
        DofusPetsSession.Instance.FromNetwork(session);
        PelnerixApi.Instance.StartGameSession();

        //First api call, start login to server by getting basic user info
        // Set before LoadNetwork starts so its API calls carry the session's bearer token.
        DofusPetsApi.Instance.ApiClient.DefaultHeader["Authorization"] = "Bearer " + session.Uid;
        // LoadNetwork reports through the same four callbacks as the credential and guest flows.
        new LoadNetwork()
        {
            GoToEggCreation = GoToEggCreation,
            GoToMain = GoToMain,
            GoToLogin = () => Destroy(_loadingCanvas),
            OnNoNetwork = OnNoNetwork
        }.Start();
    }

    void GoToEggCreation()
    {
        Destroy(_loadingCanvas);

        // When tutorial 0 is not done the player goes to the Tutorial scene; otherwise to
        // EggCreation.
        var next = User.Instance.IsTutorialDone(0) ? "Scenes/EggCreation" : "Scenes/Tutorial";
        SceneHandler.Load(next);
    }

    void GoToMain()
    {
        Destroy(_loadingCanvas);

        SceneHandler.Load("Scenes/main");
    }

    void OnNoNetwork()
    {
        Destroy(_loadingCanvas);

        var msg = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        msg.Message.text = TranslationBase.Instance.GetTranslationFor("NoConnectionWarningMessage");
        // YES starts an offline load; NO only dismisses the box, leaving the login screen usable.
        msg.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"), LaunchOffline);
        msg.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"));
        msg.ScrollIn();
    }

    static void LaunchOffline()
    {
        // The first lambda loads the main scene, and the second repeats GoToEggCreation's tutorial
        // check. Neither touches _loadingCanvas, which is why this method can be static.
        new LoadLocal(
        () => SceneHandler.Load("Scenes/main"),
        () =>
        {
            var next = User.Instance.IsTutorialDone(0) ? "Scenes/EggCreation" : "Scenes/Tutorial";
            SceneHandler.Load(next);
        }
            ).Start();
    }
}

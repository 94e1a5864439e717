/*
 * Requests a new guest account and, on success, removes any stored account and guest keys, stores
 * the guest login and password, and hands over to LoginGlobal with the same four navigation
 * callbacks; errors go to OnError.
 */
using System;
using IO.Swagger.Client;
using UnityEngine;

/// <summary>
/// Plays as a new guest: the studio creates a guest account, whose login and password are stored
/// in place of any earlier sign-in; LoginGlobal then signs in with them, as at the next start.
/// </summary>
public class ConnectGuest
{
    public Action GoToEggCreation;
    public Action GoToMain;
    public Action GoToLogin;
    public Action OnNoNetwork;

    public void Start()
    {
        Debug.Log("[CONNECT GUEST] CreateGuest");
        // The key is cleared before the request so it is made without any earlier session.
        PelnerixApi.Instance.ApiKey = string.Empty;
        PelnerixApi.Instance.CreateGuest()
            .OnSuccess(result =>
            {
                // Removing the old keys makes LoginGlobal sign in with the new guest login and
                // password.
                PlayerPrefs.DeleteKey(LoginGlobal.PrefPelnerixAccountApikey);
                PlayerPrefs.DeleteKey(LoginGlobal.PrefPelnerixAccountRefreshToken);
                PlayerPrefs.DeleteKey(LoginGlobal.PrefPelnerixGuestApiKey);
                PlayerPrefs.DeleteKey(LoginGlobal.PrefPelnerixGuestRefreshToken);
                PlayerPrefs.SetString(LoginGlobal.PrefPelnerixGuestLogin, result.Data.Login);
                PlayerPrefs.SetString(LoginGlobal.PrefPelnerixGuestPassword, result.Data.Password);
                PlayerPrefs.Save();
                new LoginGlobal
                {
                    GoToEggCreation = GoToEggCreation,
                    GoToMain = GoToMain,
                    GoToLogin = GoToLogin,
                    OnNoNetwork = OnNoNetwork
                }.Start();
            })
            .OnError(OnError)
            .Call();
    }

    private void OnError(ApiException e)
    {
        Debug.LogWarning("[CONNECT GUEST] error : " + e.ErrorCode);
        // Error code 0 means no response was received, so the no-network path runs instead of a
        // message box.
        if (e.ErrorCode == 0)
        {
            OnNoNetwork();
            return;
        }
        var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("PelnerixConnectError") + " (" + e.ErrorCode + ")";
        // Closing the box with OK leads back to the login screen.
        messageBox.SetDefaultButton(UiMessageBoxController.Color.Red,
            TranslationBase.Instance.GetTranslationFor("OK"), () => GoToLogin());
        messageBox.ScrollIn();
    }
}

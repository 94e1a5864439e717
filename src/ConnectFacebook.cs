using System;
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using Facebook.Unity;
using IO.Swagger.Client;
using UnityEngine;

/// <summary>
/// Facebook sign-in: the access token signs in to the game service, then onConnected gets the
/// session. The friends permission serves the Facebook friend search.
/// </summary>
public class ConnectFacebook
{
    private readonly Action<Session> _onConnected;

    public ConnectFacebook(Action<Session> onConnected)
    {
        _onConnected = onConnected;
    }

    public void Start()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(Start);
            return;
        }
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result =>
        {
            Debug.Log("[CONNECT FACEBOOK] logged in : " + FB.IsLoggedIn);
            if (!FB.IsLoggedIn) return;
            DofusPetsApi.Instance.AuthLoginFacebook(result.AccessToken.TokenString)
                .OnSuccess(session => _onConnected(session))
                .OnError(OnError)
                .Call();
        });
    }

    /// <summary>
    /// No network offers offline play, as the login screen does for its other sign-ins.
    /// </summary>
    private static void OnError(ApiException e)
    {
        var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        if (e.ErrorCode == 0)
        {
            messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("NoConnectionWarningMessage");
            messageBox.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"),
                () => new LoadLocal(() => SceneHandler.Load(SceneHandler.Main),
                    () => SceneHandler.Load(User.Instance.IsTutorialDone(0) ? SceneHandler.EggCreation : SceneHandler.Tutorial)).Start());
            messageBox.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"));
        }
        else
        {
            messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("PelnerixConnectError") + " (" + e.ErrorCode + ")";
            messageBox.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
        }
        messageBox.ScrollIn();
    }
}

using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using GooglePlayGames;
using IO.Swagger.Client;
using UnityEngine;

/// <summary>
/// Google sign-in: the Play Games account's token signs in to the game service, then onConnected
/// gets the session.
/// </summary>
public class ConnectGoogle
{
    private readonly Action<Session> _onConnected;

    public ConnectGoogle(Action<Session> onConnected)
    {
        _onConnected = onConnected;
    }

    public void Start()
    {
        PlayGamesPlatform.Instance.Authenticate(success =>
        {
            Debug.Log("[CONNECT GOOGLE] authenticated : " + success);
            if (!success) return;
            DofusPetsApi.Instance.AuthLoginGoogle(PlayGamesPlatform.Instance.GetIdToken())
                .OnSuccess(session => _onConnected(session))
                .OnError(OnError)
                .Call();
        });
    }

    /// <summary>
    /// No network offers offline play, as the login screen does for its other sign-ins. Facebook's
    /// sign-in shares it.
    /// </summary>
    internal static void OnError(ApiException e)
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

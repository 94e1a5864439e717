/*
 * Signs in with a typed login and password in a chain of requests: an API key is created and
 * stored as the account's, a token is made from it, the game server exchanges that token for a
 * session, and the session's uid becomes the bearer header before LoadNetwork starts with the same
 * callbacks. Every step sends failures to OnError.
 */
using System;
using Com.Pelnerix.Haapi.Swagger.Api;
using Com.Pelnerix.Haapi.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;

/// <summary>
/// Signs in with a typed studio login and password. The key is stored as the account's, so the next
/// start signs in with it; then the same steps as LoginGlobal lead to LoadNetwork.
/// </summary>
public class ConnectPelnerix
{
    public Action GoToEggCreation;
    public Action GoToMain;
    public Action GoToLogin;
    public Action OnNoNetwork;

    public void Start(string login, string password)
    {
        Debug.Log("[CONNECT PELNERIX] CreateApiKey");
        // The key is cleared first so the key request is made without an earlier session.
        PelnerixApi.Instance.ApiKey = string.Empty;
        PelnerixApi.Instance.CreateApiKey(login, password)
            .OnSuccess(OnCreateApiKey)
            .OnError(OnError)
            .Call();
    }

    private void OnCreateApiKey(RApiApi<ApiKey> result)
    {
        // The new key is set on the client as well as stored, since the token request that follows
        // uses this client.
        PelnerixApi.Instance.ApiKey = result.Data.Key;
        PlayerPrefs.SetString(LoginGlobal.PrefPelnerixAccountApikey, result.Data.Key);
        PlayerPrefs.SetString(LoginGlobal.PrefPelnerixAccountRefreshToken, result.Data.RefreshToken);
        PlayerPrefs.Save();

        PelnerixApi.Instance.CreateToken()
            .OnSuccess(token => DofusPetsApi.Instance.AuthLoginPelnerix(token.Data._Token)
                .OnSuccess(LaunchConnected)
                .OnError(OnError)
                .Call())
            .OnError(OnError)
            .Call();
    }

    private void LaunchConnected(Com.Pelnerix.Dofuspets.Swagger.Model.Session session)
    {
        DofusPetsSession.Instance.FromNetwork(session);
        PelnerixApi.Instance.StartGameSession();
        // Later game requests carry the session uid as a bearer token.
        DofusPetsApi.Instance.ApiClient.DefaultHeader["Authorization"] = "Bearer " + session.Uid;
        new LoadNetwork
        {
            GoToEggCreation = GoToEggCreation,
            GoToMain = GoToMain,
            GoToLogin = GoToLogin,
            OnNoNetwork = OnNoNetwork
        }.Start();
    }

    private void OnError(ApiException e)
    {
        Debug.LogWarning("[CONNECT PELNERIX] error : " + e.ErrorCode);
        if (e.ErrorCode == 0)
        {
            OnNoNetwork();
        }
        else if (e.ErrorCode == 601 || e.ErrorCode == 602)
        {
            LoginError.ErrorBox(e.ErrorContent, () => GoToLogin());
        }
        else
        {
            var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("PelnerixConnectError") + " (" + e.ErrorCode + ")";
            messageBox.SetDefaultButton(UiMessageBoxController.Color.Red,
                TranslationBase.Instance.GetTranslationFor("OK"), () => GoToLogin());
            messageBox.ScrollIn();
        }
    }
}

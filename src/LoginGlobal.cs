/*
 * Automatic sign-in driven by values kept in PlayerPrefs. The shared PelnerixApi.Instance.ApiKey
 * is set before each Pelnerix request, and every refresh or key creation writes the returned key
 * and refresh token back to PlayerPrefs right away. All request failures go through OnError, which
 * chooses between no network, a login error box and a generic box. On success the four navigation
 * actions are handed unchanged to a new LoadNetwork.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using Com.Pelnerix.Haapi.Swagger.Api;
using Com.Pelnerix.Haapi.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;

/// <summary>
/// Picks the sign-in path in this order: stored account key, stored guest key, stored guest
/// credentials, else the login screen. Every successful path ends with CreateToken,
/// AuthLoginPelnerix and then LoadNetwork.
/// </summary>
public class LoginGlobal
{
    /// <summary>
    /// The account and guest logins each keep a key and refresh token pair; the stored guest login
    /// and password are used only to create a new guest key.
    /// </summary>
    public const string PrefPelnerixAccountApikey = "pelnerix.account.apiKey";
    public const string PrefPelnerixAccountRefreshToken = "pelnerix.account.refreshToken";
    public const string PrefPelnerixGuestApiKey = "pelnerix.guest.apiKey";
    public const string PrefPelnerixGuestRefreshToken = "pelnerix.guest.refreshToken";
    public const string PrefPelnerixGuestLogin = "pelnerix.guest.login";
    public const string PrefPelnerixGuestPassword = "pelnerix.guest.pass";
    public Action GoToEggCreation;
    public Action GoToMain;
    public Action GoToLogin;
    public Action OnNoNetwork;

    public LoginGlobal()
    {
    }

    public void Start()
    {
        Debug.Log("[LOGIN GLOBAL] Start");
        var apiKey = PlayerPrefs.GetString(PrefPelnerixAccountApikey);

        // A missing account key moves on to the guest chain, but a key stored without its refresh
        // token goes straight to the login screen.
        if (string.IsNullOrEmpty(apiKey))
        {
            LoginWithGuestApiKey();
            return;
        }

        var refreshToken = PlayerPrefs.GetString(PrefPelnerixAccountRefreshToken);
        if (string.IsNullOrEmpty(refreshToken))
        {
            GoToLogin();
            return;
        }

        // The stored key becomes the current key before the refresh request is sent.
        PelnerixApi.Instance.ApiKey = apiKey;

        Debug.Log("[LOGIN GLOBAL] Refresh Pelnerix ApiKey");
        PelnerixApi.Instance.RefreshApiKey(refreshToken)
            .OnSuccess(result =>
            {
                ApiKey apiKeyData = result.Data;
                PelnerixApi.Instance.ApiKey = apiKeyData.Key;

                // The refreshed key and refresh token both replace the stored ones and are saved
                // at once, so the next Start uses the new pair.
                PlayerPrefs.SetString(PrefPelnerixAccountApikey, apiKeyData.Key);
                PlayerPrefs.SetString(PrefPelnerixAccountRefreshToken, apiKeyData.RefreshToken);
                PlayerPrefs.Save();

                CreateToken();
            })
            .OnError(OnError)
            .Call();
    }

    public void LoginWithGuestApiKey()
    {
        Debug.Log("[LOGIN GLOBAL] LoginWithGuestApiKey");
        var apiKey = PlayerPrefs.GetString(PrefPelnerixGuestApiKey);

        // Same steps as the account path, using the guest preferences; with no guest key it falls
        // through to the stored credentials.
        if (string.IsNullOrEmpty(apiKey))
        {
            LoginWithPassword();
            return;
        }

        var refreshToken = PlayerPrefs.GetString(PrefPelnerixGuestRefreshToken);
        if (string.IsNullOrEmpty(refreshToken))
        {
            GoToLogin();
            return;
        }

        PelnerixApi.Instance.ApiKey = apiKey;

        Debug.Log("[LOGIN GLOBAL] Refresh Guest ApiKey");
        PelnerixApi.Instance.RefreshApiKey(refreshToken)
            .OnSuccess(result =>
            {
                ApiKey apiKeyData = result.Data;
                PelnerixApi.Instance.ApiKey = apiKeyData.Key;

                PlayerPrefs.SetString(PrefPelnerixGuestApiKey, apiKeyData.Key);
                PlayerPrefs.SetString(PrefPelnerixGuestRefreshToken, apiKeyData.RefreshToken);
                PlayerPrefs.Save();

                CreateToken();
            })
            .OnError(OnError)
            .Call();
    }

    private void LoginWithPassword()
    {
        Debug.Log("[LOGIN GLOBAL] LoginWithPassword");

        var login = PlayerPrefs.GetString(PrefPelnerixGuestLogin);
        var pass = PlayerPrefs.GetString(PrefPelnerixGuestPassword);

        if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(pass))
        {
            Debug.Log("[LOGIN GLOBAL] No account stored");
            GoToLogin();
        }
        else
        {
            CreateApiKey(login, pass);
        }
    }

    private void CreateApiKey(string login, string password)
    {
        Debug.Log("[LOGIN GLOBAL] CreateApiKey");

        // Any key left from an earlier step is cleared before a new key is created from the
        // credentials.
        PelnerixApi.Instance.ApiKey = string.Empty;
        PelnerixApi.Instance.CreateApiKey(login, password)
            .OnSuccess(OnCreateApiKey)
            .OnError(OnError)
            .Call();
    }

    private void OnCreateApiKey(RApiApi<ApiKey> result)
    {
        ApiKey apiKey = result.Data;
        PelnerixApi.Instance.ApiKey = apiKey.Key;

        // The new key is stored as the guest pair, so the next launch takes the guest key path
        // instead of sending the password again.
        PlayerPrefs.SetString(PrefPelnerixGuestApiKey, apiKey.Key);
        PlayerPrefs.SetString(PrefPelnerixGuestRefreshToken, apiKey.RefreshToken);
        PlayerPrefs.Save();

        CreateToken();
    }

    private void CreateToken()
    {
        Debug.Log("[LOGIN GLOBAL] CreateToken");
        PelnerixApi.Instance.CreateToken()
            .OnSuccess(Login)
            .OnError(OnError)
            .Call();
    }

    private void Login(RAccountApi<Com.Pelnerix.Haapi.Swagger.Model.Token> result)
    {
        Com.Pelnerix.Haapi.Swagger.Model.Token token = result.Data;
        Debug.Log("[LOGIN GLOBAL] AuthLogin");

        // The Pelnerix token is exchanged for a DofusPets session.
        DofusPetsApi.Instance.AuthLoginPelnerix(token._Token)
            .OnSuccess(LaunchConnected)
            .OnError(OnError)
            .Call();
    }

    private void LaunchConnected(Com.Pelnerix.Dofuspets.Swagger.Model.Session session)
    {
        Debug.Log("[LOGIN GLOBAL] LaunchConnected");
        DofusPetsSession.Instance.FromNetwork(session);
        PelnerixApi.Instance.StartGameSession();

        // The session Uid becomes the bearer value on the DofusPets client; this has to happen
        // before LoadNetwork makes its DofusPets calls.
        DofusPetsApi.Instance.ApiClient.DefaultHeader["Authorization"] = "Bearer " + session.Uid;

        // The same four actions are passed on, so LoadNetwork's outcomes reach the same navigation
        // handlers.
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
        Debug.LogWarning("[LOGIN GLOBAL] error : " + e.ErrorCode);
        // Code 0 means no network, 601 and 602 show a reason box parsed from the response body,
        // and any other code shows a generic box with the code. Every box's OK leads to the login
        // screen.
        if (e.ErrorCode == 0)
        {
            OnNoNetwork();
        }
        else if (e.ErrorCode == 601)
        {
            LoginError.ErrorBox(e.ErrorContent, () => { GoToLogin(); });
        }
        else if (e.ErrorCode == 602)
        {
            LoginError.ErrorBox(e.ErrorContent, () => { GoToLogin(); });
        }
        else
        {
            var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("PelnerixConnectError") + " (" + e.ErrorCode + ")";
            messageBox.SetDefaultButton(UiMessageBoxController.Color.Red,
                TranslationBase.Instance.GetTranslationFor("OK"), () => { GoToLogin(); });
            messageBox.ScrollIn();
        }
    }
}

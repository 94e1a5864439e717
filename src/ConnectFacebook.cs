using System;
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using Facebook.Unity;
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
                .OnError(ConnectGoogle.OnError)
                .Call();
        });
    }
}

using System;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Signs the player in to Facebook when needed (initialising the SDK first), asking for the
/// friend list permission, then calls onSuccess; a cancelled or failed sign-in calls onError.
/// </summary>
public static class FacebookManager
{
    private static readonly List<string> Permissions = new List<string> { "public_profile", "user_friends" };

    public static void Login(Action onSuccess, Action onError)
    {
        if (!FB.IsInitialized)
        {
            FB.Init(() =>
            {
                if (FB.IsInitialized)
                {
                    Login(onSuccess, onError);
                }
                else if (onError != null)
                {
                    onError();
                }
            });
            return;
        }

        if (FB.IsLoggedIn)
        {
            if (onSuccess != null) onSuccess();
            return;
        }

        FB.LogInWithReadPermissions(Permissions, result =>
        {
            if (FB.IsLoggedIn)
            {
                if (onSuccess != null) onSuccess();
            }
            else if (onError != null)
            {
                onError();
            }
        });
    }
}

// Stand-in for the Facebook SDK (Facebook.Unity): logs in a local user whose token derives from the device id; graph requests answer locally.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
    }

    class Result : IGraphResult, ILoginResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public Texture2D Texture { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            // Sets the flag and calls back at once, whereas the SDK sets itself up asynchronously
            // before it calls back.
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // Permissions are ignored and no login dialog appears, so the result here is never
            // Cancelled or in error, unlike the SDK.
            AccessToken.CurrentAccessToken = new AccessToken("fb-" + Hash("token"), Hash("id").Substring(0, 16));
            callback?.Invoke(new Result { AccessToken = AccessToken.CurrentAccessToken, ResultDictionary = new Dictionary<string, object>() });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        // Answers picture requests with a blank picture of the asked size, "/me" with the local user
        // id, and friend lists with the other Facebook identities the servers' stand-in knows.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // The method and formData are ignored, and the callback runs before API returns,
            // whereas the SDK sends the request to the Graph API and answers once it completes.
            Result r = new Result { ResultDictionary = new Dictionary<string, object>() };
            string path = query.Split('?')[0];
            if (path.EndsWith("/picture"))
                r.Texture = new Texture2D(Size(query, "width"), Size(query, "height"));
            else if (path.EndsWith("/friends"))
            {
                try { r.ResultDictionary["data"] = IO.Swagger.Client.ServerStore.FacebookFriends(AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : null); }
                catch (IO.Swagger.Client.ApiException e) { r.Error = e.Message; }
            }
            else if (path == "/me" || path == "me")
                r.ResultDictionary["id"] = AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : null;
            else
                r.Error = "Unsupported graph request: " + query;
            callback?.Invoke(r);
        }

        static int Size(string query, string key)
        {
            Match m = Regex.Match(query, key + @"=([0-9.]+)");
            float v;
            return m.Success && float.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) && v >= 1f ? (int)v : 200;
        }

        static string Hash(string what)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes("facebook:" + what + ":" + SystemInfo.deviceUniqueIdentifier));
                return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}

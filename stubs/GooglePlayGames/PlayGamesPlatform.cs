// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): signs in a local player whose token derives from the device id; achievements are only recorded.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform _instance = new PlayGamesPlatform();
        bool _authenticated;

        // Steps added per achievement id, for tests.
        public readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();

        public static PlayGamesPlatform Instance { get { return _instance; } }

        public static PlayGamesPlatform Activate() { return _instance; }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in always succeeds at once here, with no sign-in UI, whereas the plugin signs
            // in through Play Games services and can call back with false.
            _authenticated = true;
            callback?.Invoke(true);
        }

        public bool IsAuthenticated() { return _authenticated; }

        public string GetUserId() { return _authenticated ? "g" + Hash("id").Substring(0, 20) : null; }

        public string GetIdToken() { return _authenticated ? "gpg-" + Hash("token") : null; }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            int have;
            AchievementSteps.TryGetValue(achievementID, out have);
            AchievementSteps[achievementID] = have + steps;
            callback?.Invoke(true);
        }

        static string Hash(string what)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes("google:" + what + ":" + SystemInfo.deviceUniqueIdentifier));
                return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}

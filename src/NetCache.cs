/*
 * Keeps in-memory caches of data fetched through DofusPetsApi and of avatar sprites downloaded
 * over HTTP. Each lookup hands a cached value straight to its callback; otherwise it attaches
 * success and error handlers to a request, calls it, stores the result and then invokes the
 * callback from the success handler. Credentials and menkoi are indexed under two keys each, and a
 * fetch through either key fills both dictionaries. On failure most lookups only log and never
 * call back, while the menkoi lookups pass null. CheckDominationAchievement works only on
 * dominations already cached by Domination.
 */
using Com.Pelnerix.Dofuspets.Swagger.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NetCache {
    /// <summary>
    /// One shared instance for the whole program; no code here removes entries, and forceRefresh
    /// only overwrites them on success.
    /// </summary>
    public static readonly NetCache Instance = new NetCache();

    private readonly Dictionary<string, Credential> _credentials = new Dictionary<string, Credential>();
    /// <summary>
    /// Mirror of _credentials keyed by Pelnerix id; Credential and CredentialPelnerix always fill
    /// both together.
    /// </summary>
    private readonly Dictionary<long, Credential> _credentialsPelnerix = new Dictionary<long, Credential>();
    private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
    /// <summary>
    /// These two menkoi indexes are kept in step: MenkoiByAccount and MenkoiById each write both on
    /// success.
    /// </summary>
    private readonly Dictionary<string, Menkoi> _menkoiByAccount = new Dictionary<string, Menkoi>();
    private readonly Dictionary<string, Menkoi> _menkoiById = new Dictionary<string, Menkoi>();
    /// <summary>
    /// Avatar sprites keyed by Pelnerix id, stored only after a download that reports no error.
    /// </summary>
    private readonly Dictionary<long, Sprite> _dofusPetsAvatars = new Dictionary<long, Sprite>();
    private readonly Dictionary<long, Sprite> _dofusAvatars = new Dictionary<long, Sprite>();
    private readonly Dictionary<string, List<Domination>> _dominations = new Dictionary<string, List<Domination>>();
    private readonly Dictionary<string, PetVisit> _petVisits = new Dictionary<string, PetVisit>();
    /// <summary>
    /// An empty list counts as not cached, so Friends fetches again every time while it is empty.
    /// </summary>
    private readonly List<Friend> _friends = new List<Friend>();

    /// <summary>
    /// A fetched credential is stored under both its account and its Pelnerix id, so a later lookup
    /// by either key hits the cache. On failure only a warning is logged and the callback is never
    /// invoked.
    /// </summary>
    public void Credential(string account, Action<Credential> callback) {
        // On a cache hit the callback runs before this method returns.
        if (_credentials.ContainsKey(account)) {
            callback.Invoke(_credentials[account]);
        } else {
            DofusPetsApi.Instance.CredGet(account)
                .OnSuccess(c => {
                    // A credential without an Pelnerix id is stored under 0.
                    _credentialsPelnerix[c.Pelnerix.GetValueOrDefault()] = c;
                    // Stored under the account in the response, not the string that was asked for.
                    _credentials[c.Account] = c;
                    callback.Invoke(c);
                })
                .OnError(e => {
                    string error = e.ErrorCode + " - " + e.ErrorContent;
                    Debug.LogWarning("Unable to retrieve credential of account " + account + " : " + error);
                })
                .Call();
        }
    }

    /// <summary>
    /// Same caching and failure rules as Credential, looked up by Pelnerix id.
    /// </summary>
    public void CredentialPelnerix(long account, Action<Credential> callback) {
        if (_credentialsPelnerix.ContainsKey(account)) {
            callback.Invoke(_credentialsPelnerix[account]);
        } else {
            DofusPetsApi.Instance.CredGetPelnerix(account)
                .OnSuccess(c => {
                    _credentialsPelnerix[c.Pelnerix.GetValueOrDefault()] = c;
                    _credentials[c.Account] = c;
                    callback.Invoke(c);
                })
                .OnError(e => {
                    string error = e.ErrorCode + " - " + e.ErrorContent;
                    Debug.LogWarning("Unable to retrieve credential of account " + account + " : " + error);
                })
                .Call();
        }
    }

    public void Account(string account, Action<Account> callback) {
        if (_accounts.ContainsKey(account)) {
            callback.Invoke(_accounts[account]);
        } else {
            DofusPetsApi.Instance.AccountGet(account)
                .OnSuccess(a => {
                    // Keyed by the requested account string, unlike credentials.
                    _accounts[account] = a;
                    callback.Invoke(a);
                })
                .OnError(e => {
                    string error = e.ErrorCode + " - " + e.ErrorContent;
                    Debug.LogWarning("Unable to retrieve account " + account + " : " + error);
                })
                .Call();
        }
    }

    public void MenkoiByAccount(string account, Action<Menkoi> callback, bool forceRefresh = false) {
        // With forceRefresh the cache is skipped; if the fetch then fails, the old entry stays in
        // place.
        if (!forceRefresh && _menkoiByAccount.ContainsKey(account)) {
            callback.Invoke(_menkoiByAccount[account]);
        } else {
            DofusPetsApi.Instance.MenkoiGet(account)
                .OnSuccess(m => {
                    _menkoiByAccount[account] = m;
                    _menkoiById[m.Uid] = m;
                    callback.Invoke(m);
                })
                .OnError(e => {
                    string error = e.ErrorCode + " - " + e.ErrorContent;
                    Debug.Log("No menkoi for account " + account + " : " + error);
                    // Callers must handle null here; nothing is cached, so the next call fetches
                    // again.
                    callback.Invoke(null);
                })
                .Call();
        }
    }

    public void MenkoiById(string petId, Action<Menkoi> callback, bool forceRefresh = false) {
        if (!forceRefresh && _menkoiById.ContainsKey(petId)) {
            callback.Invoke(_menkoiById[petId]);
        } else {
            DofusPetsApi.Instance.MenkoiGetById(petId)
                .OnSuccess(m => {
                    // Indexed under the response's account and the requested petId.
                    _menkoiByAccount[m.Account] = m;
                    _menkoiById[petId] = m;
                    callback.Invoke(m);
                })
                .OnError(e => {
                    string error = e.ErrorCode + " - " + e.ErrorContent;
                    Debug.Log("No menkoi " + petId + " : " + error);
                    callback.Invoke(null);
                })
                .Call();
        }
    }

    public void Domination(string account, Action<List<Domination>> callback, bool forceRefresh = false) {
        if (!forceRefresh && _dominations.ContainsKey(account)) {
            callback.Invoke(_dominations[account]);
        } else {
            DofusPetsApi.Instance.VersusDominationGet(account, null)
                .OnSuccess(r => {
                    _dominations[account] = r;
                    callback.Invoke(r);
                })
                .OnError(e => {
                    string error = e.ErrorCode + " - " + e.ErrorContent;
                    Debug.LogWarning("Unable to retrieve dominations of account " + account + " : " + error);
                })
                .Call();
        }
    }

    /// <summary>
    /// For each cached account key, counts the dominations whose AccountWin differs from that key.
    /// Example: cache {A: [winner B, winner A, winner C], D: [winner D]} gives counts {A: 2}, so
    /// one distinct player.
    /// </summary>
    public void CheckDominationAchievement() {
        var dominatedCounts = new Dictionary<string, int>();
        foreach (var entry in _dominations) {
            string account = entry.Key;
            foreach (var domination in entry.Value) {
                // AccountWin must not be null, since Equals is called on it.
                if (!domination.AccountWin.Equals(account)) {
                    if (!dominatedCounts.ContainsKey(account)) {
                        dominatedCounts.Add(account, 1);
                    } else {
                        dominatedCounts[account]++;
                    }
                }
            }
        }

        int distinctPlayers = dominatedCounts.Count;
        // With no counted entries, neither achievement value is touched.
        if (distinctPlayers <= 0) {
            return;
        }

        AchievementManager.Instance.SetAchievementValue(AchievementEvent.DominateDistinctPlayers, distinctPlayers);

        // Counts accounts whose number reaches the mini-game count. Example: with 3 mini-games and
        // counts {A: 2, E: 3}, the result is 1.
        int totalDominations = dominatedCounts.Values.Count(count => count >= MiniGameLibrary.Instance.GetMiniGameCount());
        AchievementManager.Instance.SetAchievementValue(AchievementEvent.TotalDominationPlayer, totalDominations);
    }

    public void PetVisit(string pet, Action<PetVisit> callback, bool forceRefresh = false) {
        if (!forceRefresh && _petVisits.ContainsKey(pet)) {
            callback.Invoke(_petVisits[pet]);
        } else {
            DofusPetsApi.Instance.VisitGet(pet)
                .OnSuccess(r => {
                    _petVisits[pet] = r;
                    callback.Invoke(r);
                })
                .OnError(e => {
                    string error = e.ErrorCode + " - " + e.ErrorContent;
                    Debug.LogWarning("Unable to retrieve pet visit information " + pet + " : " + error);
                })
                .Call();
        }
    }

    public void Friends(Action<List<Friend>> callback, bool forceRefresh = false) {
        // A cache hit hands over the shared _friends list, while a fetch hands over the response
        // list r.
        if (!forceRefresh && EnumerableExtension.IsNotEmpty(_friends)) {
            callback.Invoke(_friends);
        } else {
            DofusPetsApi.Instance.FriendsGet()
                .OnSuccess(r => {
                    // Refilled in place, so a list handed out earlier shows the new contents.
                    _friends.Clear();
                    _friends.AddRange(r);
                    callback.Invoke(r);
                })
                .OnError(e => {
                    string error = e.ErrorCode + " - " + e.ErrorContent;
                    Debug.LogWarning("Unable to retrieve friends : " + error);
                })
                .Call();
        }
    }

    public void DofusPetsAvatar(long pelnerixId, Action<Sprite> callback) {
        if (_dofusPetsAvatars.ContainsKey(pelnerixId)) {
            callback.Invoke(_dofusPetsAvatars[pelnerixId]);
        } else {
            // The coroutine runs on MainThread.Instance; two calls for the same id before the
            // first finishes each start a download.
            MainThread.Instance.StartCoroutine(LoadDofusPetsAvatar(pelnerixId, callback));
        }
    }

    private IEnumerator LoadDofusPetsAvatar(long pelnerixId, Action<Sprite> callback) {
        // C# % keeps the sign, so non-negative ids map into 2 to 14. Example: id 20 gives 20 % 13
        // = 7, then 9.
        long index = pelnerixId % 13 + 2;
        string url = string.Format("https://static.avatars.example/avatars/avatars/14/301/{0}.jpg", index);
        WWW www = new WWW(url);
        yield return www;

        // LoadImageIntoTexture resizes the texture to the downloaded image, so the sprite
        // rectangle built from texture.width and height covers the whole image, pivoted at its
        // centre.
        Texture2D texture = new Texture2D(96, 96);
        www.LoadImageIntoTexture(texture);
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        // A failed download is handed on but not kept, so the next call tries again.
        if (string.IsNullOrEmpty(www.error))
            _dofusPetsAvatars[pelnerixId] = sprite;
        // The callback runs even when the download failed.
        callback.Invoke(sprite);
    }

    public void DofusAvatar(long pelnerixId, Action<Sprite> callback) {
        if (_dofusAvatars.ContainsKey(pelnerixId)) {
            callback.Invoke(_dofusAvatars[pelnerixId]);
        } else {
            MainThread.Instance.StartCoroutine(LoadDofusAvatar(pelnerixId, callback));
        }
    }

    private IEnumerator LoadDofusAvatar(long pelnerixId, Action<Sprite> callback) {
        // Non-negative ids map into 1 to 168. Example: id 200 gives 200 % 168 = 32, then 33.
        long index = pelnerixId % 168 + 1;
        string url = string.Format("https://static.avatars.example/avatars/avatars/4/21/{0}.jpg", index);
        WWW www = new WWW(url);
        yield return www;

        Texture2D texture = new Texture2D(96, 96);
        www.LoadImageIntoTexture(texture);
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        if (string.IsNullOrEmpty(www.error))
            _dofusAvatars[pelnerixId] = sprite;
        callback.Invoke(sprite);
    }
}

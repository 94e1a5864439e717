/*
 * Tracks purchasable packs. A fixed table maps each store key to three sprites, and
 * FetchShopArticles requests one article per key from the server API, collecting the answers in
 * ShopArticles. The remaining methods read that list and table, and the table is built lazily by
 * whichever of ShopKeys, RandomPromo or Sprite runs first. GetShortestPackRemainingDuration
 * combines the fetched articles with each store product's availability to find the pack that ends
 * soonest.
 */
using System.Collections.Generic;
using System.Linq;
using static Pelnerix.Purchasing.PelnerixIapButton;
using Com.Pelnerix.Haapi.Swagger.Api;
using Com.Pelnerix.Haapi.Swagger.Model;
using UnityEngine;

public class ShopPackManager : MonoBehaviour
{
    private const string KeyBig   = "Big";
    private const string KeySmall = "Small";
    private const string KeyPet   = "Pet";
    public Sprite Pack01Big, Pack01Small, Pack01Pet;
    public Sprite Pack02Big, Pack02Small, Pack02Pet;
    public Sprite Pack03Big, Pack03Small, Pack03Pet;
    public Sprite Pack04Big, Pack04Small, Pack04Pet;
    public Sprite Pack05Big, Pack05Small, Pack05Pet;
    public Sprite Pack06Big, Pack06Small, Pack06Pet;
    public Sprite Pack07Big, Pack07Small, Pack07Pet;
    public Sprite Pack08Big, Pack08Small, Pack08Pet;
    public Sprite Pack09Big, Pack09Small, Pack09Pet;

    public Sprite NoPackSmall;
    public static ShopPackManager Instance;
    public List<ShopArticle> ShopArticles = new List<ShopArticle>();
    private Dictionary<string, Dictionary<string, Sprite>> _packSprites;
    private bool _shopError;

    /// <summary>
    /// Keeps the first instance across scenes. A later copy is removed with DestroyImmediate, with
    /// asset destruction allowed.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Initalize()
    {
        // Each key maps to big, small and pet sprites; two keys share the Pack02 set.
        _packSprites = new Dictionary<string, Dictionary<string, Sprite>>
        {
            {"com.pelnerix.dofuspets.starterpack", new Dictionary<string, Sprite> {{KeyBig, Pack01Big}, {KeySmall, Pack01Small}, {KeyPet, Pack01Pet}}},
            {"com.pelnerix.dofuspets.masterpack", new Dictionary<string, Sprite> {{KeyBig, Pack02Big}, {KeySmall, Pack02Small}, {KeyPet, Pack02Pet}}},
            {"com.pelnerix.dofuspets.masterpack2", new Dictionary<string, Sprite> {{KeyBig, Pack02Big}, {KeySmall, Pack02Small}, {KeyPet, Pack02Pet}}},
            {"com.pelnerix.dofuspets.vacances", new Dictionary<string, Sprite> {{KeyBig, Pack03Big}, {KeySmall, Pack03Small}, {KeyPet, Pack03Pet}}},
            {"com.pelnerix.dofuspets.wakfuseriepack", new Dictionary<string, Sprite> {{KeyBig, Pack04Big}, {KeySmall, Pack04Small}, {KeyPet, Pack04Pet}}},
            {"com.pelnerix.dofuspets.ecaflippack", new Dictionary<string, Sprite> {{KeyBig, Pack05Big}, {KeySmall, Pack05Small}, {KeyPet, Pack05Pet}}},
            {"com.pelnerix.dofuspets.enutrofpack", new Dictionary<string, Sprite> {{KeyBig, Pack06Big}, {KeySmall, Pack06Small}, {KeyPet, Pack06Pet}}},
            {"com.pelnerix.dofuspets.halouinepack", new Dictionary<string, Sprite> {{KeyBig, Pack07Big}, {KeySmall, Pack07Small}, {KeyPet, Pack07Pet}}},
            {"com.pelnerix.dofuspets.nowelpack", new Dictionary<string, Sprite> {{KeyBig, Pack08Big}, {KeySmall, Pack08Small}, {KeyPet, Pack08Pet}}},
            {"com.pelnerix.dofuspets.ballotinpack", new Dictionary<string, Sprite> {{KeyBig, Pack09Big}, {KeySmall, Pack09Small}, {KeyPet, Pack09Pet}}}
        };
    }

    public void FetchShopArticles()
    {

        // The list is cleared first, then each success callback appends to it, so it fills as
        // responses arrive and follows their order.
        ShopArticles.Clear();
        ShopKeys().ForEach(key =>
        {
            PelnerixApi.Instance.GetArticleByKey(new List<string> {key}).OnSuccess(result =>
            {
                // Only the first article of each response is kept; an empty response just logs a
                // warning.
                ShopArticle article = result.Data.FirstOrDefault();
                if (article == null)
                {
                    Debug.LogWarning("No Haapi articles");
                    return;
                }
                // An article already in the list, as found by List.Contains, is not added again.
                if (ShopArticles.Contains(article))
                {
                    return;
                }
                ShopArticles.Add(article);
            }).OnError(e => LoadingErrorBox()).Call();
        });
    }

    /// <summary>
    /// _shopError is set on the first failure and never cleared here, so at most one error box
    /// appears however many requests fail.
    /// </summary>
    private void LoadingErrorBox()
    {
        if (_shopError)
        {
            return;
        }
        _shopError = true;
        var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        box.Message.text = TranslationBase.Instance.GetTranslationFor("LoadingError");
        box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"), null);
        box.ScrollIn();
    }

    /// <summary>
    /// Returns the seconds until the soonest purchasable pack ends, or -1 when none has time left.
    /// A pack is skipped when it has no store product, is not available to purchase, has no end
    /// date or has already expired.
    /// </summary>
    public double GetShortestPackRemainingDuration()
    {
        double minDuration = -1;
        foreach (ShopArticle article in ShopArticles)
        {
            var product = PelnerixIapButtonStoreManager.Instance.GetProduct(article.Key);
            if (product == null || !product.availableToPurchase)
                continue;
            double duration;
            if (article.Key != "com.pelnerix.dofuspets.starterpack")
            {
                duration = article.Enddate.HasValue ? (article.Enddate.Value - System.DateTime.Now).TotalSeconds : 0;
            }
            else
            {
                // The starter pack's window starts at account creation: a StarterDuration of 1000
                // with an account 400 seconds old leaves 600.
                duration = ShopArticlePack.StarterDuration - (int) (System.DateTime.Now - User.Instance.CreationDate).TotalSeconds;
            }
            if (duration <= 0)
                continue;
            // A negative minimum means nothing has been found yet, so the first positive duration
            // is taken.
            if (minDuration < 0 || minDuration > duration)
            {
                minDuration = duration;
            }
        }
        return minDuration;
    }

    public List<string> ShopKeys()
    {
        if (_packSprites == null)
        {
            Initalize();
        }
        // ToList returns a new list, so callers can change it without touching the table.
        return _packSprites.Keys.ToList();
    }

    public Sprite RandomPromo()
    {
        if (_packSprites == null)
        {
            Initalize();
        }
        // With no fetched articles, the fallback small sprite is returned.
        if (ShopArticles.Count == 0)
        {
            return NoPackSmall;
        }
        // An article whose key is not in the table yields null.
        ShopArticle article = ShopArticles[Random.Range(0, ShopArticles.Count)];
        return Sprite(article.Key, KeySmall);
    }

    public Sprite BigSprite(string shopKey)
    {
        return Sprite(shopKey, KeyBig);
    }

    public Sprite SmallSprite(string shopKey)
    {
        return Sprite(shopKey, KeySmall);
    }

    public Sprite PetSprite(string shopKey)
    {
        return Sprite(shopKey, KeyPet);
    }


    /// <summary>
    /// Returns null for an unknown shop key. spriteKey must be one of the three constants, or the
    /// inner lookup throws.
    /// </summary>
    private Sprite Sprite(string shopKey, string spriteKey)
    {
        if (_packSprites == null)
        {
            Initalize();
        }
        return _packSprites.ContainsKey(shopKey) ? _packSprites[shopKey][spriteKey] : null;
    }
}

/*
 * Opens a daily gift box on the first click, or through AutoOpen after 0.5 s. Each gift item goes
 * to the inventory and is animated flying out of the box. Outside tutorial mode, kamas and gems
 * are then counted into the money panel and tokens are thrown, and the gift date and streak are
 * saved. In tutorial mode, four items from GetRandomItemForHungriness(50) and a full-energy
 * treatment are appended, and no currency or pet data changes. Every path saves the account, fades
 * the box, destroys it after a second and calls OnEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DailyGift : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Number of random items added in tutorial mode, before the one treatment.
    /// </summary>
    private const int RandomMaxCount = 4;
    public SpriteRenderer GiftSprite;
    public UiMoneyController UiMoneyController;
    [HideInInspector] public Action OnEnd;

    /// <summary>
    /// Set by the first click, so every later click is ignored and the gift opens once.
    /// </summary>
    private bool _activated;
    public Sprite KamaSprite;
    public Sprite GemSprite;

    private GameObjectPooler _objectPooler;
    public bool TutoMode;

    private readonly List<GiftItem> _items = new List<GiftItem>();
    public Sprite TokenSprite;

    [Header("REwards")] public int kamasWon;
    public int GemWon;
    public int TokenWon;
    /// <summary>
    /// When false, the items still animate but are not added to the inventory.
    /// </summary>
    [HideInInspector] public bool GiveItems = true;


    /// <summary>
    /// Runs on the first click. It needs an object named "pnl_money" in the scene; if Find returns
    /// null, the GetComponent call throws.
    /// </summary>
    private void Init()
    {
        UiMoneyController = GameObject.Find("pnl_money").GetComponent<UiMoneyController>();
        _objectPooler = GetComponent<GameObjectPooler>();

        // Tutorial items are appended here, at click time, so anything already passed to AddItem
        // comes before them in _items.
        if (TutoMode)
        {
            for (int i = 0; i < RandomMaxCount; i++)
            {
                ItemInfo item = ItemManager.Instance.GetRandomItemForHungriness(50);
                AddItem(item);
            }

            ItemInfo treatment = ItemManager.Instance.GetTreatment(TreatmentType.FullEnergy);
            AddItem(treatment);
        }
    }

    /// <summary>
    /// Wraps one unit of the item together with a hidden sprite object placed at the box. Ids that
    /// Item.CreateItem cannot build are logged and skipped, so they never reach the inventory.
    /// </summary>
    public void AddItem(ItemInfo itemInfo)
    {
        int itemId = itemInfo.ItemId;
        Item item = Item.CreateItem(itemId);
        if (item == null)
        {
            Debug.LogError("[Daily Gift] Unknown item id = " + itemId);
            return;
        }

        item.Quantity = 1;

        GiftItem giftItem = new GiftItem();
        giftItem.Item = item;
        GameObject itemGo = CreateGiftGo(item.GetItemInfo().Icon, itemId);
        giftItem.ItemGo = itemGo;
        _items.Add(giftItem);
    }

    private GameObject CreateGiftGo(Sprite sprite, int itemInfoItemId = 0)
    {
        GameObject itemGo = new GameObject();
        itemGo.name = "Gift" + itemInfoItemId;
        SpriteRenderer itemRenderer = itemGo.AddComponent<SpriteRenderer>();
        itemRenderer.sprite = sprite;
        itemGo.transform.position = transform.position + Vector3.forward * 0.1f;
        // Zero scale keeps it invisible until MakeGiftFly scales it up.
        itemGo.transform.localScale = Vector3.zero;
        return itemGo;
    }

    private void Update()
    {
    }

    /// <summary>
    /// The event data is never read, which lets AutoOpenRoutine pass null.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (_activated) return;
        Init();
        _activated = true;
        StartCoroutine(PlayFeedbacks());
    }

    /// <summary>
    /// The coroutine's steps run in order: items, then kamas, then gems, then tokens, then saves
    /// and fade-out. Each step waits for the previous one's yields.
    /// </summary>
    private IEnumerator PlayFeedbacks()
    {
        var baseGiftScale = transform.localScale.x;
        List<int> itemIDGiven = new List<int>();
        GetComponent<Animator>().enabled = false;
        foreach (GiftItem gift in _items)
        {
            Item item = gift.Item;
            if (GiveItems)
                Inventory.Instance.AddItem(item.ItemId, item.Quantity);

            ItemInfo info = gift.Item.GetItemInfo();
            // Only items whose quantity is a level are recorded, so only repeats of those are
            // hidden. For example, two copies of such an item are both given, but only the first
            // flies and the second's object is destroyed.
            if (!itemIDGiven.Contains(info.ItemId))
            {
                if (info.QuantityIslevel())
                    itemIDGiven.Add(gift.Item.ItemId);

                transform.DOPunchScale(Vector3.one * 0.1f, 0.25f, 10);
                StartCoroutine(MakeGiftFly(gift.ItemGo));

                // Items fly out 0.25 s apart, the same length as each punch.
                yield return new WaitForSeconds(0.25f);
            }
            else
                Destroy(gift.ItemGo);
        }

        // Returns the box to the scale read at the start, after the punches.
        transform.DOScale(new Vector3(baseGiftScale, baseGiftScale, 1f), 0.125f);
        yield return new WaitForSeconds(0.25f);
        if (!TutoMode)
        {
            // Kamas then gems play one after the other. A zero gain shows no coins and leaves the
            // counter as it is. Each is credited first, so its counter already shows the new total.
            User.Instance.Gold += kamasWon;
            yield return StartCoroutine(PlayTotalMoneyGain(UiMoneyController.KamaText, KamaSprite, kamasWon));
            User.Instance.Gems += GemWon;
            yield return StartCoroutine(PlayTotalMoneyGain(UiMoneyController.GemsText, GemSprite, GemWon));
            // Tokens have no counter. Each token spawns a sprite flying to half scale, and all of
            // them start in the same frame.
            User.Instance.Tokens += TokenWon;
            for (int i = 0; i < TokenWon; i++)
            {
                transform.DOPunchScale(Vector3.one * 0.1f, 0.25f, 10);
                var gift = CreateGiftGo(TokenSprite);
                StartCoroutine(MakeGiftFly(gift, 0.5f));
            }

            yield return new WaitForSeconds(0.25f);
            DataAnalyzeManager.Instance.Send(new OpenGift() {Day = GameHandler.Instance.PetDataController.Age});
            // Today's gift is taken: the next one comes tomorrow, and the streak grows.
            GameHandler.Instance.PetDataController.LastGiftDate = DateTime.Now;
            GameHandler.Instance.PetDataController.ConsecutifGift++;
            SaveManager.Instance.SavePet();
        }

        // Also runs in tutorial mode, so the inventory additions are kept even though the pet is
        // not saved.
        SaveManager.Instance.SaveAccount();
        DOTween.ToAlpha(() => GiftSprite.color, x => GiftSprite.color = x, 0f, 1f);
        Destroy(gameObject, 1f);
        // Invoked immediately, while the box is still fading during the second before it is
        // destroyed.
        if (OnEnd != null)
            OnEnd();
    }

    /// <summary>
    /// Shows at most 100 coins, however large the gain. For a gain of 500, 100 coins fly 0.02 s
    /// apart (2 s / 100), the counter climbs 100 steps and then jumps to the true total. For a gain
    /// of 3, the wait is 0.667 s per coin.
    /// </summary>
    private IEnumerator PlayTotalMoneyGain(Text toText, Sprite sprite, int gain)
    {
        float baseTotalTime = 2f;
        int totalGain = gain;
        gain = Math.Min(gain, 100);
        // The wait is clamped to 0.01–1 s. A zero gain divides to infinity, which clamps to 1, but
        // the loop then runs no times.
        float timing = Mathf.Min(1f, Mathf.Max(0.01f, baseTotalTime / gain));
        var eventInstance = Pelnerix.OMG.Audio.AudioManager.Play("event:/GUI/GUI_CoinLoop");
        // Counting runs alongside the coins rather than being awaited.
        StartCoroutine(PlayMoneyText(toText, gain, totalGain, baseTotalTime / gain));
        for (int i = 0; i < gain; i++)
        {
            yield return StartCoroutine(PlayMoneyGain(toText, sprite, timing, i));
        }

        Pelnerix.OMG.Audio.AudioManager.Get().StopSnapshot(eventInstance);
    }

    private IEnumerator PlayMoneyText(Text toText, int gain, int totalGain, float time)
    {
        // The text must already hold the credited total as an integer. Subtracting the gain
        // recovers the old value, which is shown first.
        int previous = int.Parse(toText.text) - totalGain;
        toText.text = previous.ToString();
        for (int i = 0; i < gain; i++)
        {
            toText.text = (int.Parse(toText.text) + 1).ToString();
            yield return new WaitForSeconds(time);
        }

        // Only min(gain, 100) single steps were counted, so this jumps to the exact total.
        toText.text = (previous + totalGain).ToString();
    }

    /// <summary>
    /// Each coin comes from the pooler, is parented to the box and starts 3.5 units up at a random
    /// x within ±0.5. It fades in over 0.05 s, moves to the counter in 0.5 s, fades out from 0.4 s,
    /// and is then deactivated.
    /// </summary>
    private IEnumerator PlayMoneyGain(Text toText, Sprite sprite, float timing, int index)
    {
        transform.DOPunchScale(Vector3.one * 0.1f, timing, 10);
        // The counter's parent punches 0.6 s later, after the coin's 0.5 s flight has ended.
        toText.transform.parent.DOPunchScale(Vector3.one * 0.1f, timing, 10).SetDelay(0.6f);
        GameObject moneyGo = _objectPooler.GetPooledObject();
        moneyGo.name = "Money " + index;
        Vector3 kamaPos = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 3.5f, -1f);
        Transform moneyGoTransform = moneyGo.transform;
        moneyGoTransform.SetParent(transform);
        moneyGoTransform.localScale = Vector3.one;
        moneyGoTransform.localPosition = transform.localPosition + kamaPos;
        SpriteRenderer moneyImage = moneyGo.GetComponent<SpriteRenderer>();

        moneyImage.sprite = sprite;
        moneyImage.color = new Color(1f, 1f, 1f, 0f);
        moneyGo.SetActive(true);


        DOTween.Sequence()
            .Insert(0, moneyGoTransform.DOMove(toText.transform.position, 0.5f))
            .Insert(0, moneyImage.DOFade(1f, 0.05f))
            .Insert(0.4f, moneyImage.DOFade(0f, 0.1f))
            .OnComplete(() => { moneyGo.SetActive(false); })
            .Play();

        yield return new WaitForSeconds(timing);
    }

    private IEnumerator MakeGiftFly(GameObject itemGo, float finalScale = 1f)
    {
        Pelnerix.OMG.Audio.AudioManager.Play("event:/GUI/GUI_BonusGen");
        var spriteRenderer = itemGo.GetComponent<SpriteRenderer>();
        var go = itemGo;
        // Every flight restarts from the box, just in front of it on z.
        go.transform.position = transform.position + Vector3.forward * 0.1f;
        var position = go.transform.position;
        // Lands within 2 units and never below the start height. The fade starts at 0.5 s, so the
        // gift vanishes before the 1 s jump ends, and is destroyed then.
        Vector2 insideUnitCircle = UnityEngine.Random.insideUnitCircle * 2f;
        float jumpPower = UnityEngine.Random.Range(2f, 2.5f);
        Vector3 endValue =
            position + new Vector3(insideUnitCircle.x, Mathf.Abs(insideUnitCircle.y), -0.2f);
        Debug.Log("JUMP FROM " + position + " TO " + endValue);
        go.transform.DOScale(finalScale * Vector3.one, 0.5f);
        go.transform.DOJump(endValue, jumpPower, 1, 1f);
        yield return new WaitForSeconds(0.5f);
        DOTween.ToAlpha(() => spriteRenderer.color, x => spriteRenderer.color = x, 0f, 0.25f);
        Destroy(go, 0.5f);
    }

    /// <summary>
    /// Pairs a given item with the sprite object that shows it flying.
    /// </summary>
    public struct GiftItem
    {
        public Item Item;
        public GameObject ItemGo;
    }

    public void AutoOpen()
    {
        StartCoroutine(AutoOpenRoutine());
    }

    public void TryShowTuto()
    {
        StartCoroutine(TutoCoroutine());
    }

    /// <summary>
    /// Waits 0.5 s before checking whether tutorial 8 is done.
    /// </summary>
    IEnumerator TutoCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        // Tutorial 8 shows only until it is done. Its second page ends it.
        if (!User.Instance.IsTutorialDone(8))
        {
            User.Instance.ShowTutorial(8, TextsTuto.DonjonQuest, DailyTuto2,GameHandler.Instance.PetDataController.Name);
        }
    }

    private void DailyTuto2()
    {
        User.Instance.ShowTutorial(8, TextsTuto.DonjonQuest2,() =>
        {
            User.Instance.UnlockTuto(8);
        });
    }

    /// <summary>
    /// Acts as a click after 0.5 s, and so does nothing if the box is already open.
    /// </summary>
    public IEnumerator AutoOpenRoutine()
    {
        yield return new WaitForSeconds(0.5f);
        OnPointerClick(null);
    }
}

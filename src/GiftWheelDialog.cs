/*
 * Lays the gifts in GiftList out evenly on a circle of radius 150 and spins Panel with them. The
 * wheel makes one turn eased by WheelStartAnimationCurve and then turns linearly without end.
 * StopWheel replaces that endless spin with a fresh three-turn tween.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GiftWheelDialog : MonoBehaviour
{
    [System.Serializable]
    public struct Gift
    {
        public Texture2D Icon;
        public int ItemId;
        public int ItemQuantity;
        public int SoftCurrency;
        public int HardCurrency;
    }

    public AnimationCurve WheelStartAnimationCurve;
    public List<Gift> GiftList = new List<Gift>();
    public GameObject GiftPrefab;
    public RectTransform Panel;

    /// <summary>
    /// Maps each spawned gift object to its angle in radians. SpawnGift adds the entries and
    /// SetRewardAtAngle overwrites them.
    /// </summary>
    private readonly Dictionary<GameObject, float> _giftDictionary =
        new Dictionary<GameObject, float>();

    private int _rewardCount;

    private Tweener _wheelTweener;

    private void Start()
    {
        _rewardCount = GiftList.Count;

        // Gifts are spaced 2π/count apart; with 4 gifts they sit at 0, π/2, π and 3π/2.
        for (int i = 0; i < _rewardCount; i++)
            SpawnGift(GiftList[i], (2 * Mathf.PI / _rewardCount) * i);

        InitWheel();
    }

    private void InitWheel()
    {
        // The keys are copied first because SetRewardAtAngle writes into the dictionary, which
        // would invalidate an enumerator over its own Keys.
        var keys = new List<GameObject>(_giftDictionary.Keys);
        foreach (var gift in keys)
        {
            var angle = _giftDictionary[gift];
            angle %= (2 * Mathf.PI);
            SetRewardAtAngle(angle, gift);
        }

        // Vector3.back * 360 with LocalAxisAdd adds one full turn about z. When that turn
        // completes, OnComplete swaps in a linear tween whose loop count of -1 repeats forever.
        // SetAutoKill(false) keeps that tween alive for StopWheelInternal.
        _wheelTweener = Panel.DOLocalRotate(Vector3.back * 360, 1f, RotateMode.LocalAxisAdd);
        _wheelTweener.SetEase(WheelStartAnimationCurve).OnComplete(() =>
        {
            _wheelTweener = Panel.DOLocalRotate(Vector3.back * 360, 1, RotateMode.LocalAxisAdd)
                .SetEase(Ease.Linear).SetLoops(-1).SetAutoKill(false);
        });
    }

    public void StopWheel()
    {
        StartCoroutine(StopWheelInternal());
    }

    private IEnumerator StopWheelInternal()
    {
        // Kill(true) completes the running turn before killing it; the first turn's OnComplete is
        // cleared first, so completing it starts no endless turn to wait on.
        _wheelTweener.OnComplete(null).Kill(true);
        yield return _wheelTweener.WaitForKill();
        Debug.LogError("POUAIT");
        _wheelTweener = Panel.DOLocalRotate(Vector3.back*360, 1, RotateMode.LocalAxisAdd).SetEase(Ease.Linear)
            .SetLoops(3);
        // Resumes once two of the three turns have elapsed.
        yield return _wheelTweener.WaitForElapsedLoops(2);
        yield return _wheelTweener.SetEase(Ease.OutBack, 2);
        Debug.LogError("POUAIT 2");
    }

    private void SetRewardAtAngle(float angle, GameObject gift)
    {
        RectTransform giftRect = gift.GetComponent<RectTransform>();
        RectTransform panelRect = Panel.GetComponent<RectTransform>();

        // Angle 0 puts the gift 150 units to the right of the panel's anchored position, and angle
        // π/2 puts it 150 units above.
        var PosY = panelRect.anchoredPosition.y + Mathf.Sin(angle)*150;
        var PosX = panelRect.anchoredPosition.x + Mathf.Cos(angle)*150;

        giftRect.anchoredPosition = new Vector3(PosX, PosY);
        _giftDictionary[gift] = angle;
    }

    private void SpawnGift(Gift gift, float angle)
    {
        var go = Instantiate(GiftPrefab);
        go.GetComponent<Image>().sprite = MenkoiUtils.CreateSpriteFromTexture(gift.Icon);
        // Uses the first positive value of ItemQuantity, SoftCurrency and HardCurrency. For
        // example 0, 50 and 10 give "x 50". If all three are zero or less, the result is -1 and
        // the label keeps its prefab text.
        var quantity = gift.ItemQuantity > 0
            ? gift.ItemQuantity
            : (gift.SoftCurrency > 0 ? gift.SoftCurrency : (gift.HardCurrency > 0 ? gift.HardCurrency : -1));
        if (quantity > 0)
            go.GetComponentInChildren<Text>().text = "x " + quantity;
        go.GetComponent<RectTransform>().SetParent(Panel);
        _giftDictionary.Add(go, angle);
    }

    private void Update()
    {
    }
}

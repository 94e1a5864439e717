/*
 * Builds one button per mini-game level and tracks which level is selected through each button's
 * "img_selected" child. InitStars must run before PlayLevelUpFeedback, because it fills _buttons
 * and sets GiftGameObject. Levels up to CurrentLevel show a full star and are clickable, and
 * button 9 shows the gift texture unless that level is already reached. PlayLevelUpFeedback is a
 * coroutine. It scales the gift, flies it to the current level's button, unlocks and selects the
 * next level, and shrinks every later button.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionDialog : MonoBehaviour
{
    public GameObject ButtonPrefab;
    public GameObject WinParticlePrefab;
    public Texture2D GiftTexture;
    [HideInInspector]
    public GameObject GiftGameObject;
    public GameObject SpinWheelPrefab;
    public Texture2D FullStarTexture;

    private RectTransform _starsPanel;

    [HideInInspector]
    public int CurrentLevel;

    /// <summary>
    /// Indexed by level: _buttons[i] is the button for level i.
    /// </summary>
    private readonly List<Button> _buttons = new List<Button>();
    private int _selectedLevel;

    public int SelectedLevel
    {
        get { return _selectedLevel; }
    }

    private void Start()
    {
        _selectedLevel = CurrentLevel;
    }

    /// <summary>
    /// Init the stars.
    /// Important to call it outside of Start due to PetSettingsHandler init.
    /// </summary>
    public void InitStars()
    {
        _starsPanel = GetComponent<RectTransform>();

        Sprite fullStarSprite = MenkoiUtils.CreateSpriteFromTexture(FullStarTexture);

        for (int i = 0; i < PetSettingsHandler.Instance.PetSettings.MaxMiniGameLevels; i++)
        {
            GameObject star = Instantiate(ButtonPrefab);
            star.name = "btn_level" + i;
            Button starButton = star.GetComponent<Button>();
            // The tenth button becomes the gift. If level 9 is already reached, the next block
            // replaces the gift sprite with a full star.
            if (i == 9)
            {
                star.GetComponent<Image>().sprite = MenkoiUtils.CreateSpriteFromTexture(GiftTexture);
                GiftGameObject = star;
            }

            // With CurrentLevel 2, buttons 0 to 2 get the full star and the rest are disabled.
            if (i <= CurrentLevel)
            {
                star.GetComponent<Image>().sprite = fullStarSprite;
            }
            else
            {
                starButton.interactable = false;
            }

            // The loop variable is copied so that each listener captures its own level rather than
            // the final value of i.
            int level = i;
            starButton.onClick.AddListener(() => SelectLevel(level));
            star.GetComponentInChildren<Text>().text = (i + 1).ToString();
            starButton.transform.SetParent(_starsPanel, false);
            star.transform.localScale = Vector3.one;
            _buttons.Add(starButton);
            // Selection happens after Add, so SetSelectedImageOn finds the button. For earlier
            // indices its bounds check returns early.
            if (i == CurrentLevel)
                SelectLevel(CurrentLevel);
        }
    }

    public IEnumerator PlayLevelUpFeedback()
    {
        // Gift
        Image giftImage = GiftGameObject.GetComponent<Image>();
        // Raises DOTween's pool capacity to 500 tweeners and 500 sequences before the many tweens
        // below are created.
        DOTween.SetTweensCapacity(500, 500);
        Tweener doScaleButton = null;
        bool giftScaled = false;
        // The gift grows to triple size over 0.1 s after a 1 s delay; nothing waits on it.
        doScaleButton = giftImage.transform
            .DOScale(3, 0.1f).SetDelay(1)
            .OnComplete(() =>
            {
                giftScaled = true;
                doScaleButton.Complete();
            });

        var particule = Instantiate(WinParticlePrefab);
        particule.GetComponent<RectTransform>().SetParent(GiftGameObject.GetComponent<RectTransform>(), false);

        var startParticle = Instantiate(WinParticlePrefab);
        startParticle.GetComponent<RectTransform>().SetParent(transform, false);
        startParticle.transform.position = GiftGameObject.transform.position;

        SpawnSpinWheel();

        Button giftButton = GiftGameObject.GetComponent<Button>();
        Sprite spriteToSet = MenkoiUtils.CreateSpriteFromTexture(FullStarTexture);
        // Move tile
        Tweener doMove = giftImage.transform.DOMove(_buttons[CurrentLevel].transform.position, 1).SetEase(Ease.InBack);
        bool passed = false;
        doMove.OnComplete(() =>
        {
            passed = true;
            doMove.Complete();
        });
        yield return new WaitUntil(() => passed);
        int buttonNumber = 0;
        // buttonNumber is one-based. With CurrentLevel 2 and 10 buttons, button 4 (the next
        // level) is unlocked and selected, buttons 5 to 9 shrink, and the last shrinks the gift
        // image instead.
        foreach (Button button in _buttons)
        {
            buttonNumber++;
            // Rescale each tile
            if (buttonNumber == _buttons.Count)
            {
                passed = false;
                giftImage.transform.DOScale(0.5f, 1).OnComplete(() => { passed = true; });
                yield return new WaitUntil(() => passed);
            }
            else if (buttonNumber > CurrentLevel + 2)
            {
                giftButton.interactable = false;

                passed = false;
                Tweener doScale = button.transform.DOScale(0.5f, 1);
                doScale.OnComplete(() =>
                {
                    passed = true;
                    doScale.Complete();
                });
                yield return new WaitUntil(() => passed);
            }
            else if (buttonNumber == CurrentLevel + 2)
            {
                // Up the Level and unlock part for the
                SetSelectedImageOn(false);
                // The old highlight is cleared first and then the index is raised. SelectLevel
                // therefore sees no change, skips a second deselect, and only highlights the new
                // level.
                ++_selectedLevel;
                SelectLevel(_selectedLevel);
                button.GetComponent<Image>().sprite = spriteToSet;
                button.interactable = true;
                passed = false;
                // The whole dialog scales up while shaking, and either completion sets passed. The
                // scale ends after 1 s and the shake after 2 s, so the wait normally ends with the
                // scale.
                Tweener doScale = transform.DOScale(2.01f, 1);
                Tweener doShakeScale = transform.DOShakeScale(2);
                doScale.OnComplete(() =>
                {
                    passed = true;
                    doScale.Complete();
                });
                doShakeScale.OnComplete(() =>
                {
                    passed = true;
                    doShakeScale.Complete();
                });
                yield return new WaitUntil(() => passed);
                passed = false;

                // The dialog then returns to normal size over 1 s before the loop moves on.
                doScale = transform.DOScale(1, 1).OnComplete(() =>
                {
                    passed = true;
                    doScale.Complete();
                });
                yield return new WaitUntil(() => passed);



            }
        }

        // The particles stay alive until every button has been processed.
        Destroy(particule);
        Destroy(startParticle);
    }

    private void SpawnSpinWheel()
    {
        GameObject wheel = Instantiate(SpinWheelPrefab);
    }

    /// <summary>
    /// Set the stars selected
    /// </summary>
    /// <param name="i"></param>
    private void SelectLevel(int i)
    {
        // The old button loses its highlight only when the selection actually changes; the new one
        // is always highlighted.
        if (_selectedLevel != i)
            // Deselect
            SetSelectedImageOn(false);
        _selectedLevel = i;
        Debug.Log("Selected level = " + _selectedLevel);
        SetSelectedImageOn(true);
    }

    private void SetSelectedImageOn(bool on)
    {
        // Returns when the index is past the built buttons, for example before InitStars has added
        // them.
        if (_buttons.Count <= _selectedLevel) return;
        // Deselectq current label
        Button button = _buttons[_selectedLevel];
        button.transform.Find("img_selected").gameObject.SetActive(on);
        // Both turning the highlight on and turning it off leave the button interactable, so a
        // level once selected stays clickable.
        button.interactable = true;
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GAF.Core;
using GAFInternal.Core;
using UnityEngine;

/// <summary>
/// Draws a pet with its GAF clip (from AnimationResourceLibrary, by breed, age and evolution) and
/// its skins. The clip rests on a static state chosen from the pet's needs; one-shot actions play
/// their start, middle and end sequences over it and then return to the static state.
/// </summary>
public class PetAnimation : MonoBehaviour
{
    private const float SegmentTimeOut = 5f;

    /// <summary>
    /// Where effects (particles, evolution) start from.
    /// </summary>
    public GameObject FxParent;

    public ParticleSystem BubblesParticleSystem;

    /// <summary>
    /// Off, the clip keeps its pose and no sequence is started.
    /// </summary>
    public bool Enabled = true;

    public PetDataController PetDataController { get; private set; }

    public GAFMovieClip GafMovieClip { get; private set; }

    private GameObject _clipObject;
    private readonly Dictionary<SkinType, GameObject> _skins = new Dictionary<SkinType, GameObject>();

    private AnimationSequenceData _staticAnim;
    private AnimationSequenceData _loopAnim;
    private AnimationSequenceData _oneShotAnim;
    private Action _oneShotCallback;

    private Action _segmentEnd;
    private float _segmentTime;
    private Coroutine _loopDuration;

    private Tweener _chargeTween;
    private bool _frozen;
    private float _alpha = 1f;

    public void Init(PetDataController petDataController)
    {
        PetDataController = petDataController;
        BuildClip();
        ResetStaticAnim();
    }

    private void BuildClip()
    {
        if (_clipObject != null)
        {
            Destroy(_clipObject);
        }
        _skins.Clear();
        GafMovieClip = null;
        LocalEvolution evolution = PetDataController == null ? null : PetDataController.CurrentLocalEvolution;
        if (evolution == null)
        {
            return;
        }
        GameObject prefab = AnimationResourceLibrary.Instance.GetPetAnimation(PetDataController.PetType, evolution.AgeType, evolution.AnimName);
        _clipObject = Instantiate(prefab);
        _clipObject.transform.SetParent(transform, false);
        _clipObject.transform.localPosition = Vector3.zero;
        _clipObject.SetActive(true);
        GafMovieClip = _clipObject.GetComponent<GAFMovieClip>();
        GafMovieClip.on_stop_play += OnClipStopped;
        foreach (SerializableSkin skin in PetDataController.PetData.Skins)
        {
            ItemInfo info;
            if (ItemManager.Instance != null && ItemManager.Instance.ItemsInfos.TryGetValue(skin.ItemId, out info))
            {
                SetSkin(info as SkinItemInfo);
            }
        }
        RefreshScaleByEvolutionType();
        SetAlpha(_alpha);
    }

    protected void OnDestroy()
    {
        if (GafMovieClip != null)
        {
            GafMovieClip.on_stop_play -= OnClipStopped;
        }
        KillEvolutionCharge();
    }

    private void Update()
    {
        // A clip without the requested sequence may never report its end; the action then ends
        // after a while so the pet does not stay stuck in it.
        if (_segmentEnd != null)
        {
            _segmentTime += Time.deltaTime;
            if (_segmentTime > SegmentTimeOut)
            {
                OnClipStopped(null);
            }
        }
    }

    #region Sequences

    private bool CanPlay
    {
        get { return Enabled && GafMovieClip != null && !_frozen; }
    }

    private void PlaySegment(string sequence, bool loop, Action onEnd)
    {
        _segmentEnd = onEnd;
        _segmentTime = 0f;
        GafMovieClip.settings.wrapMode = loop ? GAFWrapMode.Loop : GAFWrapMode.Once;
        GafMovieClip.setSequence(sequence, true);
    }

    private void OnClipStopped(IGAFMovieClip clip)
    {
        Action end = _segmentEnd;
        _segmentEnd = null;
        if (end != null)
        {
            end();
        }
    }

    /// <summary>
    /// Start (when any), then middle, then end, each once.
    /// </summary>
    private void PlayThrough(AnimationSequenceData anim, Action onEnd)
    {
        Action end = delegate
        {
            if (string.IsNullOrEmpty(anim.EndSequence))
            {
                onEnd();
            }
            else
            {
                PlaySegment(anim.EndSequence, false, onEnd);
            }
        };
        Action middle = delegate { PlaySegment(anim.MiddleSequence, false, end); };
        if (string.IsNullOrEmpty(anim.StartSequence))
        {
            middle();
        }
        else
        {
            PlaySegment(anim.StartSequence, false, middle);
        }
    }

    /// <summary>
    /// Start (when any), then the middle sequence looping until something else plays.
    /// </summary>
    private void PlayLooping(AnimationSequenceData anim)
    {
        Action middle = delegate { PlaySegment(anim.MiddleSequence, true, null); };
        if (string.IsNullOrEmpty(anim.StartSequence))
        {
            middle();
        }
        else
        {
            PlaySegment(anim.StartSequence, false, middle);
        }
    }

    /// <summary>
    /// Plays an action once, then goes back to the loop or static state. Unless forced, an
    /// action already playing is not interrupted and the new one is skipped (its callback still
    /// runs).
    /// </summary>
    public void PlayAnimOneShot(AnimationSequenceData anim, Action callback = null, bool force = false)
    {
        if (!CanPlay || (_oneShotAnim != null && !force))
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        FinishOneShot(false);
        _oneShotAnim = anim;
        _oneShotCallback = callback;
        PlayThrough(anim, delegate { FinishOneShot(true); });
    }

    private void FinishOneShot(bool resume)
    {
        Action callback = _oneShotCallback;
        _oneShotAnim = null;
        _oneShotCallback = null;
        if (callback != null)
        {
            callback();
        }
        if (resume)
        {
            PlayCurrentRest();
        }
    }

    /// <summary>
    /// Loops the action until another loop, a static reset or a one-shot replaces it.
    /// </summary>
    public void PlayAnimLoop(AnimationSequenceData anim, bool force = false)
    {
        if (!CanPlay || (_oneShotAnim != null && !force))
        {
            _loopAnim = anim;
            return;
        }
        FinishOneShot(false);
        StopLoopDuration();
        _loopAnim = anim;
        PlayLooping(anim);
    }

    /// <summary>
    /// Loops the action for the given time, then plays its end and returns to rest.
    /// </summary>
    public void PlayAnimLoopDuration(AnimationSequenceData anim, float duration, bool force = false)
    {
        PlayAnimLoop(anim, force);
        StopLoopDuration();
        _loopDuration = StartCoroutine(StopLoopAfter(anim, duration));
    }

    private IEnumerator StopLoopAfter(AnimationSequenceData anim, float duration)
    {
        yield return new WaitForSeconds(duration);
        _loopDuration = null;
        StopLoop(anim);
    }

    private void StopLoopDuration()
    {
        if (_loopDuration != null)
        {
            StopCoroutine(_loopDuration);
            _loopDuration = null;
        }
    }

    /// <summary>
    /// Ends the given loop (with its end sequence) if it is still the one playing.
    /// </summary>
    private void StopLoop(AnimationSequenceData anim)
    {
        if (_loopAnim != anim)
        {
            return;
        }
        _loopAnim = null;
        if (!CanPlay || _oneShotAnim != null)
        {
            return;
        }
        if (string.IsNullOrEmpty(anim.EndSequence))
        {
            PlayCurrentRest();
        }
        else
        {
            PlaySegment(anim.EndSequence, false, PlayCurrentRest);
        }
    }

    private void PlayCurrentRest()
    {
        if (!CanPlay || _oneShotAnim != null)
        {
            return;
        }
        PlayLooping(_loopAnim ?? _staticAnim ?? AnimationSequences.DefaultSequence);
    }

    /// <summary>
    /// The resting state the needs call for; a shown pet that is not the player's rests idle.
    /// </summary>
    private AnimationSequenceData ComputeStaticAnim()
    {
        PetDataController data = PetDataController;
        if (data == null || data.PetData == null || GameHandler.Instance == null || data != GameHandler.Instance.PetDataController)
        {
            return AnimationSequences.DefaultSequence;
        }
        if (data.IsSleeping())
        {
            return AnimationSequences.SleepSequence;
        }
        if (data.IsSick())
        {
            return AnimationSequences.IllSequence;
        }
        if (data.IsStarving())
        {
            return AnimationSequences.HungrySequence;
        }
        if (data.IsTired())
        {
            return AnimationSequences.TiredSequence;
        }
        if (data.HasState(4) || data.Happiness < PetSettingsHandler.Instance.PetSettings.LOW_GAUGE_THRESHOLD)
        {
            return AnimationSequences.SadSequence;
        }
        return AnimationSequences.DefaultSequence;
    }

    /// <summary>
    /// Follows a change of needs: a new static state plays as soon as nothing else does.
    /// </summary>
    public void UpdateStaticAnim()
    {
        SetFrozenMode(PetDataController != null && PetDataController.IsFrozen());
        AnimationSequenceData anim = ComputeStaticAnim();
        if (anim == _staticAnim)
        {
            return;
        }
        _staticAnim = anim;
        if (_loopAnim == null)
        {
            PlayCurrentRest();
        }
    }

    /// <summary>
    /// Drops any loop and plays the static state from its start.
    /// </summary>
    public void ResetStaticAnim()
    {
        StopLoopDuration();
        _loopAnim = null;
        _staticAnim = ComputeStaticAnim();
        SetFrozenMode(PetDataController != null && PetDataController.IsFrozen());
        if (_oneShotAnim == null)
        {
            PlayCurrentRest();
        }
    }

    #endregion

    #region Reactions

    public void PlayCaress(bool caress)
    {
        if (caress)
        {
            PlayAnimLoop(AnimationSequences.CaressSequence, true);
        }
        else
        {
            StopLoop(AnimationSequences.CaressSequence);
        }
    }

    public void PlaySlap(bool leftToRight)
    {
        if (_clipObject != null && Enabled)
        {
            _clipObject.transform.DOPunchScale(new Vector3(leftToRight ? 0.1f : -0.1f, -0.1f, 0f), 0.3f);
        }
    }

    /// <summary>
    /// Keeps the happy loop for the given time once its start has played.
    /// </summary>
    public IEnumerator PlayHappy(float duration)
    {
        PlayAnimLoop(AnimationSequences.HappySequence);
        yield return new WaitForSeconds(duration);
        StopLoop(AnimationSequences.HappySequence);
    }

    public void PlayAngry(bool angry)
    {
        if (angry)
        {
            PlayAnimLoop(AnimationSequences.AngrySequence, true);
        }
        else
        {
            StopLoop(AnimationSequences.AngrySequence);
        }
    }

    public void PlaySick(bool sick, int disease)
    {
        Debug.Log("Pet sickness " + (sick ? disease.ToString() : "cured"));
        UpdateStaticAnim();
    }

    public void PlayBubbles()
    {
        if (BubblesParticleSystem != null)
        {
            BubblesParticleSystem.Play();
        }
    }

    #endregion

    #region Evolution

    public void PlayEvolutionCharge()
    {
        KillEvolutionCharge();
        if (_clipObject != null)
        {
            _chargeTween = _clipObject.transform.DOShakeScale(1f, 0.05f).SetLoops(-1);
        }
    }

    public void KillEvolutionCharge()
    {
        if (_chargeTween != null)
        {
            _chargeTween.Kill();
            _chargeTween = null;
            RefreshScaleByEvolutionType();
        }
    }

    public void PlayEvolutionStart()
    {
        DOTween.To(GetAlpha, SetAlpha, 0f, 0.5f);
    }

    public void PlayEvolutionEnd()
    {
        SetAlpha(0f);
        DOTween.To(GetAlpha, SetAlpha, 1f, 0.5f);
    }

    /// <summary>
    /// The stage's scale, a little wider for the fat type.
    /// </summary>
    public void RefreshScaleByEvolutionType()
    {
        if (_clipObject == null || PetDataController == null)
        {
            return;
        }
        LocalEvolution evolution = PetDataController.CurrentLocalEvolution;
        if (evolution == null)
        {
            return;
        }
        float scale = evolution.GetAge().Scale;
        float width = evolution.EvolutionType == EvolutionType.Fat ? 1.15f : 1f;
        _clipObject.transform.localScale = new Vector3(scale * width, scale, 1f);
    }

    #endregion

    #region Skins

    public bool IsSkinEquiped(SkinType skinType)
    {
        return _skins.ContainsKey(skinType);
    }

    /// <summary>
    /// Puts the skin's clip on its slot of the pet clip (hat, mask or object), replacing the one
    /// there.
    /// </summary>
    public void SetSkin(SkinItemInfo skinItemInfo)
    {
        if (skinItemInfo == null || _clipObject == null)
        {
            return;
        }
        RemoveSkin(skinItemInfo.SkinType);
        GameObject prefab = AnimationResourceLibrary.Instance.GetSkinAnimation(skinItemInfo.SkinType, skinItemInfo.SkinName);
        Transform slot = _clipObject.transform.Find(AnimationResourceLibrary.GetClipInstanceNameBySkinType(skinItemInfo.SkinType));
        GameObject skin = Instantiate(prefab);
        skin.transform.SetParent(slot != null ? slot : _clipObject.transform, false);
        skin.transform.localPosition = Vector3.zero;
        skin.SetActive(true);
        _skins[skinItemInfo.SkinType] = skin;
        SetAlpha(_alpha);
    }

    public void RemoveSkin(SkinType skinType)
    {
        GameObject skin;
        if (_skins.TryGetValue(skinType, out skin))
        {
            _skins.Remove(skinType);
            Destroy(skin);
        }
    }

    #endregion

    #region Display

    /// <summary>
    /// A frozen pet holds still, tinted ice blue.
    /// </summary>
    public void SetFrozenMode(bool frozen)
    {
        if (_frozen == frozen)
        {
            return;
        }
        _frozen = frozen;
        if (GafMovieClip == null)
        {
            return;
        }
        Color color = frozen ? new Color(0.6f, 0.8f, 1f, _alpha) : new Color(1f, 1f, 1f, _alpha);
        GafMovieClip.SetColor(color);
        if (frozen)
        {
            _segmentEnd = null;
            GafMovieClip.gotoAndStop(GafMovieClip.GetCurrentFrame());
        }
        else
        {
            PlayCurrentRest();
        }
    }

    public float GetAlpha()
    {
        return _alpha;
    }

    public void SetAlpha(float alpha)
    {
        _alpha = alpha;
        if (GafMovieClip != null)
        {
            GafMovieClip.SetAlpha(alpha);
        }
        foreach (GameObject skin in _skins.Values)
        {
            GAFBakedMovieClip clip = skin.GetComponent<GAFBakedMovieClip>();
            if (clip != null)
            {
                clip.SetAlpha(alpha);
            }
        }
    }

    #endregion
}

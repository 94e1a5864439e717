/*
 * Runs one mole's life cycle in a hole. GoOut sets the look and hit count for its type and grows
 * it from zero height; Update counts down its stay and sends it back through GoIn; Tap starts a
 * Hit that either dents a shield or kills the mole. States go Spawning, Spawned, Hidding, Hidden,
 * and WamBoard reuses a mole only once it is Hidden, 0.3 seconds after the shrink tween ends.
 * Kills and misses are reported to WamGameHandler, and both materials receive the current height
 * as _LifeTime every frame.
 */
using System;
using System.Collections;
using Pelnerix.OMG.Audio;
using Assets.Scripts.game.miniGames.WhacAMole;
using DG.Tweening;
using UnityEngine;

public class Mole : MonoBehaviour
{
    public SpriteRenderer Render;
    public SpriteRenderer Bomb;
    public GameObject FXBomb;
    public GameObject FXMoleHitted;
    public Sprite MoleNormal;
    public Sprite MoleShield;
    public Sprite MoleSpeed;
    public Sprite MoleBomb;
    public Sprite MoleHit;
    public Sprite MoleHitShield;
    [HideInInspector]
    public MoleType Type;
    [HideInInspector]
    public MoleState State;
    private int _life;
    private Material m_material;
    private Material m_materialBomb;
    private bool m_invulnerable;
    private float m_duration;
    private bool m_killed;
    private Sequence m_goinSequence;

    public void Start()
    {
        m_material = Render.material;
        m_materialBomb = Bomb.material;
        Bomb.sortingOrder = Render.sortingOrder;
    }

    public void GoOut(MoleType type, float outDuration)
    {
        m_invulnerable = true;
        State = MoleState.Spawning;
        // The stay starts counting now, so it includes the 0.2-second growth, though Update only
        // acts once the state is Spawned.
        m_duration = outDuration;
        m_invulnerable = false;
        m_killed = false;
        Type = type;
        if (type == MoleType.Bomb)
            SpawnBomb();
        else if (type == MoleType.Speed)
            SpawnSpeed();
        else if (type == MoleType.Shield)
            SpawnShield();
        else
            SpawnNormal();
        transform.localScale = new Vector3(1f, 0f, 1f);
        DOTween.Sequence().Append(transform.DOScaleY(1f, 0.2f)).Play<Sequence>().OnComplete(new TweenCallback(() =>
        {
            State = MoleState.Spawned;
            m_invulnerable = false;
        }));
        gameObject.SetActive(true);
    }

    public void Update()
    {
        m_material.SetFloat("_LifeTime", transform.localScale.y);
        m_materialBomb.SetFloat("_LifeTime", transform.localScale.y);
        m_duration -= Time.deltaTime;
        // Runs even while hidden; the mole goes in only when it is spawned, not killed, and its
        // time has run out.
        if (m_invulnerable || m_killed || (State != MoleState.Spawned || m_duration >= 0.0))
            return;
        GoIn();
    }

    public void GoIn()
    {
        // The miss is checked 0.3 seconds later, so a retreating mole hit in that window is not
        // counted as missed; bombs never count.
        StartCoroutine(MissMoleCoroutine());
        DeSpawn();
    }

    private IEnumerator MissMoleCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        if (Type != MoleType.Bomb && !m_killed)
            WamGameHandler.Instance.MissMole(transform.position);
    }

    public void Tap()
    {
        // Taps while Hidding are accepted, so a retreating mole can still be hit until it is fully in.
        if (State == MoleState.Spawning || State == MoleState.Hidden || transform.localScale.y <= 0f)
            return;
        StartCoroutine(Hit());
    }

    public bool Hittalbe()
    {
        if (!m_invulnerable)
            return State == MoleState.Spawned || State == MoleState.Hidding;
        return false;
    }

    private IEnumerator Hit()
    {
        if (m_invulnerable || m_killed)
            yield break;
        // Cancels a running retreat and restores full height, so a mole hit while Hidding pops
        // back up as Spawned.
        m_goinSequence.Kill();
        transform.localScale = Vector3.one;
        State = MoleState.Spawned;
        if (Type == MoleType.Bomb)
        {
            AudioManager.Play("event:/GAME/Wacamole/GAM_Wacamole_Explosion");
            Instantiate(FXBomb, transform.position, Quaternion.identity);
        }
        // Shield trace: the first tap, with _life at 2, shows the dented sprite and leaves the
        // mole alive, and _life drops to 1; the second tap takes the kill branch, _life reaches 0
        // and Kill follows.
        if (Type == MoleType.Shield && _life > 1)
        {
            AudioManager.Play("event:/GAME/Wacamole/GAM_Wacamole_PigBucketHit");
            Render.sprite = MoleHitShield;
        }
        else
        {
            AudioManager.Play("event:/GAME/Wacamole/GAM_Wacamole_PigHit");
            // Marked killed at once, so Update and the pending miss check leave it alone during
            // the delays below.
            m_killed = true;
            Instantiate(FXMoleHitted, transform.position, Quaternion.identity);
            Render.sprite = MoleHit;
        }
        m_material.SetColor("_ColorAdd", Color.white);
        yield return new WaitForSeconds(0.02f);
        m_material.SetColor("_ColorAdd", new Color(0f, 0f, 0f, 0f));
        m_invulnerable = false;
        yield return new WaitForSeconds(0.08f);
        // A lethal tap reaches Kill about 0.3 seconds after it lands (0.02 + 0.08 + 0.2).
        if (--_life <= 0)
        {
            yield return new WaitForSeconds(0.2f);
            Kill();
        }
        else if (Type == MoleType.Shield)
            Render.sprite = MoleNormal;
        else
            Render.sprite = MoleNormal;
    }

    public void Kill()
    {
        m_killed = true;
        // Bombs take a life through KillBomb instead of scoring; an unknown type throws.
        switch (Type)
        {
            case MoleType.Normal:
                WamGameHandler.Instance.KillNormal(transform.position);
                break;
            case MoleType.Shield:
                WamGameHandler.Instance.KillShield(transform.position);
                break;
            case MoleType.Speed:
                WamGameHandler.Instance.KillSpeed(transform.position);
                break;
            case MoleType.Bomb:
                WamGameHandler.Instance.KillBomb();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        DeSpawn();
    }

    private void SpawnNormal()
    {
        Type = MoleType.Normal;
        _life = 1;
        Render.gameObject.SetActive(true);
        Render.sprite = MoleNormal;
    }

    private void SpawnShield()
    {
        Type = MoleType.Shield;
        _life = 2;
        Render.gameObject.SetActive(true);
        Render.sprite = MoleShield;
    }

    private void SpawnSpeed()
    {
        Type = MoleType.Speed;
        _life = 1;
        Render.gameObject.SetActive(true);
        Render.sprite = MoleSpeed;
    }

    private void SpawnBomb()
    {
        Type = MoleType.Bomb;
        _life = 1;
        // Bombs show the separate Bomb renderer rather than Render.
        Bomb.gameObject.SetActive(true);
    }

    public void DeSpawn()
    {
        // A mole already retreating or hidden keeps its current tween instead of restarting it.
        if (State == MoleState.Hidding || State == MoleState.Hidden)
            return;
        State = MoleState.Hidding;
        // Kept so that Hit can stop the shrink.
        m_goinSequence = DOTween.Sequence().Append(transform.DOScaleY(0.0f, 0.2f)).Play<Sequence>().OnComplete(new TweenCallback(OnHiddingComplete));
    }

    private void OnHiddingComplete()
    {
        Render.gameObject.SetActive(false);
        Bomb.gameObject.SetActive(false);
        StartCoroutine(SetHidden());
    }

    public IEnumerator SetHidden()
    {
        // Extra delay before WamBoard can pick this hole again.
        yield return new WaitForSeconds(0.3f);
        State = MoleState.Hidden;
    }
}

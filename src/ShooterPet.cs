/*
 * Player pet of the shooter mini game, kept as a scene singleton. Each Update fires automatically,
 * counts down every active ShooterBonus and removes finished ones, recording when each type ended;
 * nothing runs while the game is ending or the wave is at BEGIN. Trigger contacts with
 * RunnerObstacle objects route through OnContentCollided to damage, coin or bonus handling. Damage
 * first breaks an attached shield, otherwise costs a life and score, and life changes made here
 * are reported through OnLifeChanged with old and new values.
 */
using System.Collections;
using System.Collections.Generic;
using Pelnerix.OMG.Audio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class ShooterPet : MonoBehaviour
{
    /// <summary>
    /// Set by the first pet to wake; any later pet destroys its own GameObject.
    /// </summary>
    public static ShooterPet Instance;

    public const int MaxLife = 4;

    /// <summary>
    /// Receives the life before and after a change.
    /// </summary>
    public delegate void OnLifeChange(short oldLife, short newLife);

    #region Inspector

    public GameObjectPooler BulletObjectPooler;

    public GameObject InvincibleParticlesGameObject;

    public PetAnimationHandler PetAnimationHandler;

    public Button ShootButton;
    public GameObject Visual;

    public GameObject SateliteRoot;

    public GameObject LeftSatelite;

    public GameObject RightSatelite;

    [Header("FX")]
    public GameObject coinFX;

    public GameObject EnemyBulletFX;
    public GameObject HyperLightSpeedFX;
    public GameObject MagnetFX;
    public GameObject CollectFX;

    #endregion

    float _speed = 20;

    public float Speed
    {
        get { return _speed; }
        set { _speed = value; }
    }

    const float ShootBonusCountdown = 10f;

    GameObject _shield;

    /// <summary>
    /// True from SpawnShield until a hit consumes the shield.
    /// </summary>
    public bool HasShield => _shield != null;

    public float ShootCountdown = 1f;

    readonly bool _hasShield = false;
    bool _invincible = false;
    bool _localInvincible = false;

    public event OnLifeChange OnLifeChanged;

    /// <summary>
    /// True during a grace period after a hit or while the externally set flag is on; the setter
    /// touches only the external flag.
    /// </summary>
    public bool Invincible
    {
        get { return (_invincible || _localInvincible); }
        set { _invincible = value; }
    }

    [HideInInspector] public short Life = MaxLife;

    private float _shootTimer;

    /// <summary>
    /// Holds at most one running bonus per type.
    /// </summary>
    private readonly Dictionary<ShooterBonusType, ShooterBonus> ActiveBonuses =
        new Dictionary<ShooterBonusType, ShooterBonus>();

    /// <summary>
    /// Finished bonus types are buffered here because ActiveBonuses cannot be changed while it is
    /// being enumerated.
    /// </summary>
    private readonly List<ShooterBonusType> _bonusToClear = new List<ShooterBonusType>();
    /// <summary>
    /// Time.time at which each bonus type last finished, read through GetBonusTime.
    /// </summary>
    private Dictionary<ShooterBonusType, float> _lastBonusTime = new Dictionary<ShooterBonusType, float>();

    #region MonoBehaviour

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;
        // Satellites start at zero scale and only grow when OnSpawnSatelite runs.
        SateliteRoot.transform.localScale = Vector3.zero;
    }

    void Start()
    {
        this.PetAnimationHandler.Enabled = true;
        this.PetAnimationHandler.UpdateStaticAnim();
        this.PetAnimationHandler.ResetStaticAnim();
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    public void SpawnShield(ShieldType type)
    {
        Debug.Log("shield=" + _shield);
        // A second shield request while one is attached does nothing, so shields never stack.
        if (_shield != null)
            return;

        Debug.Log("new shield !");
        switch (type)
        {
            case ShieldType.FREEZE:
                _shield = Instantiate(ShooterGameHandler.Instance.ShieldFreezPrefab);
                break;
            default:
            {
                _shield = Instantiate(ShooterGameHandler.Instance.ShieldPrefab);
                break;
            }
        }


        // The shield component needs its type so OnHit can choose between a quick destroy and the
        // freeze sequence.
        _shield.GetComponent<ShooterShieldBonus>().type = type;
        _shield.transform.SetParent(this.transform);
        _shield.transform.localPosition = Vector3.zero + Vector3.back;
    }

    public void SpawnHyperLight()
    {
        Debug.Log("new shield !");
        // Kept in InvincibleParticlesGameObject, where the speed-down coroutine later closes and
        // destroys it.
        InvincibleParticlesGameObject = Instantiate(HyperLightSpeedFX);
        InvincibleParticlesGameObject.transform.SetParent(this.transform);
        InvincibleParticlesGameObject.transform.localScale = Vector3.one;
        InvincibleParticlesGameObject.transform.localPosition = Vector3.zero + Vector3.back;
    }

    public void AddCoinFeedback()
    {
        GameObject content = Instantiate(coinFX);
        content.transform.parent = this.transform;
        content.transform.localPosition = Vector3.zero;
        content.transform.localScale = Vector3.one;
    }

    #endregion

    public void SetMagnetActive(bool active)
    {
        MagnetFX.SetActive(active);
    }

    public void ChangeDefaultLife(int maxLife)
    {
        // Listeners are told before the assignment, so they still see the current life as the old
        // value.
        if (OnLifeChanged != null)
            OnLifeChanged(Life, (short)maxLife);
        Life = (short)maxLife;
    }

    #region Pet

    void Update()
    {
        // While paused this way neither the shot timer nor any bonus timer advances.
        if (ShooterGameHandler.Instance.IsEnding() ||
            ShooterBoard.Instance.WaveControler.state == ShooterWaveState.BEGIN)
            return;

        if (_shootTimer > 0)
            _shootTimer -= Time.deltaTime;
        else
            ShootButton.interactable = true;

        // Shoot fires on the same frame the countdown reaches zero and restarts it at 0.1 seconds,
        // giving roughly ten shots per second.
        Shoot();

        foreach (var item in ActiveBonuses)
        {
            var bonus = item.Value;
            // Update returns true once a bonus is finished; for infinite durations that is the
            // first call.
            if (bonus.Update(this))
            {
                _bonusToClear.Add(bonus.Type);
            }
        }

        // Removal and time stamping happen here, after enumeration has ended.
        foreach (var bonus in _bonusToClear)
        {
            if (!_lastBonusTime.ContainsKey(bonus))
                _lastBonusTime.Add(bonus, 0);
            _lastBonusTime[bonus] = Time.time;
            ActiveBonuses.Remove(bonus);
        }

        _bonusToClear.Clear();
    }

    /// <summary>
    /// Runs OnEnd for every active bonus, so an active magnet or Shoot bonus switches its effect
    /// off, then empties the dictionary without recording finish times.
    /// </summary>
    public void ClearBonuses()
    {
        foreach (var item in ActiveBonuses)
        {
            var bonus = item.Value;
            bonus.OnEnd(this);
        }

        ActiveBonuses.Clear();
    }

    /// <summary>
    /// Five hide-and-show cycles of 0.1 seconds give half a second of hit immunity.
    /// </summary>
    public IEnumerator MakePetBlink()
    {
        _localInvincible = true;
        for (int i = 0; i < 5; i++)
        {
            Visual.SetActive(false);
            yield return new WaitForSeconds(0.05f);
            Visual.SetActive(true);
            yield return new WaitForSeconds(0.05f);
        }

        _localInvincible = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        var otherGameObject = other.gameObject;
        RunnerObstacle content = otherGameObject.GetComponent<RunnerObstacle>();
        if (content != null)
        {
            // The pet reacts before the obstacle's own OnTouch runs.
            OnContentCollided(content);
            content.OnTouch();
        }
    }

    public void OnContentCollided(RunnerObstacle content)
    {
        if (CommonMiniGameHandler.Instance.IsGameOver())
        {
            return;
        }

        switch (content.ContentType)
        {
            case RunnerContentType.Wall:
                if (Invincible)
                {
                    return;
                }

                OnPetDamaged();
                break;
            case RunnerContentType.EnemyBullet:
                // The bullet impact effect plays even when invincibility then blocks the damage.
                Instantiate(EnemyBulletFX, content.transform.position, Quaternion.identity);

                if (Invincible)
                {
                    return;
                }

                OnPetDamaged();
                break;
            case RunnerContentType.Coin:
                // Achievements are updated only when that manager exists; the coin is still
                // counted either way.
                if (AchievementManager.Instance != null)
                    AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.CollectPieces, 1);
                CommonMiniGameHandler.Instance.Coins++;
                AudioManager.Play("event:/GAME/Bulb-Attack/GAM_Bulb_Coin");
                Instance.AddCoinFeedback();
                break;
            case RunnerContentType.Bonus:
                AddActiveBonus(content.BonusType);
                break;
        }
    }

    public void OnHeartBonus()
    {
        // At MaxLife a heart does nothing and no event fires; otherwise the event reports the
        // value just before the increment.
        if (Life >= MaxLife)
            return;
        Life++;
        if (OnLifeChanged != null)
            OnLifeChanged((short)(Life - 1), Life);
    }

    public void OnSpawnSatelite()
    {
        SateliteRoot.transform.localScale = Vector3.zero;
        // Grows the satellites from zero to full scale over 0.3 seconds with a bounce ease.
        DOTween.Sequence()
            .Append(SateliteRoot.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBounce, 1.2f, 0f))
            .Play();
    }

    public void OnDeSpawnSatelite()
    {
        DOTween.Sequence()
            .Append(SateliteRoot.transform.DOScale(Vector3.zero, 0.3f))
            .Play();
    }

    IEnumerator RemoveInvicible(float time = 0.5f)
    {
        yield return new WaitForSeconds(time);
        _localInvincible = false;
    }

    void OnPetDamaged()
    {
        if (ShooterGameHandler.Instance.IsGameOver())
        {
            return;
        }

        // The hit is reported to the game handler even when a shield then absorbs it.
        ShooterGameHandler.Instance.OnPetHit();

        if (_shield != null)
        {
            // The shield object is left to remove itself through OnHit, while the pet drops its
            // reference at once, ends the invincibility bonus entry and grants 0.5 seconds of
            // grace.
            _shield.GetComponentInChildren<Animator>().SetTrigger("close");
            _shield.GetComponent<ShooterShieldBonus>().OnHit();
            _shield.GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
            ActiveBonuses.Remove(ShooterBonusType.Invincincibility);
            _shield = null;
            _localInvincible = true;
            StartCoroutine(RemoveInvicible());
        }
        else
        {
            Life--;
            // Each unshielded hit costs 500 points, floored at zero: 1200 becomes 700 and 300
            // becomes 0.
            CommonMiniGameHandler.Instance.Score = Mathf.Max(CommonMiniGameHandler.Instance.Score - 500, 0);
            if (OnLifeChanged != null)
                OnLifeChanged((short)(Life + 1), Life);

            // On the last life the game ends without the blink.
            if (Life <= 0)
            {
                CommonMiniGameHandler.Instance.OnGameOver(false);
                return;
            }
            else
                StartCoroutine(MakePetBlink());
        }
    }

    #endregion

    #region Shoot

    void Shoot()
    {
        if (_shootTimer > 0f)
            return;

        ShootButton.interactable = false;
        _shootTimer = 0.1f;

        // With the Shoot bonus two side bullets are added: Random.value 0.3 clamps to 0.8 and
        // gives direction (-0.4, 1, 0) on the left; any value from 0.8 up gives an x between 0.4
        // and 0.5.
        if (ActiveBonuses.ContainsKey(ShooterBonusType.Shoot))
        {
            AudioManager.Play("event:/GAME/Bulb-Attack/GAM_Bulb_ShootTriple");
            ShootBullet(Vector3.up + Mathf.Clamp(Random.value, 0.8f, 1.0f) * Vector3.left / 2f);
            ShootBullet(Vector3.up + Mathf.Clamp(Random.value, 0.8f, 1.0f) * Vector3.right / 2f);
        }
        else
        {
            AudioManager.Play("event:/GAME/Bulb-Attack/GAM_Bulb_ShootSimple");
        }

        if (ActiveBonuses.ContainsKey(ShooterBonusType.Satelites))
        {
            ShootSateliteBullet(Vector3.up, LeftSatelite);
            ShootSateliteBullet(Vector3.up, RightSatelite);
        }

        // The main bullet always fires, tilted sideways by at most 0.075.
        ShootBullet(Vector3.up + (Random.value * 0.15f - 0.075f) * Vector3.left);
    }

    /// <summary>
    /// Satellite bullets are smaller at 0.75 scale and deal 1 damage against the main bullet's 2.
    /// </summary>
    void ShootSateliteBullet(Vector3 direction, GameObject satelite)
    {
        var bullet = BulletObjectPooler.GetPooledObject();
        bullet.transform.localPosition = satelite.transform.position +
                                         new Vector3(0f, 1, 0);
        bullet.transform.up = direction;
        bullet.transform.localScale = Vector3.one * 0.75f;
        bullet.SetActive(true);
        bullet.GetComponent<ShooterBullet>().Damage = 1;
    }

    void ShootBullet(Vector3 direction)
    {
        var bullet = BulletObjectPooler.GetPooledObject();
        // Bullets appear one unit above the pet's position.
        bullet.transform.localPosition = transform.position +
                                         new Vector3(0f, 1, 0);
        bullet.transform.up = direction;
        bullet.SetActive(true);
        bullet.transform.localScale = Vector3.one;
        bullet.GetComponent<ShooterBullet>().Damage = 2;
    }

    IEnumerator ShootThreeBullets(Vector3 direction)
    {
        for (int i = 0; i < 3; ++i)
        {
            ShootBullet(direction);
            yield return new WaitForSeconds(0.1f);
        }
    }

    #endregion


    #region Bonuses

    /// <summary>
    /// Returns -1 for a type that has never finished since this pet was created.
    /// </summary>
    public float GetBonusTime(ShooterBonusType shooterBonusType)
    {
        if (!_lastBonusTime.ContainsKey(shooterBonusType))
        {
            return -1;
        }
        return _lastBonusTime[shooterBonusType];
    }

    public void AddActiveBonus(ShooterBonusType shooterBonusType)
    {
        // Collecting an active type only restarts its timer: OnStart and the collect effect are
        // not repeated.
        if (HasActiveBonus(shooterBonusType))
        {
            ActiveBonuses[shooterBonusType].Reset();
            return;
        }

        // Infinite-duration bonuses leave ActiveBonuses on their first Update, so collecting one
        // again usually takes this path and reruns OnStart; SpawnShield ignores that while a
        // shield exists.
        var bonus = ShooterBonus.CreatBonusFromType(shooterBonusType);
        bonus.Start(this);
        Instantiate(CollectFX, this.transform.position, Quaternion.identity);
        ActiveBonuses[shooterBonusType] = bonus;
    }

    public bool HasActiveBonus(ShooterBonusType shooterBonusType)
    {
        return ActiveBonuses.ContainsKey(shooterBonusType);
    }

    public bool HasActiveBonus()
    {
        return ActiveBonuses.Count > 0;
    }

    #endregion
}

/*
 * Drives one shooter round for the shared mini-game handler. StartGame sets versus mode, speed and
 * the pet's fixed height, then starts the wave controller. From then on, Update decays the combo,
 * steers the pet and, in versus, counts down. Monster kills feed the score, the combo and drops of
 * coins and bonuses, and a hit on the pet resets the combo. The round ends through
 * CommonMiniGameHandler.OnGameOver when the waves end or the versus timer runs out; OnGameOver
 * here marks the round over and sets the completion ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Runs a shooter round: the waves (ShooterBoard), the pet's steering toward a held finger or
/// mouse, the score and combo of kills, the coins and bonuses monsters drop. Won after the boss
/// (versus: after 60 s), lost when the pet has no life left.
/// </summary>
public class ShooterGameHandler : MonoBehaviour, IMiniGameHandler
{
    public static ShooterGameHandler Instance;

    public GameObject EnemyBulletPrefab;
    public GameObject ShieldPrefab;
    public GameObject ShieldFreezPrefab;
    public GameObject CoinPrefab;
    public GameObject BonusPrefab;
    public List<ShooterPattern> Patterns = new List<ShooterPattern>();
    public List<ShooterPattern> BossPatterns = new List<ShooterPattern>();

    [Header("Versus")]
    public VersusUIRoot VersusRoot;
    public bool VersusMode;

    /// <summary>
    /// The setter keeps this equal to SpeedFactor on each axis.
    /// </summary>
    [HideInInspector]
    public Vector3 CurrentSpeed = Vector3.one;
    /// <summary>
    /// Kills in a chain. Zeroed when _comboTimer runs out or the pet is hit.
    /// </summary>
    [HideInInspector]
    public int Combo;

    private const float ComboDuration = 3f;
    private const float CoinDropChance = 0.5f;
    private const int KillsPerBonus = 8;
    private const float VersusDuration = 60f;
    /// <summary>
    /// The bonuses SpawnBonus may pick from.
    /// </summary>
    private static readonly ShooterBonusType[] DropBonusTypes =
    {
        ShooterBonusType.Invincincibility, ShooterBonusType.Freeze, ShooterBonusType.Magnet,
        ShooterBonusType.Shoot, ShooterBonusType.Life
    };

    private float _speedFactor = 1f;
    private float _comboTimer;
    private bool _gameOver;
    /// <summary>
    /// Set when the boss wave ends, before _gameOver, so IsEnding answers true at once.
    /// </summary>
    private bool _ending;
    private int _kills;
    /// <summary>
    /// Seconds left in versus, counting down from 60.
    /// </summary>
    private float _versusTimer = VersusDuration;
    /// <summary>
    /// Height the pet is held at while steering, taken in StartGame.
    /// </summary>
    private float _petY;

    public float SpeedFactor
    {
        get { return _speedFactor; }
        set
        {
            _speedFactor = value;
            // Keeps CurrentSpeed in step, so speed should be set only through this property.
            CurrentSpeed = Vector3.one * value;
        }
    }

    private void Awake()
    {
        // Keeps only the first handler; a later copy destroys its whole object.
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Update()
    {
        if(!CommonMiniGameHandler.Instance.GameStarted || _gameOver)
        {
            return;
        }

        // The combo lasts ComboDuration seconds after the last kill. When that time runs out, the
        // multiplier is back to one.
        if(_comboTimer > 0f)
        {
            _comboTimer -= Time.deltaTime;
            if(_comboTimer <= 0f)
            {
                Combo = 0;
            }
        }

        SteerPet();

        if(VersusMode)
        {
            // Clamped at zero. The label shows the seconds part with two digits, e.g. 5.4 s gives
            // "05".
            _versusTimer = Mathf.Max(0f, _versusTimer - Time.deltaTime);
            VersusRoot.VersusTimerLabel.text = string.Format("{0:D2}", TimeSpan.FromSeconds(_versusTimer).Seconds);
            if(_versusTimer <= 0f)
            {
                CommonMiniGameHandler.Instance.OnGameOver(true);
            }
        }
    }

    /// <summary>
    /// The pet moves sideways toward the held finger (or mouse) at its Speed.
    /// </summary>
    private void SteerPet()
    {
        Vector3 screenPoint;
        if(Input.touchCount > 0)
        {
            screenPoint = Input.GetTouch(0).position;
        }
        else if(Input.GetMouseButton(0))
        {
            screenPoint = Input.mousePosition;
        }
        else
        {
            return;
        }

        ShooterPet pet = ShooterPet.Instance;
        // World x of the screen's right edge. The pet is kept between minus and plus this value.
        float halfWidth = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).x;
        float targetX = Camera.main.ScreenToWorldPoint(screenPoint).x;
        // Moves at most Speed × deltaTime toward the finger per frame. Example: Speed 10,
        // deltaTime 0.02 and the finger 1 unit to the right give a step of 0.2.
        float step = Mathf.Clamp(targetX - pet.transform.position.x, -pet.Speed * Time.deltaTime, pet.Speed * Time.deltaTime);
        float x = Mathf.Clamp(pet.transform.position.x + step, -halfWidth, halfWidth);
        // y is reset to _petY every frame, so only x changes.
        pet.transform.position = new Vector3(x, _petY, pet.transform.position.z);
    }

    public float GetComboTimerRatio()
    {
        // 1 right after a kill, falling to 0 over three seconds.
        return Mathf.Clamp01(_comboTimer / ComboDuration);
    }

    public void OnMonsterKilled(ShooterMonster monster)
    {
        Combo++;
        _comboTimer = ComboDuration;
        // Combo already counts this kill. Example: Score 100 on the third kill in a chain gives
        // 300.
        int score = monster.Score * Mathf.Max(1, Combo);
        CommonMiniGameHandler.Instance.Score += score;
        if(AchievementManager.Instance != null)
        {
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Score, score);
        }

        _kills++;
        // Outside versus, half the kills drop a coin. Life is passed only because Spawn needs a
        // bonus type; the coin's name ignores it.
        if(!VersusMode && Random.value < CoinDropChance)
        {
            Spawn(CoinPrefab, RunnerContentType.Coin, ShooterBonusType.Life, monster.transform.position);
        }

        // Every eighth kill, e.g. the 8th and 16th, tries a bonus drop.
        if(_kills % KillsPerBonus == 0)
        {
            SpawnBonus(monster.transform.position);
        }
    }

    /// <summary>
    /// Drops a bonus the pet needs now and whose cooldown has passed since it last ended.
    /// </summary>
    private void SpawnBonus(Vector3 position)
    {
        List<ShooterBonusType> candidates = new List<ShooterBonusType>();
        foreach(ShooterBonusType type in DropBonusTypes)
        {
            ShooterBonus bonus = ShooterBonus.CreatBonusFromType(type);
            float lastTime = ShooterPet.Instance.GetBonusTime(type);
            // A negative time counts as never used. Otherwise the type's Cooldown must have passed
            // since that time.
            if(bonus.IsNeeded() && (lastTime < 0 || Time.time - lastTime > bonus.Cooldown))
            {
                candidates.Add(type);
            }
        }

        // When no type qualifies, no bonus drops.
        if(candidates.Count > 0)
        {
            Spawn(BonusPrefab, RunnerContentType.Bonus, candidates[Random.Range(0, candidates.Count)], position);
        }
    }

    private void Spawn(GameObject prefab, RunnerContentType contentType, ShooterBonusType bonusType, Vector3 position)
    {
        GameObject go = Instantiate(prefab, position, Quaternion.identity);
        // Example: a Magnet bonus is named "BonusMagnet".
        go.name = contentType == RunnerContentType.Coin ? "Coin" : "Bonus" + bonusType;
        // The prefab must carry a RunnerObstacle, which holds what the pickup gives.
        RunnerObstacle obstacle = go.GetComponent<RunnerObstacle>();
        obstacle.ContentType = contentType;
        obstacle.BonusType = bonusType;
        go.SetActive(true);
    }

    public void OnPetHit()
    {
        Combo = 0;
        _comboTimer = 0f;
    }

    /// <summary>
    /// The boss is down: the round is won.
    /// </summary>
    public void OnWavesEnd()
    {
        _ending = true;
        CommonMiniGameHandler.Instance.OnGameOver(true);
    }

    public bool IsEnding()
    {
        return _ending || _gameOver;
    }

    public IEnumerator OnGameOver(bool win)
    {
        _gameOver = true;
        // Four pattern waves plus the boss: 5.
        float total = ShooterWaveControler.WaveCount + 1;
        // Versus always reports 0.5 and a win reports 1. A loss reports the share of waves
        // reached, e.g. losing at wave index 2 gives 2 / 5 = 0.4.
        CommonMiniGameHandler.Instance.LevelCompletion = VersusMode ? 0.5f :
            win ? 1f : Mathf.Clamp01(ShooterBoard.Instance.WaveControler.WaveIndex / total);
        // Gives the end of the round one second before the caller's coroutine goes on.
        yield return new WaitForSeconds(1f);
    }

    public void StartGame(int level)
    {
        // Versus is assumed when there is no GameHandler at all.
        VersusMode = GameHandler.Instance == null || GameHandler.Instance.MiniGameVersusInfo != null;
        VersusRoot.VersusRoot.gameObject.SetActive(VersusMode);
        // Example: level 4 gives 1.2.
        SpeedFactor = 1f + level * 0.05f;
        // Read before any steering, so the pet keeps its starting height.
        _petY = ShooterPet.Instance.transform.position.y;
        ShooterBoard.Instance.WaveControler.Start(Patterns, BossPatterns);
    }

    /// <summary>
    /// The pet comes back with one life, in a moment of blinking.
    /// </summary>
    public void Restart()
    {
        // Clearing the flag lets Update steer the pet again.
        _gameOver = false;
        ShooterPet.Instance.ChangeDefaultLife(1);
        ShooterPet.Instance.StartCoroutine(ShooterPet.Instance.MakePetBlink());
    }

    public void Clean()
    {
        ShooterBoard.Instance.WaveControler.HideMobs();
        ShooterPet.Instance.ClearBonuses();
    }

    public bool IsGameOver()
    {
        return _gameOver;
    }
}

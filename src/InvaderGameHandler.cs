/*
 * Runs one Invader round: it builds the monster grid and defense blocks, moves the formation,
 * picks random shooters, spawns special monsters, and keeps score, life and the versus countdown.
 * StartGame sets difficulty and starts Introduction, which waits for the pet's entrance before
 * placing monsters and defenses. From then on Update, gated by CommonMiniGameHandler, drives
 * movement and firing each frame. Monsters report kills through OnMonsterKilled, which updates
 * both _monsters and _monstersShooters. OnGameOver sets LevelCompletion from how many grid cells
 * were emptied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelnerix.OMG.Audio;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// Game handler specialized for the Invader mini game
/// </summary>
public class InvaderGameHandler : MonoBehaviour, IMiniGameHandler
{
    public delegate void OnLifeChange(short newLife);

    /// <summary>
    /// Starting value of Life.
    /// </summary>
    private const int MaxLife = 4;
    public static InvaderGameHandler Instance;
    public Transform DefenseSpawn;
    public GameObject InvaderdefenseBlockPrefab;
    public List<GameObject> MonstersPrefab;
    public List<InvaderBonusGO> BonusPrefab;
    public int MonsterLineLenght = 8;
    public Transform MonstersSpawn;
    public GameObjectPooler BulletObjectPooler;

    public GameObject CoinPrefab;
    public GameObject SpecialMonsterPrefab;

    private float _scoreWithoutLifeLost = 0;
    private float _currentDeltaX;

    private float _minDeltaX = -2f;
    private float _maxDeltaX = 4f;
    /// <summary>
    /// Grid indexed [row, column], built from the pattern; a cell is set to null when its monster
    /// dies, so GetMonsterCount counts survivors.
    /// </summary>
    private GameObject[,] _monsters;
    /// <summary>
    /// Living monsters; it drives random shooting, the movement and defense-line checks, and the
    /// win when it empties.
    /// </summary>
    private List<InvaderMonster> _monstersShooters = new List<InvaderMonster>();
    /// <summary>
    /// Direction of the formation, flipped when a monster crosses the current border.
    /// </summary>
    private bool _toLeft = true;

    private float _shootTimer = 0;
    public float ShootCoolDownMin = 0.1f;
    public float ShootCoolDownMax = 0.4f;

    public float CurrentMonstersSpeed = 0.2f;

    private float _specialTimer = 0;
    public float SpecialCoolDownMin = 10;
    public float SpecialCoolDownMax = 20;

    public event OnLifeChange OnLifeChanged;

    [HideInInspector]
    public short Life
    {
        get
        {
            return _life;
        }
        set
        {
            _life = value;
            OnLifeChanged(Life);      
        }
    }

    short _life = MaxLife;

    public GameObject EndGamePanel;

    [Header("UI")]
    public GameObject Flash;
    private Vector3 _monsterSpawnInitPos;

    private bool _gameOver;

    public VersusUIRoot VersusUiRoot;
    
    public GameObject ScoreUIRoot;

    public bool VersusMode;
    /// <summary>
    /// Seconds left in versus mode; it is counted down in Update and converted into bonus score on
    /// a win.
    /// </summary>
    private float m_versusTimer = 60f;

    /// <summary>
    /// Incremented for every monster placed; it is the denominator of LevelCompletion.
    /// </summary>
    private int monsterTotalCount = 0;

    /// <summary>
    /// World-space corners of the camera view, cached in Start and used as the walls the formation
    /// bounces between.
    /// </summary>
    private Vector3 m_leftBorder;
    private Vector3 m_rightBorder;
    #region MonoBehaviour

    private void Awake()
    {
        // Seems like the singleton is useless, as this class is detroyed with the game scene
        // But keep it here as we simply need to ensure the client will not have two instances if he clicks several times
        // on the 'play' button
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        _monsterSpawnInitPos = MonstersSpawn.transform.position;
        InvaderPet.Instance.gameObject.SetActive(false);

        // Viewport (0,0) is the bottom-left and (1,1) the top-right corner, so only their x values
        // serve as left and right borders.
        m_leftBorder = Camera.main.ViewportToWorldPoint(Vector3.zero);
        m_rightBorder = Camera.main.ViewportToWorldPoint(Vector3.one);

        ScoreUIRoot.gameObject.SetActive(false);
        VersusUiRoot.VersusRoot.gameObject.SetActive(false);
    }

    public void StartGame(int level)
    {
        // Versus is chosen when no GameHandler exists or when it carries versus info; otherwise
        // the score panel is moved since the versus UI is hidden.
        VersusMode = GameHandler.Instance == null
                     || GameHandler.Instance.MiniGameVersusInfo != null;
        VersusUiRoot.VersusRoot.gameObject.SetActive(VersusMode);
        ScoreUIRoot.gameObject.SetActive(true);

        if (!VersusMode)
        {
            ScoreUIRoot.transform.localPosition = new Vector3(50, -100, 0);
        }

        // Both timers start at a random point in their ranges, so the first shot and the first
        // special monster don't come at a fixed moment.
        _shootTimer = Random.Range(ShootCoolDownMin, ShootCoolDownMax);
        _specialTimer = Random.Range(SpecialCoolDownMin, SpecialCoolDownMax);
        SetSpeedsByLevel(level);
        InvaderPet.Instance.gameObject.SetActive(true);
        StartCoroutine(Introduction());
    }

    /// <summary>
    /// Each level adds 0.02 to the speed and removes 0.1 from the max shoot cooldown, clamped to no
    /// lower than the min. Level 2: speed 0.2 becomes 0.24 and max 0.4 becomes 0.2; level 4 would
    /// give 0, clamped to 0.1.
    /// </summary>
    private void SetSpeedsByLevel(int level)
    {
        CurrentMonstersSpeed += 0.02f*level;
        ShootCoolDownMax = Mathf.Clamp(ShootCoolDownMax - 0.1f * level, ShootCoolDownMin, ShootCoolDownMax);
    }

    #endregion

    public bool IsGameOver()
    {
        return _gameOver;
    }

    private IEnumerator Introduction()
    {
        InvaderInputManager invaderInputManager =InvaderPet.Instance.GetComponentInChildren<InvaderInputManager>();
        // Placement waits until the pet's entrance animation has ended and the pet is marked
        // Started.
        yield return invaderInputManager.ForceInvaderStart();

        InvaderPet.Instance.ClearActiveBonuses();

        PlaceMonsters();
        PlaceDefenses();        
    }
    

    public GameObject GetBonusPrefab(InvaderBonusType type)
    {
        foreach (InvaderBonusGO bonus in BonusPrefab)
        {
            if (bonus.BonusType == type)
            {
                return bonus.gameObject;
            }
        }
        return null;
    }

    #region PLACING GAME ELTS

    private void PlaceDefenses()
    {
        // Clears blocks left from an earlier round before building the new pattern.
        InvaderBloc[] defenseBlocs = DefenseSpawn.GetComponentsInChildren<InvaderBloc>();
        foreach (InvaderBloc bloc in defenseBlocs)
        {
            Destroy(bloc.gameObject);
        }


        var level = CommonMiniGameHandler.Instance.Level;

        // Patterns cycle every five levels: level 7 uses pattern 2.
        var blocPattern = InvaderBlocPatterns.Blocs[(byte)(level % 5)];

        float uiFactor = 0.75f;
        float ratio = Screen.width / (float)Screen.height;
        // Scales blocks by aspect ratio over 0.75: a 9:16 screen gives 0.5625 / 0.75 = 0.75, a 3:4
        // screen gives 1.
        float uiScaleFactor = ratio / uiFactor;

        for (int i = 0; i < blocPattern.GetLength(0); i++)
        {
            for (int j = 0; j < blocPattern.GetLength(1); j++)
            {
                byte v = blocPattern[i, j];
                if (v == 0) continue;

                int zFactor = (i + j);
                if (v > 0)
                {
                    GameObject go = Instantiate(InvaderdefenseBlockPrefab);
                    go.name = "Bloc" + zFactor;
                    go.transform.SetParent(DefenseSpawn);
                    go.transform.localScale = uiScaleFactor * go.transform.localScale;
                    float size = go.GetComponent<Collider2D>().bounds.size.x;
                    // Column j is centred by offsetting four block widths, and row 0 of the
                    // pattern ends up highest. The z of -0.1 × (i + j) layers blocks further along
                    // the pattern in front.
                    go.transform.localPosition = new Vector3(size * j + size/2 - 4 * size, size * (blocPattern.GetLength(0) - i-1), -0.1f * zFactor);
                }
            }
        }        
    }

    private void PlaceMonsters()
    {
        AudioManager.Play("event:/GAME/Invader/GAM_Invader_MobAppearing");
        _currentDeltaX = 0;
        MonstersSpawn.transform.position = _monsterSpawnInitPos;
        // Column count comes from the first pattern row; a negative cell is an empty slot and any
        // other value indexes MonstersPrefab.
        List<List<int>> pattern = InvaderPatternMonster.GetPattern(CommonMiniGameHandler.Instance.Level);
        _monsters = new GameObject[pattern.Count, pattern[0].Count];

        float uiFactor = 0.75f;
        float ratio = Screen.width / (float)Screen.height;
        float uiScaleFactor = ratio / uiFactor;

        for (int i = pattern.Count - 1; i >= 0; i--)
        {
            for (int j = 0; j < pattern[i].Count; j++)
            {
                int v = pattern[i][j];
                if (v < 0) continue;

                monsterTotalCount++;
                GameObject monster = Instantiate(MonstersPrefab[v]);
                monster.transform.localScale = uiScaleFactor * monster.transform.localScale;
                BoxCollider2D boxCollider2D = monster.GetComponent<BoxCollider2D>();
                InvaderMonster monsterComponent = monster.GetComponent<InvaderMonster>();
                // X and Y store the grid cell so OnMonsterKilled can clear _monsters[Y, X].
                monsterComponent.X = j;
                monsterComponent.Y = i;
                monsterComponent.BulletObjectPooler = BulletObjectPooler;
                monster.transform.SetParent(MonstersSpawn);
                float size = boxCollider2D.bounds.size.x;
                float rowHeight = boxCollider2D.bounds.size.x;
                // MonsterLineLenght / 2 is integer division: with 8, column 0 sits four widths
                // left of the spawn point. Row height reuses the collider's width, so cells are
                // square.
                float xPos = (j) * size - (MonsterLineLenght / 2) * size ;
                float yPos = (pattern.Count - i - 1) * rowHeight;
                monster.transform.localPosition = new Vector3(xPos, yPos, monster.transform.position.z);
                _monsters[i, j] = monster;
                _monstersShooters.Add(monsterComponent);
            }
        }

    }
    #endregion

    private void Update()
    {
        // Nothing moves or fires until the common handler has started the game, nor after it ends.
        if (!CommonMiniGameHandler.Instance.GameStarted
        || CommonMiniGameHandler.Instance.IsGameOver())
        {
            return;
        }

        if (VersusMode)
        {
            m_versusTimer -= Time.deltaTime;
            if (m_versusTimer < 0)
            {
                // In versus mode running out the clock counts as a win.
                CommonMiniGameHandler.Instance.OnGameOver(true);
            }

            // Clamped so the label never shows a negative time.
            m_versusTimer = Mathf.Max(m_versusTimer, 0);

            VersusUiRoot.VersusTimerLabel.text = string.Format("{0:D2}", TimeSpan.FromSeconds(m_versusTimer).Seconds);
        }

        UpateMonstersPosition();

        if (_shootTimer >= 0)
        {
            _shootTimer -= Time.deltaTime;
        }
        else
        {
            RandomMonsterShoot();
            // The min cooldown only grows once fewer shooters remain than MonsterLineLenght, and
            // never past the max. With 8 per line and 5 alive it rises by 0.3, clamped to
            // ShootCoolDownMax.
            ShootCoolDownMin = Mathf.Clamp(ShootCoolDownMin + 0.1f * (MonsterLineLenght - _monstersShooters.Count), ShootCoolDownMin, ShootCoolDownMax);
            _shootTimer = Random.Range(ShootCoolDownMin, ShootCoolDownMax);
            // when monsters warm up the bullets became more frequent
        }

        if (_specialTimer >= 0)
        {
            _specialTimer -= Time.deltaTime;
        }
        else
        {
            SpawnSpecialMonster();
            _specialTimer = Random.Range(SpecialCoolDownMin, SpecialCoolDownMax);
        }
    }

    private void SpawnSpecialMonster()
    {
        Instantiate(SpecialMonsterPrefab);
    }

    /// <summary>
    /// Choose a monster that will shoot among the one still alive
    /// </summary>
    private void RandomMonsterShoot()
    {
        if (_monstersShooters.Count == 0) return;
        int index = Random.Range(0, _monstersShooters.Count);
        InvaderMonster monster = _monstersShooters[index];

        monster.Shoot();
        
    }

    /// <summary>
    /// Each frame: flip direction and drop by 0.25 if any monster has passed the border it is
    /// heading to, end the game as a loss if any reaches the defense line's height, then slide the
    /// whole formation sideways.
    /// </summary>
    private void UpateMonstersPosition()
    {
        if (_monstersShooters.Count == 0) return;

        GameObject go;
        GameObject[,] monsters = _monsters;
        int rows = monsters.GetLength(0);
        int columns = monsters.GetLength(1);
        bool directionChanged = false;
        // The outer condition and the break stop the scan after the first flip, so the formation
        // turns and drops at most once per frame.
        for (int row = 0; row < rows && !directionChanged; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                go = monsters[row, column];
                if (go == null)
                {
                    continue;
                }

                InvaderMonster monster = go.GetComponentInChildren<InvaderMonster>();
                if (monster == null)
                {
                    continue;
                }

                if (_toLeft && monster.GetComponent<BoxCollider2D>().bounds.min.x >= m_leftBorder.x)
                {
                    continue;
                }
                if (!_toLeft && monster.GetComponent<BoxCollider2D>().bounds.max.x <= m_rightBorder.x)
                {
                    continue;
                }

                _toLeft = !_toLeft;
                MonstersSpawn.transform.Translate(Vector3.down * 0.25f);
                directionChanged = true;
                break;
            }
        }

        for (int index = 0; index < _monstersShooters.Count; index++)
        {
            // Unity's null check also catches monsters whose GameObject has been destroyed.
            if (_monstersShooters[index] == null) continue;

            if (_monstersShooters[index].transform.position.y <= DefenseSpawn.transform.position.y)
            {
                CommonMiniGameHandler.Instance.OnGameOver(false);
                return;
            }
        }

        var multiplicator = _toLeft ? -1 : 1;

        // Movement is frame-rate independent: at speed 0.24 and 0.02 s per frame the formation
        // moves 0.0048 units.
        float deltaX = multiplicator * (Time.deltaTime * CurrentMonstersSpeed);
        _currentDeltaX += deltaX;
        MonstersSpawn.Translate(Vector3.right * deltaX);
    }

    public void OnSpecialMonsterKilled(InvaderMonsterSpecial monster)
    {
        AddScore(monster.Score);

        if (AchievementManager.Instance != null)
        {
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Monsters, 1);
        }
    }

    private void AddScore(int score)
    {
        int dScore = score;
        // The total never goes below zero, while the streak counter takes the raw value.
        CommonMiniGameHandler.Instance.Score = Mathf.Max(CommonMiniGameHandler.Instance.Score + dScore, 0);
        _scoreWithoutLifeLost += score;

        // SafeScore is awarded once per 2000 points scored without losing a life. Only one
        // threshold is taken per call: adding 4500 from 0 awards once and leaves 2500.
        if (_scoreWithoutLifeLost >= 2000)
        {
            if (AchievementManager.Instance != null)
            {
                AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.SafeScore, 1);
            }
            _scoreWithoutLifeLost -= 2000;
        }

        if (AchievementManager.Instance != null)
        {
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Score, dScore);
        }
    }

    /// <summary>
    /// Each kill speeds up the remaining formation.
    /// </summary>
    public void OnMonsterKilled(InvaderMonster monster)
    {
        CurrentMonstersSpeed += 0.057142857f;

        if(_monstersShooters.Contains(monster))
            _monstersShooters.Remove(monster);

        // Coins are only spawned outside versus mode, one per CoinGiven.
        if (!InvaderGameHandler.Instance.VersusMode)
        {
            for (int i = 0; i < monster.CoinGiven; i++)
            {
                OnCoinGain(monster.gameObject.transform.position);
            }            
        }

        _monsters[monster.Y, monster.X] = null;
        AddScore(monster.Score);
        // Clearing the last shooter wins the round.
        if (_monstersShooters.Count == 0)
        {
            CommonMiniGameHandler.Instance.OnGameOver(true);
        }
    }

    private void OnCoinGain(Vector3 position)
    {
        AudioManager.Play("event:/GUI/GAM_Invader_Coin");
        // The coin is parented to an empty object at z = 1 placed at the kill position.
        GameObject staticCoin = new GameObject();
        staticCoin.transform.localPosition = new Vector3(position.x, position.y, 1);
        GameObject coin = Instantiate(CoinPrefab, position, Quaternion.identity);
        coin.transform.SetParent(staticCoin.transform);
    }

    private int GetMonsterCount()
    {
        int res = 0;
        GameObject go;
        GameObject[,] monsters = _monsters;
        int rows = monsters.GetLength(0);
        int columns = monsters.GetLength(1);
        for (int row = 0; row < rows; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                go = monsters[row, column];
                if (go != null)
                {
                    res++;
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Guarded so the end sequence runs only once until Restart clears the flag. A win waits 3 s,
    /// and in versus adds ten points per second left (12.5 s gives 125); a loss waits 1 s.
    /// </summary>
    public IEnumerator OnGameOver(bool win)
    {
        if (_gameOver)
        {
            yield break;
        }
        _gameOver = true;

        if (win)
        {
            if (VersusMode)
            {
                AddScore((int)(m_versusTimer * 10));
            }
            yield return new WaitForSeconds(3);
        } 
        else
        {
            yield return new WaitForSeconds(1);

        }

        // InvaderNoDefense needs a win with no defense blocks left.
        if (InvaderBloc.Count <= 0 && win && AchievementManager.Instance != null)
        {
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.InvaderNoDefense, 1);
        }

        // Outside versus, completion is the fraction of monsters killed: 30 of 40 gives 0.75;
        // versus always reports 0.5.
        CommonMiniGameHandler.Instance.LevelCompletion = VersusMode ? 0.5f : (float)(monsterTotalCount - GetMonsterCount()) / monsterTotalCount;
        EndGamePanel.SetActive(false);
        // Hide pet
        InvaderPet.Instance.gameObject.SetActive(false);

        yield return null;
    }


    /// <summary>
    /// Gives one extra life, clears the game over flag and lifts the formation by 1 unit, the
    /// height of four border drops, so play can continue.
    /// </summary>
    public void Restart()
    {
        _gameOver = false;
        Life++;
        // spawn by 4 more lines
        MonstersSpawn.Translate(Vector3.up * 4 * 0.25f);
        // Show pet
        InvaderPet.Instance.gameObject.SetActive(true);
        InvaderPet.Instance.ResetShootTimer();
    }

    /// <summary>
    /// Removes the round's monsters, pet and defenses; the shooter list is cleared first so no
    /// stale entries remain.
    /// </summary>
    public void Clean()
    {
        _monstersShooters.Clear();
        Destroy(MonstersSpawn.gameObject);
        Destroy(InvaderPet.Instance.gameObject);
        Destroy(DefenseSpawn.gameObject);
    }

    /// <summary>
    /// Being hit costs a life, resets the no-life-lost streak and takes 100 points; the round is
    /// lost at zero lives.
    /// </summary>
    public void OnPetTouchedByBullet()
    {
        Life--;
        _scoreWithoutLifeLost = 0;
        AddScore(-100);
        if (Life <= 0)
        {
            CommonMiniGameHandler.Instance.OnGameOver(false);
        }
    }

    List<int> m_bonusOrder = new List<int>();
    /// <summary>
    /// Deals bonuses from a shuffled bag: each prefab index comes out once before the bag is
    /// refilled and reshuffled, so with three prefabs every three calls give a permutation.
    /// BonusPrefab must have at least one entry.
    /// </summary>
    public GameObject GetBonus()
    {
        if (m_bonusOrder.Count == 0)
        {
            List<int> available = new List<int>();
            for (int i = 0; i < BonusPrefab.Count; i++)
            {
                available.Add(i);
            }

            while (available.Count > 0)
            {
                int rnd = (int)(UnityEngine.Random.value * available.Count);
                m_bonusOrder.Add(available[rnd]);
                available.RemoveAt(rnd);
            }
        }

        int bonusId = m_bonusOrder[0];
        m_bonusOrder.RemoveAt(0);
        return Instantiate(BonusPrefab[bonusId].gameObject);
    }
}

/*
 * Builds and extends a vertical jumping course. Platforms come from per-type object pools and are
 * stacked at regular heights above the starting camera height, and each one that scrolls off the
 * bottom triggers the spawn of a new one above the highest. Every spawned platform also advances
 * three countdowns, for coins, bonuses and meteors, which place their objects relative to the most
 * recent platform. The game handler calls InitBoard and then SpawnGoal once the level is known;
 * Start must have run before that, so that the type-to-pool map and the screen measurements exist.
 * Platforms stop appearing just below the level length, where the goal sits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfiniteJumpBoardManager : MonoBehaviour
{
    /// <summary>
    /// Spawn settings for one platform type. Frequency is indexed by level and gives the spacing,
    /// in platforms, between two platforms of this type; nextIn counts down to the next one.
    /// </summary>
    [Serializable]
    public class PlatformData
    {
        public float Weight;
        public InfinitePlatformType Type;
        /// <summary>
        /// A type is used only when this value is at most the current level.
        /// </summary>
        public int AvailableAtLevel;
        public List<int> Frequency;
        [HideInInspector]
        public int nextIn;
    }

    /// <summary>
    /// Set by the first manager to wake; the game handler reaches the board through it.
    /// </summary>
    public static InfiniteJumpBoardManager Instance;
    /// <summary>
    /// Number of platforms built by InitBoard, and also the bonus interval after the first bonus.
    /// </summary>
    const int StartPlatformCount = 20;
    public List<PlatformData> PlatformDatas = new List<PlatformData>();
    [HideInInspector]
    public List<PlatformData> AvailablePlatformDatas = new List<PlatformData>();

    public GameObject CoinPrefab;
    public GameObject SpikesPrefab;
    public GameObject MeteorPrefab;
    public List<int> MeteorFrequency;
    public List<GameObject> BonusObject = new List<GameObject>();
    public GameObject MilestonePrefab;
    public Canvas MilestonesCanvas;
    public GameObject GoalPrefab;
    public GameObject StartPrefab;
    [HideInInspector]
    public bool PetFalling = false;
    [HideInInspector]
    public Vector3 HeadPlatformPos = Vector3.zero;

    /// <summary>
    /// Last rectangle tried by the coin placement search, drawn as a gizmo; the default Bounds
    /// means there is nothing to draw.
    /// </summary>
    private Bounds _boundsTest = new Bounds();
    /// <summary>
    /// Most recently spawned platform; coins, bonuses and meteors are placed relative to it.
    /// </summary>
    private GameObject _currentPlatform;
    /// <summary>
    /// Index of the most recent platform; the parameterless SpawnNewPlatform continues from it.
    /// </summary>
    private int _currentPlatformIndex = 0;

    public InfiniteJumpSmoothFollowCamera SmoothCam;

    [Header("Pool")]
    public GameObjectPooler ClassicPooler;
    public GameObjectPooler SpeedPooler;
    public GameObjectPooler WeekPooler;
    public GameObjectPooler MovingPooler;

    /// <summary>
    /// Filled in Start. Only Normal, BigJump, Fragile and Moving have pools, so any other type
    /// chosen for a platform would throw when it is looked up.
    /// </summary>
    public Dictionary<InfinitePlatformType, GameObjectPooler> m_poolerDictionnary;

    /// <summary>
    /// Platform index at or after which the next coin pair appears. It rises by 5 each time, so
    /// with Start's first call it runs 5, 10, 15 and so on.
    /// </summary>
    private int _futureCoinIndex = 0;
    /// <summary>
    /// Platforms left before the next bonus: 15 from Start, then 20 after each bonus.
    /// </summary>
    private int m_nextBonusIn;
    private int _lastNormalIndex;

    private Vector3 _screenSizeViewPort;
    /// <summary>
    /// World position of the screen's top-right corner, read once in Start; its x serves as the
    /// half-width when placing platforms, coins and meteors.
    /// </summary>
    private Vector3 _screenSizeWorld;
    private float _totalPlatformPickWeight;
    /// <summary>
    /// Camera height at Start; platform heights are offsets from it.
    /// </summary>
    private float m_initialY;

    /// <summary>
    /// Bag of bonus prefabs still to hand out in this round; it is refilled from BonusObject when
    /// empty.
    /// </summary>
    private List<GameObject> BonusToSpawn;
    /// <summary>
    /// Platforms left before the next meteor: 15 after InitBoard, then the level's MeteorFrequency
    /// entry.
    /// </summary>
    private int m_nextMeteorIn;

    /// <summary>
    /// Keeps a single instance: a later copy removes its own GameObject before it can register.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        m_poolerDictionnary = new Dictionary<InfinitePlatformType, GameObjectPooler>();
        m_poolerDictionnary.Add(InfinitePlatformType.Normal, ClassicPooler);
        m_poolerDictionnary.Add(InfinitePlatformType.BigJump, SpeedPooler);
        m_poolerDictionnary.Add(InfinitePlatformType.Fragile, WeekPooler);
        m_poolerDictionnary.Add(InfinitePlatformType.Moving, MovingPooler);

        _screenSizeViewPort = Camera.main.ScreenToViewportPoint(new Vector3(Screen.width, Screen.height, 0));
        _screenSizeWorld = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        m_initialY = Camera.main.transform.position.y;
        m_nextBonusIn = 15;
        ResetFutureCoinIndex();
    }

    /// <summary>
    /// Collects the types unlocked at this level and primes each countdown. A missing or
    /// non-positive Frequency entry for the level gives int.MaxValue, so in practice that type is
    /// never due.
    /// </summary>
    void InitPlatformData(int level)
    {
        _totalPlatformPickWeight = 0;

        foreach (var platformData in PlatformDatas)
        {
            if (platformData.AvailableAtLevel > level)
                continue;

            AvailablePlatformDatas.Add(platformData);
            _totalPlatformPickWeight += platformData.Weight;
            // With Frequency[level] = 3, the countdown starts at 3. Every spawn decrements it
            // after the type check, so the type appears at indices 3, 6, 9 and so on.
            platformData.nextIn = platformData.Frequency.Count > level && platformData.Frequency[level] > 0 ? platformData.Frequency[level] : int.MaxValue;
        }
    }

    /// <summary>
    /// Spawns the first 20 platforms from index 0 upward, then lays 11 milestone labels every 100
    /// units above the first platform, reading 0 to 1000; only the last one shows its line.
    /// </summary>
    public void InitBoard(int level)
    {
        // Must run before spawning, because the platform choice reads AvailablePlatformDatas and
        // its countdowns.
        InitPlatformData(level);
        m_nextMeteorIn = 15;

        for (int currentIndex = 0; currentIndex < StartPlatformCount; currentIndex++)
        {
            SpawnNewPlatform(currentIndex);
        }

        int end = 10;
        for (int i = 0; i <= end; i++)
        {
            GameObject t_milestone = Instantiate(MilestonePrefab);
            t_milestone.name = "MileStone " + i;
            t_milestone.transform.SetParent(MilestonesCanvas.transform, false);
            float posY = HeadPlatformPos.y + (i * 100);
            t_milestone.transform.position = new Vector3(t_milestone.transform.position.x, posY);
            t_milestone.GetComponentInChildren<Text>().text = (i * 100).ToString();
            t_milestone.transform.Find("pnl_line").gameObject.SetActive(i == end);
        }
    }

    /// <summary>
    /// Used when a platform leaves the screen: continues the stack one index above the most recent
    /// platform.
    /// </summary>
    public void SpawnNewPlatform()
    {
        SpawnNewPlatform(_currentPlatformIndex + 1);
    }

    /// <summary>
    /// Level height in world units: 75 plus 15 per level, so level 2 gives 105.
    /// </summary>
    public float LevelLenght()
    {
        int t_level = CommonMiniGameHandler.Instance.Level;
        return 75 + t_level * 15;
    }

    /// <summary>
    /// Places one goal at x 0 at the level's height, above the last platform slot, since
    /// SpawnNewPlatform stops at LevelLenght - 1.
    /// </summary>
    public void SpawnGoal()
    {
        int t_level = CommonMiniGameHandler.Instance.Level;
        float t_end = LevelLenght();

        GameObject goal = Instantiate(GoalPrefab);
        goal.name = "InfiniteJumpGoal";

        Vector3 t_position = new Vector3(0, t_end, -1);
        goal.transform.position = t_position;
    }
    /// <summary>
    /// Drops a start object at the camera height unless the pet has passed 98% of the level.
    /// </summary>
    public void SpawnNewStart()
    {
        if(InfiniteJumpGameHandler.Instance.GetLevelCompletion() > 0.98f)
        {
            return;
        }
        GameObject start = Instantiate(StartPrefab);
        start.name = "InfiniteJumpStart";

        Vector3 t_position = new Vector3(0, Camera.main.transform.position.y, -1);
        InfiniteJumpBoardObject jumpboard = start.GetComponent<InfiniteJumpBoardObject>();
        jumpboard.SmoothCam = SmoothCam;
        start.transform.position = t_position;
        
    }
    /// <summary>
    /// Height of slot i, where the spacing grows by 1% of a unit per level. At level 10, slot 0 is
    /// 1.1 above the initial camera height and slot 4 is 5.5 above it.
    /// </summary>
    float GetYFromIndex(int i, int level)
    {
        return (i + 1) * (1 + level / 100f) + m_initialY;
    }

    
    /// <summary>
    /// Places the platform for one slot, then advances every countdown. Nothing spawns once a slot
    /// reaches LevelLenght - 1, so the stack ends under the goal.
    /// </summary>
    void SpawnNewPlatform(int currentIndex)
    {
        int level = CommonMiniGameHandler.Instance.Level;

        bool first = currentIndex == 0;
        float posY = GetYFromIndex(currentIndex, level);
        float nextY = GetYFromIndex(currentIndex + 1, level);


        if(posY >= LevelLenght() - 1)
        {
            return;
        }

        InfinitePlatformType platformType = InfinitePlatformType.Normal;

        // Slot 0, and any slot whose next slot lies within 2 units of the level end, stay Normal.
        // Otherwise the first due type in list order wins, and any other due types stay at zero or
        // below for later slots.
        if (currentIndex > 0 && nextY < LevelLenght() - 2)
        {
            foreach (var platformData in AvailablePlatformDatas)
            {
                if (platformData.nextIn <= 0)
                {
                    platformType = platformData.Type;
                    platformData.nextIn = platformData.Frequency[CommonMiniGameHandler.Instance.Level];
                    break;
                }
            }
        }

        GameObject platform = m_poolerDictionnary[platformType].GetPooledObject();
        platform.name = "InfiniteJumpPlatform " + currentIndex;
        platform.transform.localScale = new Vector3(1, 1, 1);

        BoxCollider2D boxCollider = platform.GetComponent<BoxCollider2D>();
        // The first platform is centred; the others get a random x that keeps one collider width
        // between the platform centre and each screen edge. For example, half-width 3 and collider
        // width 1.2 give x in [-1.8, 1.8].
        float minX = first ? 0 : -_screenSizeWorld.x + boxCollider.size.x;
        float maxX = first ? 0 : _screenSizeWorld.x - boxCollider.size.x;
        Vector3 t_position = new Vector3(UnityEngine.Random.Range(minX, maxX), posY, -1);
        
        platform.transform.position = t_position;
        InfiniteJumpBoardObject t_jumpboard = platform.GetComponent<InfiniteJumpBoardObject>();
        t_jumpboard.SmoothCam = SmoothCam;

        // Recycling hook: when this platform scrolls away, the pet's DeadY is set to its height,
        // it is deactivated, and one new platform is added at the top, so the stack keeps moving
        // upward.
        t_jumpboard.OnObjectDisappear = (go) => 
        {
            InfiniteJumpPet.Instance.DeadY = go.transform.position.y;
            go.SetActive(false);
            SpawnNewPlatform();
        };

        InfiniteJumpPlatform jumpPlatform = platform.GetComponent<InfiniteJumpPlatform>();

        // Every unlocked type counts down once per spawned platform, including the type just
        // chosen, which has already been reset above.
        foreach (var platformData in AvailablePlatformDatas)
        {
            platformData.nextIn--;
        }

        if (platformType == InfinitePlatformType.Normal)
            _lastNormalIndex = currentIndex;

        jumpPlatform.Type = platformType;

        platform.SetActive(true);

        // Must be set before the spawn helpers below, which read _currentPlatform.
        _currentPlatformIndex = currentIndex;
        _currentPlatform = platform;
        if (first)
        {
            HeadPlatformPos = t_position;
        }

        CheckInstanciateCoins();
        TrySpawnBonus();
        TrySpawnMeteor();
    }

    void OnDrawGizmos()
    {
        if (_boundsTest.Equals(new Bounds()))
        {
            return;
        }
        Gizmos.DrawWireCube(_boundsTest.center, _boundsTest.size);
    }

    /// <summary>
    /// Keeps the manager's y on the camera's y, with x and z at 0.
    /// </summary>
    void LateUpdate()
    {
        Vector3 pos = SmoothCam.transform.position;
        transform.position = new Vector3(0, pos.y, 0);
    }

    void Update()
    {
    }

    /// <summary>
    /// Outside versus mode, adds two coins at every fifth platform index (5, 10, 15 and so on).
    /// </summary>
    void CheckInstanciateCoins()
    {
        if (InfiniteJumpGameHandler.Instance.VersusMode)
            return;

        if (_currentPlatformIndex >= _futureCoinIndex)
        {
            ResetFutureCoinIndex();

            int randomCoinCount = 2;
            Bounds spriteBounds = CoinPrefab.GetComponent<SpriteRenderer>().bounds;

            Bounds randomBounds;
            // Tries up to 128 random rectangles above the platform until one touches no 2D
            // collider; if all of them overlap, an error is logged and the coins still spawn.
            int iterations = 128;
            do
            {
                randomBounds = GetRandomCoinBounds(spriteBounds, randomCoinCount);
                iterations--;
            } while (CheckOverlap(randomBounds) && iterations > 0);

            _boundsTest = randomBounds;

            if (iterations == 0)
            {
                Debug.LogError("No place found for coin spawn !");
            }

            for (int i = 0; i < randomCoinCount; i++)
            {
                var o = GameObject.Instantiate(CoinPrefab);
                var jump = o.GetComponent<InfiniteJumpBoardObject>();
                jump.SmoothCam = SmoothCam;

                // Coins only deactivate when they scroll away; they do not trigger a new platform.
                jump.OnObjectDisappear = (go) => 
                {
                    go.SetActive(false);
                };
                // The pair sits 0.25 above the current platform, at x offsets +0.1 and -0.1 for i
                // = 0 and 1.
                o.transform.position = _currentPlatform.transform.position + (Vector3.up * 0.25f) + new Vector3((0.5f - i) * 0.2f, 0, 0);
            }
        }
    }

    void ResetFutureCoinIndex()
    {
        _futureCoinIndex += 5;
    }

    /// <summary>
    /// Draws bonuses from a bag, so each prefab is handed out at most once per refill. In versus
    /// mode, magnet and coin bonuses are left out of the bag.
    /// </summary>
    void TrySpawnBonus()
    {
        --m_nextBonusIn;
        if (m_nextBonusIn <= 0)
        {
            m_nextBonusIn = StartPlatformCount;

            if (BonusToSpawn == null || BonusToSpawn.Count == 0)
            {
                BonusToSpawn = new List<GameObject>();
                BonusToSpawn.AddRange(BonusObject);

                if (InfiniteJumpGameHandler.Instance.VersusMode)
                {
                    for (int i = BonusToSpawn.Count - 1; i >= 0; --i)
                    {
                        GameObject t_go = BonusToSpawn[i];
                        if(t_go.GetComponentInChildren<InfiniteJumpBonus>().Type == InfiniteJumpBonusType.AIMANT || t_go.GetComponentInChildren<InfiniteJumpBonus>().Type == InfiniteJumpBonusType.COIN)
                        {
                            BonusToSpawn.Remove(t_go);
                        }
                    }
                }
            }
            // Random.value times the count, truncated, selects the index; for example, value 0.6
            // with 3 left gives index 1.
            int bonusID = (int)(UnityEngine.Random.value * BonusToSpawn.Count);
            var o = GameObject.Instantiate(BonusToSpawn[bonusID]);
            o.transform.position = _currentPlatform.transform.position + (Vector3.up * 0.5f);
            BonusToSpawn.RemoveAt(bonusID);
        }
    }

    /// <summary>
    /// Places a meteor at the current platform's height with x within ±45% of the half-width, for
    /// example ±1.35 for half-width 3.
    /// </summary>
    void TrySpawnMeteor()
    {
        --m_nextMeteorIn;
        if (m_nextMeteorIn <= 0)
        {
            m_nextMeteorIn = MeteorFrequency[CommonMiniGameHandler.Instance.Level];

            var o = GameObject.Instantiate(MeteorPrefab);
            Vector3 pos = _currentPlatform.transform.position;
            pos.x = (UnityEngine.Random.value - 0.5f) * _screenSizeWorld.x * 0.9f;
            o.transform.position = pos;

            var bo = o.GetComponent<InfiniteJumpBoardObject>();
            bo.SmoothCam = SmoothCam;
            // Moves with a probability of about level / 20, for example 45% at level 9.
            bo.Moving = UnityEngine.Random.value > (1 - CommonMiniGameHandler.Instance.Level / 20f);
        }
    }

    /// <summary>
    /// Candidate coin area: a random x across the screen width and a y between 1 unit and one
    /// screen-height value above the platform, sized as randomCoinCount sprites stacked vertically.
    /// </summary>
    Bounds GetRandomCoinBounds(Bounds spriteBounds, int randomCoinCount)
    {
        float randomHeight = _currentPlatform.transform.position.y;

        Vector3 pos = new Vector3(UnityEngine.Random.Range(-_screenSizeWorld.x, _screenSizeWorld.x)
            , UnityEngine.Random.Range(randomHeight + 1, randomHeight + _screenSizeWorld.y), -1);
        Bounds randomBounds = new Bounds(pos,
            new Vector3(spriteBounds.size.x, spriteBounds.size.y * randomCoinCount));

        return randomBounds;
    }

    /// <summary>
    /// True when any 2D collider touches the rectangle; the returned Collider2D converts to bool
    /// through Unity's object null check.
    /// </summary>
    bool CheckOverlap(Bounds bounds)
    {
        Vector2 topLeft = new Vector2(bounds.min.x, bounds.max.y);
        Vector2 bottomRight = new Vector2(bounds.max.x, bounds.min.y);

        Collider2D overlapCollider = Physics2D.OverlapArea(topLeft, bottomRight);

        return overlapCollider;
    }
}

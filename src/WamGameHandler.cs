/*
 * Runs a whack-a-mole round as a singleton with a 60-second timer, three lives, and score and
 * coins kept in CommonMiniGameHandler. Start builds the level table, and StartGame must come after
 * it to pick a level and reset the timer and lives. Update then counts down and asks the board for
 * a mole whenever the spawn countdown drops below zero. Moles call back into the Kill methods and
 * MissMole, which change score and lives and end the game when lives run out; the timer running
 * out ends it as a win, after which OnGameOver records completion and shows the end panel.
 */
using Pelnerix.OMG.Audio;
using System;
using System.Collections;
using Assets.Scripts.game.miniGames.WhacAMole;
using UnityEngine;

public class WamGameHandler : MonoBehaviour, IMiniGameHandler
{
    public GameObject CoinPrefab;
    private const float TimerBase = 60f;
    private const int LifeBase = 3;
    private const int KillScoreNormal = 10;
    private const int KillScoreShield = 50;
    private const int KillScoreSpeed = 100;
    public static WamGameHandler Instance;
    public WamBoard Board;
    public GameObject Flash;
    public EndGameRoot EndPanel;
    [Header("FX")]
    public GameObject FXMoleHitted;
    [Header("Versus")]
    public bool VersusMode;
    [HideInInspector]
    public float Timer = TimerBase;
    [HideInInspector]
    public int Life = LifeBase;
    [HideInInspector]
    public Level CurrentLevel;
    private Level[] _levels;
    /// <summary>
    /// Starts at 1 and rises once per spawn; it picks the gap length below.
    /// </summary>
    private int m_moleSpawned = 1;
    /// <summary>
    /// Spawns left before the next bomb, shield or speed mole; all start at 0, so the first
    /// eligible spawn gets the special type.
    /// </summary>
    private int m_nextBombIn;
    private int m_nextShieldIn;
    private int m_nextSpeedIn;
    private float m_spawnRate = 15f;
    private WamBoardState m_state;
    private int m_moleKilledCount;
    /// <summary>
    /// Seconds of grace after a missed mole, during which further misses and bombs cost nothing.
    /// </summary>
    private float m_lastLifeLooses = -1f;
    private bool m_fullPrecision = true;

    /// <summary>
    /// A second handler destroys itself, so Instance keeps the first.
    /// </summary>
    private void Awake()
    {
        m_moleKilledCount = 0;
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }

    private void Start()
    {
        gameObject.AddComponent<WamInputManager>();
        m_state = WamBoardState.MOLE_In;
        // The first mole comes three seconds after play starts.
        m_spawnRate = 3f;
        // The entry index is the level number; versus play always uses the last entry.
        _levels = new[]
        {
            new Level(Board, new Vector3(1.2f, 0.2f, 3f), 2f, 2f, 0f, 0f, 0f),
            new Level(Board, new Vector3(1.2f, 0.2f, 3f), 2f, 2f, 10f, 0f, 0f),
            new Level(Board, new Vector3(1.2f, 0.2f, 3f), 2f, 2f, 9f, 10f, 0f),
            new Level(Board, new Vector3(1.2f, 0.2f, 3f), 2f, 2f, 8f, 9f, 0f),
            new Level(Board, new Vector3(1.2f, 0.2f, 3f), 2f, 2f, 7f, 8f, 10f),
            new Level(Board, new Vector3(1.3f, 0.2f, 4f), 2f, 1f, 7f, 7f, 9f),
            new Level(Board, new Vector3(1.3f, 0.2f, 4f), 2f, 1f, 6f, 6f, 8f),
            new Level(Board, new Vector3(1.3f, 0.15f, 4f), 2f, 2f, 5f, 5f, 7f),
            new Level(Board, new Vector3(1.3f, 0.1f, 4f), 2f, 2f, 5f, 4f, 6f),
            new Level(Board, new Vector3(1.4f, 0.1f, 5f), 2.4f, 1f, 4f, 4f, 5f),
            new Level(Board, new Vector3(3.4f, 0.15f, 5f), 4.4f, 1f, 4f, 8f, 8f)
        };
    }

    private void Update()
    {
        if (!CommonMiniGameHandler.Instance.GameStarted)
            return;
        if (IsGameOver())
            return;
        m_lastLifeLooses -= Time.deltaTime;
        Timer -= Time.deltaTime;
        WamUiController.Instance.UpdateTime(Timer);
        if (Timer <= 0f)
            CommonMiniGameHandler.Instance.OnGameOver(true);
        m_spawnRate -= Time.deltaTime;
        // In versus, when no hole reports a hittable mole, the wait is cut short and a mole spawns
        // this frame.
        if (VersusMode && m_spawnRate > 0.4f)
        {
            var anyHittable = false;
            foreach (var hole in Board.Holes)
            {
                if (hole.IsHittable())
                    anyHittable = true;
            }
            if (!anyHittable)
                m_spawnRate = -1f;
        }
        if (m_spawnRate < 0.0)
        {
            // Example with SpawnTime (1.2, 0.2, 3): after spawns number 3, 6 and 9 the next wait
            // is 1.2 seconds, after every other spawn 0.2.
            m_spawnRate = m_moleSpawned % CurrentLevel.SpawnTime.z == 0f ? CurrentLevel.SpawnTime.x : CurrentLevel.SpawnTime.y;
            MoleType type = MoleType.Normal;
            // Bombs win over shields and shields over speed; a type blocked this way keeps its
            // counter at or below 0 and comes on the next spawn.
            if (CurrentLevel.BombNumber > 0.0 && m_nextBombIn <= 0)
            {
                type = MoleType.Bomb;
                m_nextBombIn = (int)CurrentLevel.BombNumber;
            }
            if (type == MoleType.Normal && CurrentLevel.ShieldNumber > 0.0 && m_nextShieldIn <= 0)
            {
                type = MoleType.Shield;
                m_nextShieldIn = (int)CurrentLevel.ShieldNumber;
            }
            if (type == MoleType.Normal && CurrentLevel.SpeedNumber > 0.0 && m_nextSpeedIn <= 0)
            {
                m_nextSpeedIn = (int)CurrentLevel.SpeedNumber;
                type = MoleType.Speed;
            }
            var outDuration = CurrentLevel.OutDuration;
            if (type == MoleType.Bomb)
                outDuration = 1f;
            Board.SpawnMole(type, outDuration);
            m_moleSpawned++;
            // Every counter falls on each spawn, so with BombNumber 4 a bomb comes on every fourth
            // spawn.
            m_nextBombIn--;
            m_nextShieldIn--;
            m_nextSpeedIn--;
        }
    }

    public void KillNormal(Vector3 position)
    {
        // Coins are counted before the game-over check, so a kill after the end can still pay a
        // coin.
        GiveCoin(position);
        if (IsGameOver())
            return;
        CommonMiniGameHandler.Instance.Score += KillScoreNormal;
        WamUiController.Instance.UpdateScore();
        if (AchievementManager.Instance != null)
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Score, KillScoreNormal);
    }

    public void KillShield(Vector3 position)
    {
        GiveCoin(position);
        if (IsGameOver())
            return;
        CommonMiniGameHandler.Instance.Score += KillScoreShield;
        WamUiController.Instance.UpdateScore();
        if (!(AchievementManager.Instance != null))
            return;
        AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Score, KillScoreShield);
        AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.WhacAMoleKillShielded, 1);
    }

    public void KillSpeed(Vector3 position)
    {
        GiveCoin(position);
        if (IsGameOver())
            return;
        CommonMiniGameHandler.Instance.Score += KillScoreSpeed;
        WamUiController.Instance.UpdateScore();
        if (!(AchievementManager.Instance != null))
            return;
        AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Score, KillScoreSpeed);
        AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.WhacAMoleKillSpeed, 1);
    }

    private void GiveCoin(Vector3 position)
    {
        if (VersusMode)
            return;
        ++m_moleKilledCount;
        // One coin per three kills, and none in versus.
        if (m_moleKilledCount % 3 != 0)
            return;
        AudioManager.Play("event:/GAME/Wacamole/GAM_Wacamole_Coin");
        Instantiate(CoinPrefab, position + Vector3.up, Quaternion.identity);
        ++CommonMiniGameHandler.Instance.Coins;
    }

    public void KillBomb()
    {
        // Bombs respect the miss grace period but do not start one.
        if (IsGameOver() || m_lastLifeLooses > 0.0)
            return;
        Life = Mathf.Max(0, Life - 1);
        // Score is floored at 0.
        CommonMiniGameHandler.Instance.Score = Math.Max(CommonMiniGameHandler.Instance.Score - 10f, 0.0f);
        WamUiController.Instance.UpdateScore();
        WamUiController.Instance.UpdateLife(Life);
        if (Life > 0)
            return;
        CommonMiniGameHandler.Instance.OnGameOver(false);
    }

    public void MissHit()
    {
        m_fullPrecision = false;
    }

    public void MissMole(Vector3 position)
    {
        if (IsGameOver() || m_lastLifeLooses > 0.0)
            return;
        m_fullPrecision = false;
        // Starts the two-second grace period.
        m_lastLifeLooses = 2f;
        Life = Mathf.Max(0, Life - 1);
        CommonMiniGameHandler.Instance.Score = Math.Max(CommonMiniGameHandler.Instance.Score - 10f, 0.0f);
        WamUiController.Instance.UpdateScore();
        WamUiController.Instance.UpdateLife(Life);
        if (Life <= 0)
            CommonMiniGameHandler.Instance.OnGameOver(false);
        Instantiate(FXMoleHitted, position, Quaternion.identity);
        AudioManager.Play("event:/GAME/Wacamole/GAM_Wacamole_Explosion");
        StartCoroutine(FlashScreenCoroutine());
    }

    public IEnumerator OnGameOver(bool win)
    {
        if (m_fullPrecision && AchievementManager.Instance != null)
            AchievementManager.Instance.SetAchievementValue(AchievementEvent.WhacAMoleAccuracy, 1);
        Timer = Mathf.Clamp(Timer, 0f, TimerBase);
        // Example: ending with 15 seconds left gives 1 - 15/60 = 0.75; versus always reports 0.5.
        CommonMiniGameHandler.Instance.LevelCompletion = VersusMode ? 0.5f : 1f - Timer / TimerBase;
        yield return new WaitForSeconds(3f);
        CommonMiniGameHandler.Instance.MainCanvas.gameObject.SetActive(false);
        // Victory only if the clock ran out rather than the lives.
        EndPanel.SetVictory(Timer <= 0.0);
        EndPanel.gameObject.SetActive(true);
    }

    public void Restart()
    {
        // A restarted round goes on with one life.
        Life = 1;
        WamUiController.Instance.UpdateLife(Life);
        CommonMiniGameHandler.Instance.MainCanvas.gameObject.SetActive(true);
        EndPanel.gameObject.SetActive(false);
    }

    public void Clean()
    {
    }

    public void StartGame(int level)
    {
        // Versus is also assumed when no GameHandler exists.
        VersusMode = GameHandler.Instance == null || GameHandler.Instance.MiniGameVersusInfo != null;
        if (VersusMode)
            level = _levels.Length - 1;
        if (level < 0 || level >= _levels.Length)
            throw new ArgumentException("Bad level " + level);
        CurrentLevel = _levels[level];
        Board.Initialize();
        Timer = TimerBase;
        Life = LifeBase;
    }

    public bool IsGameOver()
    {
        // Over once either the clock or the lives reach zero.
        if (Timer > 0.0)
            return Life <= 0;
        return true;
    }

    public void FlashScreen()
    {
        StartCoroutine(FlashScreenCoroutine());
    }

    private IEnumerator FlashScreenCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
    }
}

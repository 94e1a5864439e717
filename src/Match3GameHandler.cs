/*
 * Runs the rules of one match-3 round. It sets the move budget and the colour targets from the
 * mini-game level, then checks each frame whether the round has ended. In normal mode the round
 * ends when moves run out, and it is won only if every colour target is met; in versus mode it
 * ends when a 60-second timer runs out. Pieces report each accepted swap through OnMove, and
 * Match3Piece.Moving is checked so a round never ends in the middle of an animation. Score and
 * coins go to the shared CommonMiniGameHandler, and the OnGameOver coroutine writes the final
 * completion value there.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Match3GameHandler : MonoBehaviour, IMiniGameHandler
{
    /// <summary>
    /// Single instance: Awake destroys any later copy, so pieces and the UI can reach this handler
    /// statically.
    /// </summary>
    public static Match3GameHandler Instance;

    public GameObject CoinPrefab;
    public GameObject ScorePrefab;

    [Header("MoveCount")]
    public GameObject MoveCountRoot;
    public Text MoveCountText;

    /// <summary>
    /// Moves remaining: starts at 15 plus the level and drops by one for each accepted swap.
    /// </summary>
    private float _moveCountLeft;
    public Match3UI UIRoot;

    private const float InitMoveCount = 15f;
    private bool _gameOver;

    [HideInInspector]
    public int Combo = 1;

    [Header("Versus")]
    public VersusUIRoot VersusRoot;
    public GameObject NormalModeRoot;
    public GameObject ImageBG;

    //timer
    private float VersusModeTimer = 60.0f;

    public bool VersusMode = false;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        // Level 0 is used when no GameHandler exists. For example, level 2 gives 17 moves and a
        // target of 20 pieces per colour.
        int level = GameHandler.Instance != null ? GameHandler.Instance.MiniGameLevel : 0;
            // All mode roots stay hidden until Update sees that the game has started.
            VersusRoot.gameObject.SetActive(false);
            ImageBG.gameObject.SetActive(false);
            NormalModeRoot.SetActive(false);

        _moveCountLeft = InitMoveCount + level;
        UIRoot.Initialise(level*5+10);
    }

    private void Update()
    {
        if (!CommonMiniGameHandler.Instance.GameStarted || CommonMiniGameHandler.Instance.IsGameOver())
            return;

        VersusRoot.gameObject.SetActive(VersusMode);
        NormalModeRoot.SetActive(!VersusMode);
        ImageBG.gameObject.SetActive(true);
        if (VersusMode)
        {
            VersusModeTimer -= Time.deltaTime;
            // The round ends only once no piece is moving, so a swap still in progress can finish.
            if (VersusModeTimer < 0 && !Match3Piece.Moving)
            {
                CommonMiniGameHandler.Instance.OnGameOver(true);
            }
            VersusModeTimer = Mathf.Max(VersusModeTimer, 0);
            TimeSpan t = TimeSpan.FromSeconds(VersusModeTimer);
            // TimeSpan.Seconds is only the seconds part, so 60.0 shows as 00 and 59.5 shows as 59.
            VersusRoot.VersusTimerLabel.text = string.Format("{0:D2}", t.Seconds);
        }
        else
        {
            MoveCountText.text = _moveCountLeft.ToString();
            if (!Match3Piece.Moving && _moveCountLeft <= 0)
            {
                // A win needs every colour target met; a completion of 0.56, for example, loses.
                var win = UIRoot.GetLevelCompletion() >= 1f ;
                CommonMiniGameHandler.Instance.OnGameOver(win);
            }
        }
    }

    public void OnMove()
    {
        _moveCountLeft--;
    }

    private float GetGaugeValue()
    {
        return _moveCountLeft / InitMoveCount;
    }

    //factor 0 - 1 for monster
    public float GetMonsterDropFactor()
    {
        // The gauge is moves left divided by 15. At half or above there are no monsters; with 3
        // moves left the gauge is 0.2 and the factor is (0.5-0.2)/0.5 = 0.6; at 0 moves the factor
        // is 1.
        if (GetGaugeValue() >= 0.5f)
            return 0;
        return (0.5f - GetGaugeValue()) / 0.5f;
    }

    public void AddTime(float sec)
    {
    }

    public void AddScore(Vector3 position, int score)
    {
        int scoreToAdd = score;
        CommonMiniGameHandler.Instance.Score += scoreToAdd;

        // A temporary object placed in front at z = -9 and destroyed after two seconds.
        GameObject scoreObject = new GameObject();
        scoreObject.transform.localPosition = new Vector3(position.x, position.y, -9);

        if (AchievementManager.Instance != null)
        {
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Score, scoreToAdd);
        }

        Destroy(scoreObject, 2f);
    }

    public void OnCoinGain(Vector3 position)
    {
        if (Instance.VersusMode)
            return;
        GameObject coinObject = new GameObject();
        coinObject.transform.localPosition = new Vector3(position.x, position.y);

        GameObject coin = Instantiate(CoinPrefab, position, Quaternion.identity);
        coin.transform.SetParent(coinObject.transform);

        // The coin is parented under the holder at the touch position and shrunk to a tenth of its
        // prefab scale.
        coin.transform.localScale *= 0.1f;

        CommonMiniGameHandler.Instance.Coins++;
    }

    /** IMiniGameHandler **/
    public IEnumerator OnGameOver(bool win)
    {
        // Set first so IsGameOver reports true while this coroutine is still waiting.
        _gameOver = true;

        // WaitForGameEnd polls every 0.1 s until pieces stop, then adds 3 s; one more second
        // follows in either case.
        if (Match3Piece.Moving)
        {
            yield return StartCoroutine(WaitForGameEnd(win));
        }

        yield return new WaitForSeconds(1f);

        // Versus rounds always report half completion.
        CommonMiniGameHandler.Instance.LevelCompletion = VersusMode ? 0.5f : UIRoot.GetLevelCompletion();
        yield return null;
    }

    public void Restart()
    {
        _gameOver = false;
        // Restart grants a fixed 3 moves, not 15 plus the level.
        _moveCountLeft = 3;
    }
    public void Clean()
    {
    }

    public void StartGame(int level)
    {
        // Versus mode is on when the global handler carries versus info, and off when there is no
        // GameHandler.
        VersusMode = GameHandler.Instance != null ? GameHandler.Instance.MiniGameVersusInfo != null : false;
        Match3Board.Instance.SetWallsRate(level);
    }

    public bool IsGameOver()
    {
        return _gameOver;
    }

    private IEnumerator WaitForGameEnd(bool win)
    {
        while (Match3Piece.Moving)
            yield return new WaitForSeconds(0.1f);

        yield return new WaitForSeconds(3f);
    }
}

/*
 * Builds an arkanoid board from plain GameObjects at StartGame (walls, racket, bricks, ball), then
 * each Update moves the racket, ticks the magnet, serves on tap and updates the labels while
 * CommonMiniGameHandler reports the game started. Bricks and the ball report back through
 * OnBlocHit and OnBallFall, which change score, coins and the brick list and call
 * CommonMiniGameHandler.OnGameOver, which in turn calls this handler's OnGameOver. Restart and
 * Clean manage the ball between rounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelnerix.OMG.Audio;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Runs an arkanoid round: lays the bricks by level between three walls, moves the racket
/// toward a held finger (or mouse), serves the ball on a tap, removes and scores the bricks the
/// ball strikes (more with a combo of strikes between two racket hits), and now and then drops a
/// magnet that makes the ball stick to the racket until the next tap. Lost when the last ball
/// falls, won when no brick is left; versus: 60 s.
/// </summary>
public class ArkanoidGameHandler : MonoBehaviour, IMiniGameHandler
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static ArkanoidGameHandler Instance;

    public int Columns = 6;
    public float BlocWidth = 0.8f;
    public float BlocHeight = 0.4f;
    public float RacketWidth = 1.5f;
    public float RacketSpeed = 10f;
    public float MagnetDropChance = 0.1f;

    [Header("UI")]
    public Text ScoreLabel;
    public Text BlocsLabel;

    [Header("Versus")]
    public VersusUIRoot VersusRoot;
    public bool VersusMode;

    [HideInInspector]
    public int BallsCount;
    [HideInInspector]
    public bool BallLaunched;
    [HideInInspector]
    public bool SlowMode;
    [HideInInspector]
    public int Combo;

    private const int ScorePerBloc = 10;
    private const float MagnetDuration = 10f;
    private const float MagnetFallSpeed = 2f;
    private const float VersusDuration = 60f;

    private readonly List<ArkanoidBloc> _blocs = new List<ArkanoidBloc>();
    private GameObject _racket;
    private ArkanoidBall _ball;
    private GameObject _magnetDrop;
    /// <summary>
    /// Magnet bonus seconds left; zero or below means no magnet, and it keeps counting down every
    /// frame.
    /// </summary>
    private float _magnetTime = -1f;
    private bool _gameOver;
    private int _blocCount;
    /// <summary>
    /// Versus countdown in seconds, from 60 down to 0.
    /// </summary>
    private float _versusTimer = VersusDuration;
    private Vector3 _screenSize;

    private void Awake()
    {
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Update()
    {
        // Nothing moves before the shared handler starts the game or after this round ends.
        if(!CommonMiniGameHandler.Instance.GameStarted || _gameOver)
        {
            return;
        }

        float dt = Time.deltaTime;
        MoveRacket(dt);
        _magnetTime -= dt;
        UpdateMagnetDrop(dt);

        // Before the serve the ball follows the racket 0.4 above it; a ball stuck by the magnet
        // stays where it is, and in both cases a tap serves it.
        if(_ball != null && (!BallLaunched || _ball.StuckToRacket))
        {
            if(!BallLaunched)
            {
                _ball.transform.position = _racket.transform.position + Vector3.up * 0.4f;
            }

            if(MenkoiUtils.IsTapping())
            {
                Serve();
            }
        }

        ScoreLabel.text = ((long) CommonMiniGameHandler.Instance.Score).ToString();
        BlocsLabel.text = _blocs.Count + " / " + _blocCount;

        if(VersusMode)
        {
            // The label shows only the seconds part of the time left, two digits; at 0 the round
            // ends as a win.
            _versusTimer = Mathf.Max(0f, _versusTimer - dt);
            VersusRoot.VersusTimerLabel.text = string.Format("{0:D2}", TimeSpan.FromSeconds(_versusTimer).Seconds);
            if(_versusTimer <= 0f)
            {
                CommonMiniGameHandler.Instance.OnGameOver(true);
            }
        }
    }

    private void MoveRacket(float dt)
    {
        Vector3 screenPoint;
        // The first touch wins over the mouse; with neither held the racket stays still.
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

        float targetX = Camera.main.ScreenToWorldPoint(screenPoint).x;
        Vector3 position = _racket.transform.position;
        float limit = _screenSize.x - RacketWidth / 2f;
        // The racket moves at most RacketSpeed*dt toward the finger, e.g. 10 * 0.02 = 0.2 per
        // frame, and its centre is kept within the screen half-width minus half the racket, e.g. 3
        // - 0.75 = 2.25.
        position.x = Mathf.Clamp(position.x + Mathf.Clamp(targetX - position.x, -RacketSpeed * dt, RacketSpeed * dt), -limit, limit);
        _racket.transform.position = position;
    }

    private void Serve()
    {
        if(!BallLaunched)
        {
            // The first serve resets the ball speed and goes up with a random sideways part of up
            // to half the upward one, normalized; a stuck ball is sent straight up.
            ArkanoidBall.ResetSpeed();
            BallLaunched = true;
            _ball.Launch(new Vector2(Random.Range(-0.5f, 0.5f), 1f).normalized);
        }
        else
        {
            _ball.Launch(Vector2.up);
        }
    }

    public bool HasActiveBonus(ArkanoidBonusType type)
    {
        // Only the magnet bonus exists here, active while its time is positive.
        return type == ArkanoidBonusType.Magnet && _magnetTime > 0f;
    }

    public void OnBlocHit(ArkanoidBloc bloc)
    {
        // A brick still holding life points is not scored, so a two-strike brick counts only on
        // the strike that empties it.
        if(_gameOver || bloc.LifePoint > 0)
        {
            return;
        }

        AudioManager.Play("event:/GAME/Arcanoid/GAM_Arcanoid_BlocDestroy");
        Combo++;
        // Each brick scores 10 times the combo, e.g. the third brick of a combo scores 30.
        int score = ScorePerBloc * Combo;
        CommonMiniGameHandler.Instance.Score += score;
        if(AchievementManager.Instance != null)
        {
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Score, score);
        }

        _blocs.Remove(bloc);
        // Outside versus, every third brick broken gives one coin.
        if(!VersusMode && (_blocCount - _blocs.Count) % 3 == 0)
        {
            CommonMiniGameHandler.Instance.Coins++;
        }

        // At most one magnet falls at a time, never in versus.
        if(!VersusMode && _magnetDrop == null && Random.value < MagnetDropChance)
        {
            _magnetDrop = CreateBox("ArkanoidMagnet", bloc.transform.position, new Vector2(0.4f, 0.4f));
        }

        Destroy(bloc.gameObject);
        // Removing the last brick wins the round.
        if(_blocs.Count == 0)
        {
            CommonMiniGameHandler.Instance.OnGameOver(true);
        }
    }

    /// <summary>
    /// A dropped magnet falls; caught by the racket it starts the magnet bonus.
    /// </summary>
    private void UpdateMagnetDrop(float dt)
    {
        if(_magnetDrop == null)
        {
            return;
        }

        // The drop falls 2 units a second and is caught when its box overlaps the racket's box, or
        // destroyed once below the screen bottom.
        _magnetDrop.transform.position += Vector3.down * MagnetFallSpeed * dt;
        Bounds racketBounds = _racket.GetComponent<BoxCollider2D>().bounds;
        Bounds dropBounds = _magnetDrop.GetComponent<BoxCollider2D>().bounds;
        if(racketBounds.Intersects(dropBounds))
        {
            AudioManager.Play("event:/GAME/Arcanoid/GAM_Arcanoid_Bonus");
            _magnetTime = MagnetDuration;
            Destroy(_magnetDrop);
            _magnetDrop = null;
        }
        else if(_magnetDrop.transform.position.y < -_screenSize.y - 1f)
        {
            Destroy(_magnetDrop);
            _magnetDrop = null;
        }
    }

    public void OnBallFall(ArkanoidBall ball)
    {
        BallsCount--;
        Destroy(ball.gameObject);
        if(ball == _ball)
        {
            _ball = null;
        }

        // The round is lost only when no ball is left and it is not already over.
        if(BallsCount <= 0 && !_gameOver)
        {
            CommonMiniGameHandler.Instance.OnGameOver(false);
        }
    }

    public IEnumerator OnGameOver(bool win)
    {
        _gameOver = true;
        if(_ball != null)
        {
            _ball.ActivatePhysics(false);
            _ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }

        // Completion is the share of bricks broken, e.g. 12 of 18 gives about 0.67; a win reports
        // 1 and versus always 0.5.
        float completion = _blocCount > 0 ? 1f - (float) _blocs.Count / _blocCount : 0f;
        CommonMiniGameHandler.Instance.LevelCompletion = VersusMode ? 0.5f : win ? 1f : completion;
        yield return new WaitForSeconds(1f);
    }

    public void StartGame(int level)
    {
        // Without a GameHandler, or with versus info set, the round runs in versus mode.
        VersusMode = GameHandler.Instance == null || GameHandler.Instance.MiniGameVersusInfo != null;
        VersusRoot.VersusRoot.gameObject.SetActive(VersusMode);
        // The world point of the screen's top-right corner, used as the half-width and half-height
        // of the play area.
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        BuildWalls();
        _racket = CreateBox("Racket", new Vector3(0f, -_screenSize.y + 1.5f, 0f), new Vector2(RacketWidth, 0.3f));
        LayBlocs(level);
        SpawnBall();
    }

    /// <summary>
    /// 3 rows at level 0, one more every two levels, at most 8; from level 5 the top two rows
    /// take two strikes.
    /// </summary>
    private void LayBlocs(int level)
    {
        // E.g. level 4 gives 3 + 2 = 5 rows, and level 10 or more gives 8.
        int rows = Mathf.Min(8, 3 + level / 2);
        float top = _screenSize.y - 2f;
        for(int row = 0; row < rows; row++)
        {
            for(int column = 0; column < Columns; column++)
            {
                // Columns are centred on x = 0, e.g. 6 columns sit at -2.5 to 2.5 brick widths;
                // rows go down from 2 below the top.
                Vector3 position = new Vector3((column - (Columns - 1) / 2f) * BlocWidth, top - row * BlocHeight, 0f);
                GameObject go = CreateBox("Bloc" + row + "_" + column, position, new Vector2(BlocWidth * 0.95f, BlocHeight * 0.9f));
                go.tag = "ArkanoidBloc";
                ArkanoidBloc bloc = go.AddComponent<ArkanoidBloc>();
                bloc.LifePoint = level >= 5 && row < 2 ? 2 : 1;
                _blocs.Add(bloc);
            }
        }

        _blocCount = _blocs.Count;
    }

    private void BuildWalls()
    {
        float width = _screenSize.x * 2f;
        float height = _screenSize.y * 2f;
        // Walls stand just outside the left, right and top edges; the bottom stays open so the
        // ball can fall.
        CreateBox("WallLeft", new Vector3(-_screenSize.x - 0.25f, 0f, 0f), new Vector2(0.5f, height)).tag = "Wall";
        CreateBox("WallRight", new Vector3(_screenSize.x + 0.25f, 0f, 0f), new Vector2(0.5f, height)).tag = "Wall";
        CreateBox("WallTop", new Vector3(0f, _screenSize.y + 0.25f, 0f), new Vector2(width + 1f, 0.5f)).tag = "Wall";
    }

    private void SpawnBall()
    {
        GameObject go = new GameObject("Ball");
        go.transform.SetParent(transform, false);
        go.transform.position = _racket.transform.position + Vector3.up * 0.4f;
        go.AddComponent<SpriteRenderer>();
        CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
        circle.radius = 0.15f;
        // The ball bounces off walls, bricks and racket without losing speed.
        circle.sharedMaterial = new PhysicsMaterial2D { bounciness = 1f, friction = 0f };
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        _ball = go.AddComponent<ArkanoidBall>();
        // The ball starts with physics off and waits on the racket until a tap serves it.
        _ball.ActivatePhysics(false);
        BallLaunched = false;
    }

    private GameObject CreateBox(string objectName, Vector3 position, Vector2 size)
    {
        GameObject go = new GameObject(objectName);
        go.transform.SetParent(transform, false);
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>().size = size;
        return go;
    }

    /// <summary>
    /// A new ball waits on the racket for the next tap.
    /// </summary>
    public void Restart()
    {
        // Combo starts again from 0 and a ball is spawned only when none is left.
        _gameOver = false;
        Combo = 0;
        if(_ball == null)
        {
            SpawnBall();
        }
    }

    public void Clean()
    {
        if(_ball != null)
        {
            Destroy(_ball.gameObject);
        }
    }

    public bool IsGameOver()
    {
        return _gameOver;
    }
}

/*
 * Keeps a Width×Height grid of SnakeCell objects centred on this object, records in each cell the
 * pieces and bonuses standing there, and drives one snake round on it. StartGame picks solo or
 * versus and the target length. Update refreshes the labels, ends the round and spawns a bonus
 * each time its timer runs out. MovePiece steps one piece a cell and keeps the grid's contents in
 * step with it. OnSnakeDead keeps the length at death, which OnGameOver turns into the completion
 * and Restart uses to respawn the snake. The _gameOver flag, set by OnGameOver and cleared by
 * StartGame and Restart, halts Update and MovePiece in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pelnerix.OMG.Audio;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Runs a snake round: the board of cells, the moves, the bonuses that appear on free cells,
/// the score and the death. The snake grows one part per bonus. Solo: the round is won when the
/// snake reaches its target length (10 + 2 per level) and lost when it dies. Versus: 60 s.
/// </summary>
public class SnakeGameHandler : MonoBehaviour, IMiniGameHandler
{
    public static SnakeGameHandler Instance;

    public int Width = 11;
    public int Height = 15;
    public float CellSize = 0.5f;
    public Snake Snake;
    public GameObject BonusPrefab;
    public float BonusSpawnDelay = 3f;

    [Header("UI")]
    public Text ScoreLabel;
    public Text LengthLabel;

    [Header("Versus")]
    public VersusUIRoot VersusRoot;
    public bool VersusMode;

    public SnakeCell[,] SnakeBoard;

    private const int ScorePerMove = 1;
    private const int ScorePerBonus = 50;
    private const float VersusDuration = 60f;

    private bool _gameOver;
    private int _targetLength;
    private float _bonusTimer;
    private float _versusTimer = VersusDuration;
    private int _partsCountBeforeDeath;

    private void Awake()
    {
        // A second handler destroys its own game object, so Instance always points at the first
        // one.
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        BuildBoard();
        // The snake waits for the round to start.
        Snake.gameObject.SetActive(false);
    }

    private void BuildBoard()
    {
        SnakeBoard = new SnakeCell[Width, Height];
        for(int x = 0; x < Width; x++)
        {
            for(int y = 0; y < Height; y++)
            {
                GameObject go = new GameObject("Cell" + x + "_" + y);
                go.transform.SetParent(transform, false);
                // Cells are centred on the handler: with Width 11 and CellSize 0.5, x = 0 sits at
                // (0 - 5) * 0.5 = -2.5 and x = 10 at +2.5; with Height 15, y runs from -3.5 to
                // +3.5.
                go.transform.position = transform.position +
                                        new Vector3((x - (Width - 1) / 2f) * CellSize, (y - (Height - 1) / 2f) * CellSize, 0f);
                SnakeCell cell = go.AddComponent<SnakeCell>();
                cell.X = x;
                cell.Y = y;
                SnakeBoard[x, y] = cell;
            }
        }
    }

    private void Update()
    {
        // Nothing runs before the common handler starts the game or after this round has ended.
        if(!CommonMiniGameHandler.Instance.GameStarted || _gameOver)
        {
            return;
        }

        ScoreLabel.text = ((long) CommonMiniGameHandler.Instance.Score).ToString();
        LengthLabel.text = Snake.SnakeParts.Count + " / " + _targetLength;

        if(VersusMode)
        {
            _versusTimer = Mathf.Max(0f, _versusTimer - Time.deltaTime);
            // Only the seconds part of the remaining time is shown, in two digits: 42.7 s gives
            // Seconds 42 and the label "42".
            VersusRoot.VersusTimerLabel.text = string.Format("{0:D2}", TimeSpan.FromSeconds(_versusTimer).Seconds);
            if(_versusTimer <= 0f)
            {
                // In versus, running out the clock counts as a win; the score is what is compared.
                CommonMiniGameHandler.Instance.OnGameOver(true);
                return;
            }
        }
        else if(Snake.SnakeParts.Count >= _targetLength)
        {
            CommonMiniGameHandler.Instance.OnGameOver(true);
            return;
        }

        // One bonus per BonusSpawnDelay: with 3 s, the timer is reset to 3 and a bonus tried every
        // 3 s, even when no cell is free.
        _bonusTimer -= Time.deltaTime;
        if(_bonusTimer <= 0f)
        {
            _bonusTimer = BonusSpawnDelay;
            SpawnBonus();
        }
    }

    /// <summary>
    /// Moves a piece one cell along its direction in the given time. The head dies on a wall
    /// unless shielded, when it comes out on the other side; parts follow it. The head meets what
    /// stands in the cell it enters.
    /// </summary>
    public void MovePiece(SnakePiece piece, float duration)
    {
        if(_gameOver || piece.Dying)
        {
            return;
        }

        SnakePart part = piece as SnakePart;
        bool head = part != null && part.SnakePartType == SnakePartType.HEAD;
        // Direction is rounded per axis, so (1, 0) steps one cell right and (0, -1) one cell down.
        int x = piece.X + Mathf.RoundToInt(piece.Direction.x);
        int y = piece.Y + Mathf.RoundToInt(piece.Direction.y);
        bool outside = x < 0 || y < 0 || x >= Width || y >= Height;
        // Only the head can die on a wall, and only when not invulnerable; body parts and a
        // shielded head wrap instead.
        if(outside && head && !Snake.IsInvulnerable())
        {
            OnSnakeDead();
            return;
        }

        bool wrapped = outside;
        // Width is added before the modulo because C# % keeps the sign: x = -1 gives (10) % 11 =
        // 10, x = 11 gives 22 % 11 = 0.
        x = (x + Width) % Width;
        y = (y + Height) % Height;

        // The piece leaves its old cell before entering the new one, so each piece is listed in
        // one cell at a time.
        SnakeBoard[piece.X, piece.Y].RemoveContaining(piece);
        SnakeCell cell = SnakeBoard[x, y];
        // Any running tween is stopped so the new move does not fight the last one; a wrapped
        // piece jumps to the far edge instead of sliding across the board.
        piece.transform.DOKill();
        if(wrapped)
        {
            piece.transform.position = cell.transform.position;
        }
        else
        {
            piece.transform.DOMove(cell.transform.position, duration).SetEase(Ease.Linear);
        }

        if(head)
        {
            // Only the single piece returned for the cell is touched, and this happens before the
            // head is added to the cell, so it cannot meet itself.
            SnakePiece other = cell.GetMostValuableContainingPiece();
            if(other != null)
            {
                piece.OnTouchPiece(other);
            }

            // The touch may end the round; the move then earns nothing and the head is not
            // registered in the cell.
            if(_gameOver)
            {
                return;
            }

            // One point per head step while alive.
            AddScore(ScorePerMove);
        }

        cell.AddContaining(piece);
    }

    public void OnBonusCollected()
    {
        // Each bonus adds one body part and 50 points.
        Snake.AddPart(SnakePartType.BODY);
        AddScore(ScorePerBonus);
    }

    private void AddScore(int score)
    {
        CommonMiniGameHandler.Instance.Score += score;
        // Achievements are updated only when their manager exists.
        if(AchievementManager.Instance != null)
        {
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Score, score);
        }
    }

    /// <summary>
    /// The head hit a wall or the body: the whole snake dies and the round is lost.
    /// </summary>
    public void OnSnakeDead()
    {
        // Guards against a second death in the same round.
        if(_gameOver)
        {
            return;
        }

        AudioManager.Play("event:/GAME/Snake/GAM_Snake_Death");
        // Saved before the parts die, for OnGameOver's completion and for Restart.
        _partsCountBeforeDeath = Snake.SnakeParts.Count;
        // Iterates a copy, so changes made to SnakeParts during OnDead cannot break the loop.
        foreach(SnakePart part in new List<SnakePart>(Snake.SnakeParts))
        {
            part.OnDead();
        }

        Snake.Head.OnDead();
        CommonMiniGameHandler.Instance.OnGameOver(false);
    }

    private void SpawnBonus()
    {
        List<SnakeCell> freeCells = FreeCells();
        // A full board spawns nothing this time.
        if(freeCells.Count == 0)
        {
            return;
        }

        SnakeCell cell = freeCells[Random.Range(0, freeCells.Count)];
        float roll = Random.value;
        // Random.value in [0, 1]: below 0.7 a coin (70 %), from 0.7 to 0.85 a shield (15 %),
        // otherwise a bomb (15 %); in versus coins turn into shields, giving 85 % shields.
        SnakeBonusType type = roll < 0.7f ? SnakeBonusType.COIN : roll < 0.85f ? SnakeBonusType.INVUL : SnakeBonusType.BOMB;
        if(VersusMode && type == SnakeBonusType.COIN)
        {
            type = SnakeBonusType.INVUL;
        }

        GameObject go = Instantiate(BonusPrefab, cell.transform.position, Quaternion.identity);
        go.name = "SnakeBonus" + type + cell.X + "_" + cell.Y;
        SnakeBonus bonus = go.GetComponent<SnakeBonus>();
        bonus.Type = type;
        // Registering the bonus in its cell keeps it off FreeCells and lets the head touch it.
        cell.AddContaining(bonus);
    }

    private List<SnakeCell> FreeCells()
    {
        List<SnakeCell> freeCells = new List<SnakeCell>();
        foreach(SnakeCell cell in SnakeBoard)
        {
            if(cell.IsEmpty())
            {
                freeCells.Add(cell);
            }
        }

        return freeCells;
    }

    public IEnumerator OnGameOver(bool win)
    {
        _gameOver = true;
        // Solo completion is length / target, clamped to [0, 1]: 8 of 16 gives 0.5. A solo win
        // overrides it with 1 and a solo loss with the length at death (12 of 16 gives 0.75);
        // versus always gives 0.5.
        CommonMiniGameHandler.Instance.LevelCompletion = VersusMode ? 0.5f : Mathf.Clamp01((float) Snake.SnakeParts.Count / _targetLength);
        if(win)
        {
            CommonMiniGameHandler.Instance.LevelCompletion = VersusMode ? 0.5f : 1f;
        }
        else if(!VersusMode)
        {
            CommonMiniGameHandler.Instance.LevelCompletion = Mathf.Clamp01((float) _partsCountBeforeDeath / _targetLength);
        }

        // Waits one second before returning to the caller.
        yield return new WaitForSeconds(1f);
    }

    public void StartGame(int level)
    {
        // Versus when there is no GameHandler, or when a challenge was set up before the game was
        // selected (VersusWaitingPanel.Play sets MiniGameVersusInfo).
        VersusMode = GameHandler.Instance == null || GameHandler.Instance.MiniGameVersusInfo != null;
        VersusRoot.VersusRoot.gameObject.SetActive(VersusMode);
        // Level 0 needs 10 parts, level 5 needs 20.
        _targetLength = 10 + 2 * level;
        _gameOver = false;
        _bonusTimer = BonusSpawnDelay;
        Snake.gameObject.SetActive(true);
    }

    /// <summary>
    /// The snake comes back on a free cell with as many parts as it had.
    /// </summary>
    public void Restart()
    {
        _gameOver = false;
        List<SnakeCell> freeCells = FreeCells();
        // Respawns at the centre, (5, 7) on an 11×15 board, unless taken; then on a random free
        // cell, or still at the centre when none is free.
        SnakeCell cell = SnakeBoard[Width / 2, Height / 2];
        if(!cell.IsEmpty() && freeCells.Count > 0)
        {
            cell = freeCells[Random.Range(0, freeCells.Count)];
        }

        Snake.Respawn(cell, _partsCountBeforeDeath);
    }

    public void Clean()
    {
        Snake.gameObject.SetActive(false);
    }

    public bool IsGameOver()
    {
        return _gameOver;
    }
}

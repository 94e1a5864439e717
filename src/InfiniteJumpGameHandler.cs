/*
 * Runs a round of the jumping mini-game. The UI stays hidden until StartGame picks versus or
 * normal mode and builds the board and goal. From then on, each frame turns the pet's height into
 * a completion ratio that drives the progress bar, the score and the life icons. Versus rounds
 * also run a 60-second countdown that calls the shared handler's game-over with true. OnGameOver
 * freezes the score once, and Restart revives the pet for another try.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class InfiniteJumpGameHandler : MonoBehaviour, IMiniGameHandler
{
    public static InfiniteJumpGameHandler Instance;
    private bool _gameOver = false;
    private float _levelPercent = 0.0f;
    public EndGameRoot EndRoot;
    public const float LevelHeight = 1000.0f;
    [Header("UI")]
    public Slider FillUI;
    public List<GameObject> LifeUI;
    public Text ScoreLabel;
    [HideInInspector]
    public int m_currentScore = 0;

    [Header("Versus")] 
    public VersusUIRoot VersusRoot;
    public bool VersusMode;
    public GameObject NormalUIRoot;

    private float VersusModeTimer = 60f;

    
    void Awake ()
    {
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        // Keeps the screen awake during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Instance = this;
    }

    void Start()
    {
        VersusRoot.VersusRoot.gameObject.SetActive(false);
        InfiniteJumpPet.Instance.gameObject.SetActive(false);
        NormalUIRoot.SetActive(false);
    }

    void Update()
    {
        // Life icons keep updating after game over; icon i shows while more than i lives remain.
        for(int i = 0; i < LifeUI.Count; ++i)
        {
            LifeUI[i].SetActive(InfiniteJumpPet.Instance.RemainingLife() > i);
        }

        if(_gameOver)
        {
            return;
        }

        // For example, level 2 (length 105) with the pet at y 52.5 gives 0.5; the value is clamped
        // to 0..1.
        _levelPercent = Mathf.Clamp01(InfiniteJumpPet.Instance.transform.position.y / InfiniteJumpBoardManager.Instance.LevelLenght());

        VersusRoot.VersusRoot.gameObject.SetActive(VersusMode);
        if (VersusMode)
        {

            VersusModeTimer -= Time.deltaTime;
            if (VersusModeTimer < 0)
                CommonMiniGameHandler.Instance.OnGameOver(true);
            VersusModeTimer = Mathf.Max(VersusModeTimer, 0);


            /// I don't want milliseconds
            TimeSpan time = TimeSpan.FromSeconds(VersusModeTimer);
            // Shows only the seconds part of the remaining time, as two digits.
            VersusRoot.VersusTimerLabel.text = string.Format("{0:D2}", time.Seconds);
        }

        FillUI.value = _levelPercent;
        ScoreLabel.text = GetScore().ToString();
    }

    public float GetLevelCompletion()
    {
        return _levelPercent;
    }

    int GetScore()
    {
        // The score is a high-water mark of three points per unit climbed, so falling never lowers
        // it; each lost life then costs 10, never going below 0. For example, length 105 at 0.5
        // gives 157, and two lost lives bring it to 137.
        m_currentScore = (int)Math.Max(m_currentScore, _levelPercent * InfiniteJumpBoardManager.Instance.LevelLenght() * 3);
        int t_score = m_currentScore - InfiniteJumpPet.Instance.LostLifeCount() * 10;
        t_score = Math.Max(0, t_score);
        return t_score;
    }

    /// <summary>
    /// Runs once. It stores the score and completion (0.5 in versus, 1 on a win, otherwise
    /// progress), then after a second shows the end root and hides the pet.
    /// </summary>
    public IEnumerator OnGameOver(bool win)
    {
        if (_gameOver)
        {
            yield break;
        }
        int t_score = GetScore();
        CommonMiniGameHandler.Instance.Score = t_score;
        if (AchievementManager.Instance != null)
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Score, t_score);
        CommonMiniGameHandler.Instance.LevelCompletion = VersusMode ? 0.5f : (win ? 1 : _levelPercent);
        _gameOver = true;

        yield return new WaitForSeconds(1);
        EndRoot.SetVictory(win);
        EndRoot.gameObject.SetActive(true);
        InfiniteJumpPet.Instance.gameObject.SetActive(false);
        yield return null;
    }

    public void StartGame(int level)
    {
        // Versus mode applies when the global handler has versus info, and also when there is no
        // global handler at all.
        VersusMode = GameHandler.Instance != null ? GameHandler.Instance.MiniGameVersusInfo != null : true;
        NormalUIRoot.SetActive(true);

        if (VersusMode)
        {
            // Versus always plays level 9.
            CommonMiniGameHandler.Instance.Level = 9;
            level = 9;
        } else {
            NormalUIRoot.transform.localPosition = new Vector3(50, -100, 0);
        }
        
        InfiniteJumpPet.Instance.gameObject.SetActive(true);   
        // The pet is enabled before the board is built; the goal goes in last, at the level
        // height.
        InfiniteJumpBoardManager.Instance.InitBoard(level);
        InfiniteJumpBoardManager.Instance.SpawnGoal();

    }

    public bool IsGameOver()
    {
        return _gameOver;
    }

    public void Restart()
    {
        _gameOver = false;
        EndRoot.gameObject.SetActive(false);
        // Gives the pet one life and re-enables its collider before its own restart and rebirth.
        InfiniteJumpPet.Instance.PetCollider.enabled = true;
        InfiniteJumpPet.Instance.m_lifePoint = 1;
        InfiniteJumpPet.Instance.gameObject.SetActive(true);

        InfiniteJumpPet.Instance.Restart();
        InfiniteJumpPet.Instance.Reborn();
    }

    public void Clean()
    {
        // Destroys the pet GameObject.
        Destroy(InfiniteJumpPet.Instance.gameObject);
    }
}

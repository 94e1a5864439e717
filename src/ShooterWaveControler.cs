/*
 * Steps the shooter round through its waves. Start sets the index to -1 and opens wave 0, and each
 * OnWaveEnd opens the next. NextWave builds a pattern wave for indexes 0 to 3 and, for index 4, a
 * boss wave from a random boss pattern; the round then ends. With no boss patterns the round ends
 * at index 4. Each new wave waits BeginDuration seconds in BEGIN before Advance passes time to it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the shooter waves in order: WaveCount waves of patterns, then a boss wave. Each wave is
/// announced for a moment (BEGIN), then runs (RUNNING); after the boss the state is END.
/// </summary>
public class ShooterWaveControler
{
    public const int WaveCount = 4;
    private const float BeginDuration = 2f;

    /// <summary>
    /// BEGIN while a wave is announced, RUNNING while it plays, END once the waves are over.
    /// </summary>
    public ShooterWaveState state = ShooterWaveState.BEGIN;

    private List<ShooterPattern> _patterns;
    private List<ShooterPattern> _bossPatterns;
    private ShooterBaseWave _currentWave;
    private float _beginTimer;
    /// <summary>
    /// Counts across all waves of the round; only PatternClear changes it.
    /// </summary>
    private int _patternsPlayed;

    public int WaveIndex { get; private set; }

    public void Start(List<ShooterPattern> patterns, List<ShooterPattern> bossPatterns)
    {
        _patterns = patterns;
        _bossPatterns = bossPatterns;
        WaveIndex = -1;
        NextWave();
    }

    public void Advance(float dt)
    {
        // Nothing to do before Start or after the last wave.
        if(_currentWave == null)
        {
            return;
        }

        if(state == ShooterWaveState.BEGIN)
        {
            _beginTimer -= dt;
            if(_beginTimer <= 0f)
            {
                state = ShooterWaveState.RUNNING;
            }

            // The frame's time that ends the announcement is not passed to the wave.
            return;
        }

        if(state == ShooterWaveState.RUNNING)
        {
            _currentWave.Advance(dt);
        }
    }

    public void OnWaveEnd()
    {
        NextWave();
    }

    /// <summary>
    /// A new pattern of the wave has come in.
    /// </summary>
    public void PatternClear()
    {
        _patternsPlayed++;
    }

    public int PatternsPlayed
    {
        get { return _patternsPlayed; }
    }

    public void HideMobs()
    {
        if(_currentWave != null)
        {
            _currentWave.HideMobs();
        }
    }

    private void NextWave()
    {
        WaveIndex++;
        // The progress display, if present, is told every index, including the one that ends the
        // round.
        ShooterProgress progress = Object.FindObjectOfType<ShooterProgress>();
        if(progress != null)
        {
            progress.AdvanceToWave(WaveIndex);
        }

        // Example: index 4 plays the boss if there are boss patterns and otherwise ends the round.
        // Index 5 always ends it.
        if(WaveIndex > WaveCount || (WaveIndex == WaveCount && _bossPatterns.Count == 0))
        {
            state = ShooterWaveState.END;
            _currentWave = null;
            ShooterGameHandler.Instance.OnWavesEnd();
            return;
        }

        _currentWave = new ShooterBaseWave(this);
        if(WaveIndex < WaveCount)
        {
            _currentWave.CreateWave(_patterns);
        }
        else
        {
            _currentWave.CreateBoss(_bossPatterns[Random.Range(0, _bossPatterns.Count)]);
        }

        state = ShooterWaveState.BEGIN;
        _beginTimer = BeginDuration;
    }
}

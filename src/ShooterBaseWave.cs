/*
 * Builds and plays one shooter wave as a queue of patterns, played one at a time. CreateWave or
 * CreateBoss must run before Advance, because they create the queue. Advance takes the next
 * pattern when none is active and ends the wave through the controller once the queue is empty. A
 * pattern reports back through OnPatternFinished, which frees Advance to take the next one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShooterBaseWave
{
    [HideInInspector]
    public ShooterPattern CurrentPattern;

    public int MaxDifficulty;
    public int PatternCount;

    private List<ShooterPattern> m_patternPool;
    private ShooterPattern m_currentPattern;

    private ShooterWaveControler m_controler;

    public ShooterBaseWave(ShooterWaveControler controler)
    {
        m_controler = controler;
    }

    public void HideMobs()
    {
        if (m_currentPattern != null)
        {
            m_currentPattern.HideMobs();
        }
    }

    // virtual methode
    public virtual void CreateWave(List<ShooterPattern> Patterns)
    {
        if (ShooterGameHandler.Instance.VersusMode)
        {
            CreateVersusModeWave(Patterns);
        }
        else
        {
            CreateNormalModeWave(Patterns);
        }
    }

    private void CreateVersusModeWave(List<ShooterPattern> Patterns)
    {
        m_patternPool = new List<ShooterPattern>();
        for (int i = 0; i < Patterns.Count; i++)
        {
            m_patternPool.Add(Patterns[i]);
        }
    }

    private void CreateNormalModeWave(List<ShooterPattern> Patterns)
    {
        m_patternPool = new List<ShooterPattern>();
        List<ShooterPattern> matchingPatterns = new List<ShooterPattern>();

        // Level 1 is used when no GameHandler exists.
        var currentLevel = GameHandler.Instance != null ? GameHandler.Instance.MiniGameLevel : 1;

        foreach (var pattern in Patterns)
        {
            // Keeps difficulties in the range from level-3 to level+1; level 5 keeps difficulties
            // 2 to 6.
            if (pattern.Difficulty <= currentLevel + 1 && pattern.Difficulty > currentLevel - 4)
            {
                matchingPatterns.Add(pattern);
            }
        }

        // 3 patterns up to level 3, 4 up to level 7, and 5 after that; the same pattern may be
        // drawn more than once.
        for (int index = 0; index < GetPatternCountPerLevel(currentLevel); ++index)
        {
            if (matchingPatterns.Count > 0)
            {
                int rndIdx = Random.Range(0, matchingPatterns.Count);
                m_patternPool.Add(matchingPatterns[rndIdx]);
            }
            else
            {
                // With no match, it draws from the whole list, which must then be non-empty.
                int rndIdx = Random.Range(0, Patterns.Count);
                m_patternPool.Add(Patterns[rndIdx]);
            }
        }
    }

    private int GetPatternCountPerLevel(int level)
    {
        if (level <= 3)
        {
            return 3;
        }
        if (level <= 7)
        {
            return 4;
        }
        return 5;
    }


    public void CreateBoss(ShooterPattern pattern)
    {
        m_patternPool = new List<ShooterPattern>();
        m_patternPool.Add(pattern);
    }

    // virtual methode
    public virtual void EndWave()
    {
        m_controler.OnWaveEnd();
    }

    // virtual methode
    public virtual void Advance(float dt)
    {
        // Starting a pattern consumes it from the front of the queue and tells the controller to
        // clear the previous pattern.
        if (m_currentPattern == null)
        {
            if (m_patternPool.Count == 0)
            {
                EndWave();
                return;
            }

            m_currentPattern = m_patternPool[0];
            m_patternPool.RemoveAt(0);

            m_currentPattern.InitialisePattern(this);
            m_controler.PatternClear();
        }

        m_currentPattern.Advance(dt);
    }

    public void OnPatternFinished()
    {
        m_currentPattern = null;
    }

}

/*
 * Builds a pattern's monsters from its entries, advances them each frame and tells its wave when
 * the last one is removed. InitialisePattern creates one object per entry under the board and
 * resolves the monster class and each mover by name with Type.GetType. It copies the entry's
 * stats, and only once all monsters exist does it call Initialise on each. Monsters report back
 * through OnMonsterRemoved, which shrinks the list until the pattern is finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of shooter monsters that come in together. Each entry names a monster kind (a
/// ShooterMonster class), optional movers (MonsterCircle, MonsterMagnet, MonsterRebound,
/// MonsterSpeedUp), where it appears in viewport units, its life points and speed, and the entry
/// it follows (-1 for none). The pattern is finished when all its monsters are gone.
/// </summary>
[Serializable]
public class ShooterPattern
{
    [Serializable]
    public class MonsterEntry
    {
        public string Kind = "MonsterLeftRight";
        public List<string> Movers = new List<string>();
        public float X = 0.5f;
        public float Y = 0.9f;
        public int LifePoint = 2;
        public float SpeedX = 2f;
        public float SpeedY = 0f;
        public int Score = 100;
        /// <summary>
        /// Index of an earlier entry in Monsters. A later or out-of-range index is ignored.
        /// </summary>
        public int Follow = -1;
    }

    public int Difficulty;
    public List<MonsterEntry> Monsters = new List<MonsterEntry>();

    /// <summary>
    /// Live monsters of the current run. The wave is told the pattern is finished when this list
    /// empties.
    /// </summary>
    private readonly List<ShooterMonster> _monsters = new List<ShooterMonster>();
    private ShooterBaseWave _wave;

    public void InitialisePattern(ShooterBaseWave wave)
    {
        _wave = wave;
        // Emptied so a reused pattern starts without the monsters of its last run.
        _monsters.Clear();
        Transform board = ShooterBoard.Instance.transform;
        foreach(MonsterEntry entry in Monsters)
        {
            GameObject go = new GameObject(entry.Kind);
            go.transform.SetParent(board, false);
            Vector3 position = Camera.main.ViewportToWorldPoint(new Vector3(entry.X, entry.Y, 0f));
            // Viewport (0,0) is bottom left and (1,1) top right, so the defaults put a monster at
            // the centre near the top. z is forced to 0 because the conversion returns the
            // camera's depth.
            go.transform.position = new Vector3(position.x, position.y, 0f);
            go.AddComponent<SpriteRenderer>();
            // Kind must name a ShooterMonster class that Type.GetType can resolve.
            ShooterMonster monster = (ShooterMonster) go.AddComponent(Type.GetType(entry.Kind));
            monster.lifePoint = entry.LifePoint;
            monster.Speed = new Vector3(entry.SpeedX, entry.SpeedY, 0f);
            monster.Score = entry.Score;
            monster.Pattern = this;
            // Only monsters already created can be followed, e.g. the second entry may follow
            // entry 0.
            if(entry.Follow >= 0 && entry.Follow < _monsters.Count)
            {
                monster.FollowedMonster = _monsters[entry.Follow];
            }

            foreach(string mover in entry.Movers)
            {
                go.AddComponent(Type.GetType(mover));
            }

            _monsters.Add(monster);
        }

        // Runs after the loop, so every monster has its stats, movers and followed monster before
        // it initialises.
        foreach(ShooterMonster monster in _monsters)
        {
            monster.Initialise();
        }

        // An empty pattern is finished at once.
        if(_monsters.Count == 0)
        {
            _wave.OnPatternFinished();
        }
    }

    public void Advance(float dt)
    {
        // A copy is walked because a monster may be removed from the list during its own step.
        foreach(ShooterMonster monster in _monsters.ToArray())
        {
            if(monster != null && !monster.IsDead)
            {
                monster.Advance(dt);
            }
        }
    }

    public void OnMonsterRemoved(ShooterMonster monster)
    {
        _monsters.Remove(monster);
        if(_monsters.Count == 0 && _wave != null)
        {
            _wave.OnPatternFinished();
        }
    }

    public void HideMobs()
    {
        foreach(ShooterMonster monster in _monsters)
        {
            if(monster != null)
            {
                monster.gameObject.SetActive(false);
            }
        }
    }
}

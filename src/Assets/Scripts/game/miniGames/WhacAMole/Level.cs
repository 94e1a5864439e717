using UnityEngine;

namespace Assets.Scripts.game.miniGames.WhacAMole
{
    /// <summary>
    /// One whac-a-mole level row. SpawnTime: x is the wait after every z-th spawn, y the wait after
    /// the others. OutDuration is how long a mole stays out. BombNumber, ShieldNumber and
    /// SpeedNumber give one such mole every n spawns (0 = never).
    /// </summary>
    public class Level
    {
        public WamBoard Board;
        public Vector3 SpawnTime;
        public float OutDuration;
        public float InDuration;
        public float BombNumber;
        public float ShieldNumber;
        public float SpeedNumber;

        public Level(WamBoard board, Vector3 spawnTime, float outDuration, float inDuration, float bombNumber, float shieldNumber, float speedNumber)
        {
            Board = board;
            SpawnTime = spawnTime;
            OutDuration = outDuration;
            InDuration = inDuration;
            BombNumber = bombNumber;
            ShieldNumber = shieldNumber;
            SpeedNumber = speedNumber;
        }
    }
}

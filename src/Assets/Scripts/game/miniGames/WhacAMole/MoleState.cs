/*
 * Names the states one mole passes through, from hidden to shown and back.
 */
namespace Assets.Scripts.game.miniGames.WhacAMole
{
    public enum MoleState
    {
        Hidden,
        Spawning,
        Spawned,
        Hidding
    }
}

/*
 * Lists the kinds of mole that can appear.
 */
namespace Assets.Scripts.game.miniGames.WhacAMole
{
    public enum MoleType
    {
        Normal,
        Shield,
        Speed,
        Bomb
    }
}

/*
 * Holds the board's single state value.
 */
namespace Assets.Scripts.game.miniGames.WhacAMole
{
    public enum WamBoardState
    {
        MOLE_In
    }
}

using System.Collections;

/// <summary>
/// The rules of one mini-game, driven by CommonMiniGameHandler: it starts a level, tells whether
/// the round is over, plays its own game-over sequence, clears the board before the end dialog and
/// continues the round after a paid retry.
/// </summary>
public interface IMiniGameHandler
{
    void StartGame(int level);

    bool IsGameOver();

    IEnumerator OnGameOver(bool win);

    void Clean();

    void Restart();
}

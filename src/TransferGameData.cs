using System.Collections.Generic;

/// <summary>
/// Transfer counts per mini-game for one breed and evolution, and their maximum.
/// </summary>
public class TransferGameData
{
    public Dictionary<long, int> GameCounts = new Dictionary<long, int>();
    public int MaxCount;
}

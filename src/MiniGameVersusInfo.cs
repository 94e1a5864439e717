using Com.Pelnerix.Dofuspets.Swagger.Model;

/// <summary>
/// Marks the next mini-game round as a versus round. RequestedAccount is the friend challenged by
/// a new request; RequestToBeat is a received request the round answers.
/// </summary>
public class MiniGameVersusInfo
{
    public string RequestedAccount;
    public VersusRequest RequestToBeat;
}

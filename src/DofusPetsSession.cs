using Com.Pelnerix.Dofuspets.Swagger.Model;

/// <summary>
/// The game-service session. PelnerixSession is the studio api key the game service gives with it:
/// it signs the studio requests that follow (the account load, game sessions, events), also after a
/// Google or Facebook sign-in, which gets no key of its own.
/// </summary>
public class DofusPetsSession
{
    public static readonly DofusPetsSession Instance = new DofusPetsSession();

    public string PelnerixSession = string.Empty;

    public void FromNetwork(Session session)
    {
        PelnerixSession = session.PelnerixSession ?? string.Empty;
        if (!string.IsNullOrEmpty(PelnerixSession))
        {
            PelnerixApi.Instance.ApiKey = PelnerixSession;
        }
    }
}

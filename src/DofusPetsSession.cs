using Com.Pelnerix.Dofuspets.Swagger.Model;

/// <summary>
/// The game-service session. PelnerixSession goes with the studio's game-session requests.
/// </summary>
public class DofusPetsSession
{
    public static readonly DofusPetsSession Instance = new DofusPetsSession();

    public string PelnerixSession = string.Empty;

    public void FromNetwork(Session session)
    {
        PelnerixSession = session.PelnerixSession ?? string.Empty;
    }
}

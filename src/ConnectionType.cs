/// <summary>
/// How the game is connected. Read by request threads: Offline makes every request fail at once.
/// </summary>
public class ConnectionType
{
    public enum CType
    {
        Connecting,
        Online,
        Offline
    }

    public static readonly ConnectionType Instance = new ConnectionType();

    public CType Type { get; set; }
}

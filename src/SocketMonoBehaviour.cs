using UnityEngine;

/// <summary>
/// The chat test's connection to its chat server (Host, Port), opened at Start and closed with the
/// object.
/// </summary>
public class SocketMonoBehaviour : MonoBehaviour
{
    public string Host;
    public int Port;

    public readonly TcpConnection TcpConnection = new TcpConnection();

    public bool Connected
    {
        get { return TcpConnection.Connected; }
    }

    void Start()
    {
        TcpConnection.Connect(Host, Port);
    }

    void OnDestroy()
    {
        TcpConnection.Close();
    }

    public void SendToServer(ClientToServer message)
    {
        TcpConnection.Send(message);
    }
}

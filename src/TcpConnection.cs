/*
 * Connect spawns a background thread that opens the socket and then reads length-prefixed
 * ServerToClient messages in a loop, handing each to the main thread through MainThread.Call
 * before raising OnMessageReceived. Any exception on that thread, including the connection
 * closing, is logged on the main thread and closes the client. Send writes on the caller's thread
 * and only while the socket is connected.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;

/// <summary>
/// A TCP connection carrying length-prefixed protobuf messages. Received messages are raised on the
/// main thread.
/// </summary>
public class TcpConnection
{
    public event Action<ServerToClient> OnMessageReceived;

    private TcpClient _client;

    public bool Connected
    {
        get { return _client != null && _client.Connected; }
    }

    public void Connect(string host, int port)
    {
        // An empty host creates no client, so Connected stays false and Send does nothing.
        if (string.IsNullOrEmpty(host)) return;
        _client = new TcpClient();
        new Thread(() =>
        {
            try
            {
                _client.Connect(host, port);
                var stream = _client.GetStream();
                while (true)
                {
                    var message = ServerToClient.Parser.ParseDelimitedFrom(stream);
                    MainThread.Call(() =>
                    {
                        if (OnMessageReceived != null) OnMessageReceived(message);
                    });
                }
            }
            catch (Exception e)
            {
                MainThread.Call(() => UnityEngine.Debug.LogWarning("Chat connection closed : " + e.Message));
                _client.Close();
            }
        }) { IsBackground = true }.Start();
    }

    public void Send(ClientToServer message)
    {
        // Until the background thread has connected, Connected is false and messages are dropped.
        if (Connected) message.WriteDelimitedTo(_client.GetStream());
    }

    public void Close()
    {
        if (_client != null) _client.Close();
    }
}

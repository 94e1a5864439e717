// Stand-in for the chat test's chat server (not available here): a loopback relay that sends every chat line back to all connected clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Speaks the chat test's length-prefixed protobuf messages: a ClientToServer's SimpleMessage (field 2)
/// goes to every client as a ServerToClient SimpleMessage (field 1), its text prefixed with "[address] "
/// of the sender; a Login (field 1) is accepted and not answered.
/// </summary>
public static class ChatRelay
{
    private static readonly List<TcpClient> Clients = new List<TcpClient>();
    private static TcpListener _listener;

    public static void Start(int port)
    {
        try
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
        }
        catch (SocketException e)
        {
            Debug.LogWarning("[chat relay] cannot listen on port " + port + ": " + e.Message);
            return;
        }
        Debug.Log("[chat relay] listening on 127.0.0.1:" + port);
        new Thread(Accept) { IsBackground = true }.Start();
    }

    private static void Accept()
    {
        while (true)
        {
            TcpClient client = _listener.AcceptTcpClient();
            lock (Clients) Clients.Add(client);
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private static void Serve(TcpClient client)
    {
        string sender = "[" + client.Client.RemoteEndPoint + "] ";
        try
        {
            Stream stream = client.GetStream();
            while (true)
            {
                byte[] message = ReadBytes(stream, (int)ReadVarint(stream));
                var input = new MemoryStream(message);
                while (input.Position < input.Length)
                {
                    ulong tag = ReadVarint(input);
                    if ((tag & 7) == 0) { ReadVarint(input); continue; }
                    // A protobuf parser skips unknown fixed 64-bit and 32-bit fields (wire types 1
                    // and 5); this reader throws on them and drops the client.
                    if ((tag & 7) != 2) throw new InvalidDataException("unexpected wire type " + (tag & 7));
                    byte[] field = ReadBytes(input, (int)ReadVarint(input));
                    if (tag >> 3 == 2) Broadcast(sender + TextOf(field));
                }
            }
        }
        catch (Exception)
        {
            lock (Clients) Clients.Remove(client);
            client.Close();
        }
    }

    /// <summary>The text (field 1) of a SimpleMessage.</summary>
    private static string TextOf(byte[] simpleMessage)
    {
        var input = new MemoryStream(simpleMessage);
        while (input.Position < input.Length)
        {
            ulong tag = ReadVarint(input);
            if ((tag & 7) == 0) { ReadVarint(input); continue; }
            // Unlike a protobuf parser, every field that is not a varint is read here as
            // length-delimited, including fixed 64-bit and 32-bit fields.
            byte[] value = ReadBytes(input, (int)ReadVarint(input));
            if (tag >> 3 == 1) return Encoding.UTF8.GetString(value);
        }
        return "";
    }

    private static void Broadcast(string text)
    {
        byte[] simple = Field(1, Encoding.UTF8.GetBytes(text));
        byte[] message = Field(1, simple);
        var framed = new MemoryStream();
        WriteVarint(framed, (ulong)message.Length);
        framed.Write(message, 0, message.Length);
        lock (Clients)
        {
            foreach (TcpClient c in Clients.ToArray())
            {
                try { c.GetStream().Write(framed.ToArray(), 0, (int)framed.Length); }
                catch (Exception) { Clients.Remove(c); }
            }
        }
    }

    private static byte[] Field(int number, byte[] value)
    {
        var output = new MemoryStream();
        WriteVarint(output, (ulong)(number << 3 | 2));
        WriteVarint(output, (ulong)value.Length);
        output.Write(value, 0, value.Length);
        return output.ToArray();
    }

    private static ulong ReadVarint(Stream stream)
    {
        ulong value = 0;
        for (int shift = 0; shift < 64; shift += 7)
        {
            int b = stream.ReadByte();
            if (b < 0) throw new EndOfStreamException();
            value |= (ulong)(b & 0x7f) << shift;
            if ((b & 0x80) == 0) return value;
        }
        throw new InvalidDataException("bad varint");
    }

    private static void WriteVarint(Stream stream, ulong value)
    {
        while (value >= 0x80)
        {
            stream.WriteByte((byte)(value | 0x80));
            value >>= 7;
        }
        stream.WriteByte((byte)value);
    }

    private static byte[] ReadBytes(Stream stream, int count)
    {
        byte[] bytes = new byte[count];
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(bytes, read, count - read);
            if (n <= 0) throw new EndOfStreamException();
            read += n;
        }
        return bytes;
    }
}

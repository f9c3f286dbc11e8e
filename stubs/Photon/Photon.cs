// Stand-in for the Photon client. The game server is not rebuilt: two copies of the game on this
// machine play each other over one TCP link at the address of the LINEWARS_PHOTON setting
// (host:port, default localhost:5055). The first copy to connect finds nobody there and listens,
// deciding who creates the room; the next connects to it. Callbacks go by name to the active
// objects on the main thread, each frame, as the client sends them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public delegate short SerializeStreamMethod(StreamBuffer outStream, object customObject);
    public delegate object DeserializeStreamMethod(StreamBuffer inStream, short length);

    /// <summary>A growable byte buffer read and written at a position.</summary>
    public class StreamBuffer
    {
        private byte[] _buffer;
        private int _length;

        public StreamBuffer(int size = 0) { _buffer = new byte[Math.Max(size, 16)]; }
        public StreamBuffer(byte[] data) { _buffer = data; _length = data.Length; }

        public int Position { get; set; }
        public int Length => _length;
        public byte[] ToArray() => _buffer.AsSpan(0, _length).ToArray();

        public void Write(byte[] buffer, int offset, int count)
        {
            if (Position + count > _buffer.Length) Array.Resize(ref _buffer, Math.Max(_buffer.Length * 2, Position + count));
            Array.Copy(buffer, offset, _buffer, Position, count);
            Position += count;
            _length = Math.Max(_length, Position);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            count = Math.Min(count, _length - Position);
            Array.Copy(_buffer, Position, buffer, offset, count);
            Position += count;
            return count;
        }
    }

    /// <summary>Big-endian writing and reading of numbers.</summary>
    public static class Protocol
    {
        public static void Serialize(short value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)value;
        }

        public static void Serialize(int value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 24);
            target[targetOffset++] = (byte)(value >> 16);
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)value;
        }

        public static void Deserialize(out short value, byte[] source, ref int offset)
        {
            value = (short)(source[offset++] << 8 | source[offset++]);
        }

        public static void Deserialize(out int value, byte[] source, ref int offset)
        {
            value = source[offset++] << 24 | source[offset++] << 16 | source[offset++] << 8 | source[offset++];
        }
    }

    public class PhotonPeer
    {
        internal static readonly Dictionary<Type, (byte Code, SerializeStreamMethod Write)> Writers = new Dictionary<Type, (byte, SerializeStreamMethod)>();
        internal static readonly Dictionary<byte, DeserializeStreamMethod> Readers = new Dictionary<byte, DeserializeStreamMethod>();

        /// <summary>Event contents of this type travel as the bytes its methods write and read.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
        {
            Writers[customType] = (code, serializeMethod);
            Readers[code] = constructor;
            return true;
        }
    }
}

public enum ReceiverGroup
{
    Others,
    All,
    MasterClient
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}

public class RoomOptions
{
    public bool IsVisible = true;
    public bool IsOpen = true;
    public byte MaxPlayers;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public enum DisconnectCause
{
    ExceptionConnect,
    DisconnectByServerLogic,
    InternalReceiveException
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    public static event EventCallback OnEventCall;

    public static int sendRate = 20;
    public static int sendRateOnSerialize = 10;
    public static bool connected { get; private set; }
    public static bool inRoom { get; private set; }

    // Messages on the link: a 4-byte length, then the kind and its data.
    private const byte JoinRequest = 1, JoinReply = 2, Leave = 3, Event = 4;
    // Kinds of event content: bytes, a short, a registered type.
    private const byte Bytes = 1, Short = 2, Custom = 3;

    private static readonly ConcurrentQueue<Action> Pending = new ConcurrentQueue<Action>();
    private static readonly object Room = new object();
    private static TcpListener _listener;
    private static NetworkStream _link;
    private static bool _peerInRoom;
    private static int _ownId;

    private static string Address => Environment.GetEnvironmentVariable("LINEWARS_PHOTON") is { Length: > 0 } address ? address : "localhost:5055";

    /// <summary>
    /// gameVersion is ignored here; the Photon client uses it to keep players of different versions
    /// apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        PhotonHandler.Ensure();
        var parts = Address.Split(':');
        var host = parts[0];
        var port = int.Parse(parts[1]);
        try
        {
            var client = new TcpClient();
            if (!client.ConnectAsync(host, port).Wait(1000)) throw new SocketException();
            _ownId = 2;
            Attach(client);
        }
        catch (Exception)
        {
            // Nobody there: this copy listens for the other one.
            try
            {
                _listener = new TcpListener(Dns.GetHostAddresses(host)[0], port);
                _listener.Start();
            }
            catch (Exception e)
            {
                Debug.LogError("The relay can't listen at " + Address + ": " + e.Message);
                Post("OnConnectionFail", DisconnectCause.ExceptionConnect);
                return false;
            }
            _ownId = 1;
            var listener = _listener;
            new Thread(() => Accept(listener)) {IsBackground = true}.Start();
        }
        connected = true;
        Post("OnConnectedToMaster");
        return true;
    }

    /// <summary>
    /// The listening copy decides: the first in the room creates it; the other copy asks it.
    /// </summary>
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        // The room name, options and lobby are ignored here, and there is only one room, for two
        // players. The Photon client instead joins the named room or creates it with the given
        // MaxPlayers and visibility.
        if (!connected) return false;
        if (_listener == null) return Send(JoinRequest);
        lock (Room)
        {
            Joined(!_peerInRoom);
        }
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        // becomeInactive is ignored, and only OnConnectedToMaster follows here; the Photon client
        // also sends OnLeftRoom.
        if (!inRoom) return false;
        inRoom = false;
        Send(Leave);
        Post("OnConnectedToMaster");
        return true;
    }

    public static void Disconnect()
    {
        // No callback is sent here, unlike the Photon client, which reports
        // OnDisconnectedFromPhoton.
        connected = false;
        inRoom = false;
        _peerInRoom = false;
        _listener?.Stop();
        _listener = null;
        _link?.Close();
        _link = null;
    }

    /// <summary>Goes to the other copy only, reliably and in order.</summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        // sendReliable and options are ignored here: every event goes to the other copy only. With
        // ReceiverGroup.All, the Photon client would also deliver the event to the sender.
        var data = new MemoryStream();
        data.WriteByte(eventCode);
        switch (eventContent)
        {
            case byte[] bytes:
                data.WriteByte(Bytes);
                data.Write(bytes, 0, bytes.Length);
                break;
            case short value:
                data.WriteByte(Short);
                data.WriteByte((byte)(value >> 8));
                data.WriteByte((byte)value);
                break;
            default:
                var writer = ExitGames.Client.Photon.PhotonPeer.Writers[eventContent.GetType()];
                var stream = new ExitGames.Client.Photon.StreamBuffer();
                writer.Write(stream, eventContent);
                data.WriteByte(Custom);
                data.WriteByte(writer.Code);
                var written = stream.ToArray();
                data.Write(written, 0, written.Length);
                break;
        }
        return Send(Event, data.ToArray());
    }

    /// <summary>Runs what the link thread received, on the main thread, once a frame.</summary>
    internal static void Dispatch()
    {
        while (Pending.TryDequeue(out var action)) action();
    }

    private static void Joined(bool created)
    {
        inRoom = true;
        if (created) Post("OnCreatedRoom");
        Post("OnJoinedRoom");
    }

    private static void Accept(TcpListener listener)
    {
        try
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                if (_link != null) client.Close();
                else Attach(client);
            }
        }
        catch (Exception)
        {
            // The listener was stopped.
        }
    }

    private static void Attach(TcpClient client)
    {
        client.NoDelay = true;
        var link = client.GetStream();
        _link = link;
        new Thread(() => Read(link)) {IsBackground = true}.Start();
    }

    private static void Read(NetworkStream link)
    {
        var reader = new BinaryReader(link);
        try
        {
            while (true)
            {
                var message = reader.ReadBytes(IPAddress.NetworkToHostOrder(reader.ReadInt32()));
                Receive(message[0], message.AsSpan(1).ToArray());
            }
        }
        catch (Exception)
        {
            // The other copy left, quit or lost its link.
            if (_link != link) return;
            _link = null;
            Pending.Enqueue(() =>
            {
                _peerInRoom = false;
                if (inRoom) Post("OnPhotonPlayerDisconnected");
            });
        }
    }

    private static void Receive(byte kind, byte[] data)
    {
        switch (kind)
        {
            case JoinRequest:
                bool created;
                lock (Room)
                {
                    created = !inRoom;
                    _peerInRoom = true;
                }
                Send(JoinReply, new[] {created ? (byte)1 : (byte)0});
                break;
            case JoinReply:
                Pending.Enqueue(() => Joined(data[0] == 1));
                break;
            case Leave:
                Pending.Enqueue(() =>
                {
                    _peerInRoom = false;
                    if (inRoom) Post("OnPhotonPlayerDisconnected");
                });
                break;
            case Event:
                var content = Content(data);
                var sender = _ownId == 1 ? 2 : 1;
                Pending.Enqueue(() => OnEventCall?.Invoke(data[0], content, sender));
                break;
        }
    }

    private static object Content(byte[] data)
    {
        var payload = data.AsSpan(2).ToArray();
        switch (data[1])
        {
            case Bytes: return payload;
            case Short: return (short)(payload[0] << 8 | payload[1]);
            default:
                var bytes = payload.AsSpan(1).ToArray();
                return ExitGames.Client.Photon.PhotonPeer.Readers[payload[0]](new ExitGames.Client.Photon.StreamBuffer(bytes), (short)bytes.Length);
        }
    }

    private static bool Send(byte kind, byte[] data = null)
    {
        var link = _link;
        if (link == null) return false;
        data ??= new byte[0];
        var message = new byte[5 + data.Length];
        var length = IPAddress.HostToNetworkOrder(1 + data.Length);
        BitConverter.GetBytes(length).CopyTo(message, 0);
        message[4] = kind;
        data.CopyTo(message, 5);
        try
        {
            lock (link)
            {
                link.Write(message, 0, message.Length);
            }
            return true;
        }
        catch (Exception)
        {
            Pending.Enqueue(() => Post("OnConnectionFail", DisconnectCause.ExceptionConnect));
            return false;
        }
    }

    /// <summary>A callback by name to every active object, as the client sends them.</summary>
    private static void Post(string method, object argument = null)
    {
        Pending.Enqueue(() =>
        {
            var targets = new HashSet<GameObject>();
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) targets.Add(behaviour.gameObject);
            foreach (var target in targets) target.SendMessage(method, argument, SendMessageOptions.DontRequireReceiver);
        });
    }
}

/// <summary>Drains the relay's callbacks each frame, as the client's handler object does.</summary>
public class PhotonHandler : MonoBehaviour
{
    private static PhotonHandler _instance;

    internal static void Ensure()
    {
        if (_instance != null) return;
        _instance = new GameObject("PhotonHandler").AddComponent<PhotonHandler>();
        DontDestroyOnLoad(_instance.gameObject);
    }

    private void Update() => PhotonNetwork.Dispatch();
}

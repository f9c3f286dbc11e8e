// Stand-in for the Photon client. The game server is not rebuilt: this stand-in has no server to
// reach, so it never connects and says so in the log.
using System;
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
        public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor) => true;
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

    public static bool ConnectUsingSettings(string gameVersion)
    {
        Debug.LogError("No game server is available here");
        return false;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) => false;

    public static bool LeaveRoom(bool becomeInactive = true) => false;

    public static void Disconnect()
    {
        connected = false;
        inRoom = false;
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options) => false;
}

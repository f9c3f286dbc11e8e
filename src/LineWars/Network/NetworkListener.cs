/*
 * Runs two-player matchmaking over Photon PUN and relays game messages between the peers. Connect
 * shows a loading window, then players join or create a room named after the lines amount, and the
 * creator becomes host. On joining, the guest sends a handshake with a random seed; the host
 * starts its game from it and replies with the same seed, which starts the guest's game. After
 * that, OnEvent routes input, acknowledgement and frame messages to the current NetworkGame, and
 * the disconnect callbacks end its session.
 */
using System;
using System.Text;
using ExitGames.Client.Photon;
using JetBrains.Annotations;
using LineWars.Model;
using LineWars.View;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LineWars.Network
{
    public class NetworkListener : Singleton<NetworkListener>
    {
        #region Data

        /// <summary>
        /// Both peers use these event codes for each kind of message, and OnEvent ignores any other
        /// code.
        /// </summary>
        private const byte SEND_INPUT   = 1;
        private const byte ACK          = 0;
        private const byte HANDSHAKE    = 2;
        private const byte FRAME_REQUEST = 3;
        private const byte FRAME_SYNC   = 4;

        #endregion

        private NetworkLoadingWindow    _loadingWindow;
        /// <summary>
        /// Set only in OnCreatedRoom and reset by each Connect. It decides whether the handshake is
        /// sent on join or as a reply, and which side the local handshake claims.
        /// </summary>
        private bool                    _isHost;

        private NetworkGameSettings     _settings;

        /// <summary>
        /// Every event goes only to the other players in the room, never back to the sender.
        /// </summary>
        private readonly RaiseEventOptions _eventOptions = new RaiseEventOptions
                                                           {
                                                               Receivers = ReceiverGroup.Others,
                                                           };

        #region Functions

        private void Start () {
            // Registers InputPacket as a custom Photon type with code 78, so packets can be passed
            // directly as event content.
            PhotonPeer.RegisterType(typeof(InputPacket), 78, InputPacket.Serialize, InputPacket.Deserialize);
            PhotonNetwork.sendRate                = 60; 
            PhotonNetwork.sendRateOnSerialize     = 60;  
        }

        public void Connect(NetworkGameSettings settings)
        {
            _settings = settings;
            
            Window.Hide<StartSessionWindow>();
            _loadingWindow = Window.Show<NetworkLoadingWindow>();
            _isHost = false;
            
            // If already connected, a player still in a room leaves it first rather than matching
            // again at once; otherwise matching starts straight away.
            if (PhotonNetwork.connected)
            {
                if (PhotonNetwork.inRoom)
                {
                    PhotonNetwork.LeaveRoom(true);
                }
                else
                {
                    TryToJoinRandomRoom();
                }
            }
            else
            {
                _loadingWindow.SetStatusText("Connecting to server...");
                // Once the master server is reached, PUN calls OnConnectedToMaster, which
                // continues with room matching.
                PhotonNetwork.ConnectUsingSettings("v1");
            }
        }

        /// <summary>
        /// Called on the client when you're connected to the Master Server and ready for matchmaking and other tasks.
        /// </summary>
        /// <remarks>
        /// The list of available rooms won't become available unless you join a lobby via PhotonNetwork.joinLobby.
        /// You can join rooms and create them even without being in a lobby. The default lobby is used in that case.
        /// </remarks>
        /// <see cref="https://doc.photonengine.com/en/pun/v2/lobby-and-matchmaking/matchmaking-and-lobby"/>
        /// <see cref="PhotonNetworkingMessage.OnJoinedLobby"/>
        [UsedImplicitly]
        private void OnConnectedToMaster ()
        {
            _loadingWindow.SetStatusText("Looking for a player...");

            // Removing before adding keeps a single OnEvent subscription even when this callback
            // runs again after a reconnect.
            PhotonNetwork.OnEventCall -= OnEvent;
            
            PhotonNetwork.OnEventCall += OnEvent;

            TryToJoinRandomRoom();
        }

        #endregion

        #region Messages

        public void SendPacket(InputPacket packet)
        {
            SendMessage(SEND_INPUT, packet);
        }

        public void SendFrameRequest(short frame)
        {
            SendMessage(FRAME_REQUEST, frame);
        }

        public void SendFrameSync(short frame)
        {
            SendMessage(FRAME_SYNC, frame);
        }
        
        public void SendAck(short frame)
        {
            SendMessage(ACK, frame);
        }
        
        private void SendMessage(byte code, object content)
        {
            // Events are sent reliably, so Photon resends lost ones; frame numbers travel as a
            // short and InputPacket travels through its registered type.
            PhotonNetwork.RaiseEvent(code, content, true, _eventOptions);
        }

        private void OnEvent(byte eventcode, object content, int senderid)
        {
            // This is null when no game runs or the current game is not a network game; every
            // message except the handshake is then dropped.
            var game = Game.Current as NetworkGame;
            
            switch (eventcode)
            {
                case SEND_INPUT:
                    if (game == null) return;
                    // Incoming input always belongs to the opponent side of the local game.
                    game.ProcessReceivedPacket((InputPacket)content, game.OpponentSide);
                    break;
                case ACK:
                    if (game == null) return;
                    game.ProcessInputAck((short)content);
                    break;
                case HANDSHAKE:
                    // The handshake travels as UTF-8-encoded JSON bytes, matching SendHandShake.
                    var serializedHandshake = Encoding.UTF8.GetString((byte[]) content);
                    var handshake = JsonConvert.DeserializeObject<Handshake>(serializedHandshake);
                    
                    HandleHandshake(handshake);
                    break;
                case FRAME_REQUEST:
                    if (game == null) return;
                    game.ProcessFrameRequest((short)content);
                    break;
                case FRAME_SYNC:
                    if (game == null) return;
                    game.ProcessFrameSync((short)content);
                    break;
                default:
                    return;
            }
        }

        private void HandleHandshake(Handshake handshake)
        {
            // Each peer reaches here once: the host on the guest's handshake, the guest on the
            // host's reply. Each builds its game from the opponent's handshake.
            _loadingWindow.Hide();
            
            Game.StartNew(new NetworkGame(handshake, _settings), true);


            // Only the host answers, reusing the received seed so both games share it; the guest
            // does not reply, which ends the exchange.
            if (_isHost)
            {
                SendHandShake(handshake.RandomSeed);
            }
        }
        
        [UsedImplicitly]
        private void OnJoinedRoom()
        {
            // The creator also gets this callback after OnCreatedRoom, so this check keeps the
            // host from starting a handshake of its own.
            if (!_isHost)
            {
                _loadingWindow.SetStatusText("Waiting for player...");

                // Seed is in the range 1 to 999 (0 means no seed); the guest picks it and the host
                // echoes it back.
                SendHandShake(Random.Range(1, 1000));
            }
        }

        [UsedImplicitly]
        private void OnCreatedRoom()
        {
            // Only the peer that created the room is host; a joining peer keeps the false value
            // set in Connect.
            _isHost = true;
            _loadingWindow.SetStatusText("Looking for a player...");
        }

        /// <summary>
        /// Called when the application is going to be closed
        /// </summary>
        [UsedImplicitly]
        private void OnApplicationQuit()
        {
            Disconnect();
        }

        /// <summary>
        /// Sends the local name, deck and side as UTF-8 JSON bytes; the host claims Ally and the
        /// guest Enemy.
        /// </summary>
        private void SendHandShake(int seed)
        {

            var handshake = new Handshake
                            {
                                Deck       = LocalPlayerPrefs.Data.PlayerDeck,
                                Name       = LocalPlayerPrefs.Data.PlayerName,
                                RandomSeed = seed,
                                Side       = _isHost ? BattleSide.Ally : BattleSide.Enemy,

                            };
            

            var serializedHandshake = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(handshake));
            PhotonNetwork.RaiseEvent(HANDSHAKE, serializedHandshake, true, _eventOptions);
        }

        public void Disconnect()
        {
            // Does nothing when not connected, so repeated calls from quit and disconnect
            // callbacks have no effect.
            if (!PhotonNetwork.connected) return;
            
            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.LeaveRoom(becomeInactive:true);
            }
            
            PhotonNetwork.Disconnect();
            
        }
        
        /// <summary>
        /// Called when an remote player left the game.
        /// </summary>

        [UsedImplicitly]
        private void OnPhotonPlayerDisconnected()
        {
            // The opponent left, so the session ends as an opponent disconnect with an empty
            // message, and then this client disconnects too.
            if (Game.Current is NetworkGame game)
            {
                game.EndNetworkSession(NetworkSessionResult.OpponentDisconnect, string.Empty);
            }
            Disconnect();
        }

        [UsedImplicitly]
        private void OnConnectionFail(DisconnectCause cause)
        {
            if (Game.Current is NetworkGame game)
            {
                // A lost connection ends the session as the local player's disconnect, passing the
                // cause name as the message.
                game.EndNetworkSession(NetworkSessionResult.PlayerDisconnect, cause.ToString());
            }
            Disconnect();
        }

        #endregion

        private void TryToJoinRandomRoom()
        {
            var options = new RoomOptions
                          {
                              IsVisible = true,
                              MaxPlayers = 2,
                              IsOpen = true
                          };
            
            
            // Players meet only others using the same lines amount; for example, 3 lines gives the
            // room "room_3". The first to arrive creates it, and the two-player cap keeps anyone
            // else out.
            PhotonNetwork.JoinOrCreateRoom($"room_{_settings.LinesAmount}", options, TypedLobby.Default);
        }

    }

    /// <summary>
    /// Data each peer sends once at match start. It is serialized with Json.NET, so field names
    /// must match on both ends.
    /// </summary>
    [Serializable]
    public class Handshake
    {
        public string Name;
        public int RandomSeed;
        public BattleSide Side;
        public Deck Deck;
    }
}

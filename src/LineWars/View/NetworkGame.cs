/*
 * Runs a lockstep online battle. Local inputs are sent with a target frame a few frames ahead, and
 * they run once that frame arrives or once the opponent's ack fixes their frame. Opponent inputs
 * are acked and buffered until the simulation reaches their frame. OnStep runs both sides' inputs
 * for the current frame before advancing the simulation, and periodic frame requests let a peer
 * that has fallen behind catch up through ProcessFrameSync. Stepping halts while the internet is
 * unreachable. Packets, acks and frame messages all go through NetworkListener, which feeds the
 * Process methods.
 */
using System.Collections.Generic;
using LineWars.Model;
using LineWars.Network;
using LineWars.UI;
using UnityEngine;

namespace LineWars.View
{
	public class NetworkGame : BaseGame
	{
		private float _lastFrameSyncTime;
		private bool _badConnection;
		private readonly NetworkGameSettings _settings;
		
		private readonly List<InputPacket> _opponentInputBuffer = new List<InputPacket>(32);
		private readonly List<InputPacket> _confirmedPlayerInputs = new List<InputPacket>(32);

		/// <summary>
		/// handshake.Side is the opponent's side: the player takes the opposite side, and the
		/// opponent's handshake deck goes on the side the handshake names.
		/// </summary>
		public NetworkGame(Handshake handshake, NetworkGameSettings settings) : base
		(
			 handshake.Side == BattleSide.Left ? handshake.Deck : LocalPlayerPrefs.Data.PlayerDeck,
			 handshake.Side == BattleSide.Left ? LocalPlayerPrefs.Data.PlayerDeck : handshake.Deck,
			 handshake.Side.Opposite(),
			 handshake.RandomSeed,
			 settings.LinesAmount,
			 false
		)
		{
			_settings = settings;
			OpponentName = handshake.Name;
		}

		public string OpponentName { get; }

		protected override void OnGameStarted()
		{
			var hand = PlayerSide == BattleSide.Left ? Simulation.DeckController.LeftDeck : Simulation.DeckController.RightDeck;
			GameViewSignleton<BattleView>.Instance.PlayerHand.SetHand(hand, PlayerSide, false);

			_battleWindow = Window.Show<NetworkBattleWindow>();
			_battleWindow.SetUp(LocalPlayerPrefs.Data.PlayerName, OpponentName);

			CanvasManager.Instance.GamePlayCanvas.enabled = true;
			_lastFrameSyncTime = Time.unscaledTime;
			
			_battleWindow.ShowBadInternetConnection(false);
			_badConnection = false;
		}

		protected override void OnRestart()
		{
			NetworkListener.Instance.Connect(_settings);
		}

		protected override void OnGameTerminated()
		{
			NetworkListener.Instance.Disconnect();
		}

		protected override void OnSimulationPaused()
		{
		}

		protected override void OnSimulationResumed()
		{
		}

		protected override void OnSessionEnded(BattleSide winner)
		{
			EndNetworkSession(NetworkSessionResult.BattleEnd);
		}
		
		public void EndNetworkSession(NetworkSessionResult result, string msg = "")
		{
			// Later calls return at once, so the end window is set up only once.
			if (_sessionEnded)
				return;
			
			_sessionEnded = true;
			PauseSimulation();
			CanvasManager.Instance.GamePlayCanvas.enabled = false;

			var window = Window.Show<NetworkEndSessionWindow>();

			window.SetUp(result, msg);
		}


		protected override void OnStep()
		{
			// While flagged, a step only watches for reachability to return. The step that sees it
			// return clears the warning but still skips, so the simulation advances again from the
			// next step.
			if (_badConnection)
			{
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
					_battleWindow.ShowBadInternetConnection(false);
					_badConnection = false;
				}

				return;
			}

			if (Application.internetReachability == NetworkReachability.NotReachable && !_badConnection)
			{
				_battleWindow.ShowBadInternetConnection(true);
				_badConnection = true;
				return;
			}

			// Every _frameSyncRate seconds of unscaled time (3 by default), the current frame is
			// sent to the peer, which answers with a sync if it is more than 10 frames ahead.
			if (Running && Time.unscaledTime - _lastFrameSyncTime >= _frameSyncRate)
			{
				_lastFrameSyncTime = Time.unscaledTime;
				NetworkListener.Instance.SendFrameRequest(Simulation.Frame);
			}

			// Local inputs whose target frame has come are confirmed even if their ack has not
			// arrived yet. Each one is counted in _confirmedBeforeAck so that ProcessInputAck
			// skips its later ack.
			while (_scheduledPlayerInputs.Count > 0 && _scheduledPlayerInputs.Peek().Frame == Simulation.Frame)
			{
				var packet = _scheduledPlayerInputs.Dequeue();
				_confirmedPlayerInputs.Add(packet);
				_confirmedBeforeAck++;
			}

			ExecuteInputsFromBuffer(_opponentInputBuffer, OpponentSide);
			ExecuteInputsFromBuffer(_confirmedPlayerInputs, PlayerSide);

			Simulation.Update();
		}
		
		private readonly List<InputPacket> _packetBuffer = new List<InputPacket>(32);

		private void ExecuteInputsFromBuffer(List<InputPacket> buffer, BattleSide side)
		{
			if (buffer.Count == 0)
				return;

			var currentFrame = Simulation.Frame;
			// Matches are collected first and removed afterwards, because removing from the list
			// inside the foreach would throw. Packets for other frames stay buffered.
			_packetBuffer.Clear();

			foreach (var item in buffer)
			{
				if (item.Frame != currentFrame)
					continue;

				ExecutePacket(item, side);
				_packetBuffer.Add(item);
			}

			foreach (var p in _packetBuffer)
				buffer.Remove(p);
		}

		private void ExecutePacket(InputPacket packet, BattleSide side)
		{
			Simulation.TryToExecuteInput(packet.GetInputNode(side));
		}

		private float _frameSyncRate = 3;
		private int _frameSyncThreshold = 10;
		private readonly Queue<InputPacket> _scheduledPlayerInputs = new Queue<InputPacket>(32);
		private NetworkBattleWindow _battleWindow;
		private bool _sessionEnded;
		private int _confirmedBeforeAck;

		public void ProcessReceivedPacket(InputPacket packet, BattleSide side)
		{
			// Visual-only packets bypass the frame buffers and play at once.
			if (packet.IsVisualOnly == 1)
			{
				var node = packet.GetInputNode(side);
				Simulation.ExecuteVisualInput(node);
				return;
			}

			// Future-frame packets keep their frame, and late ones are moved to the next frame.
			// The ack names the frame actually used, and the sender applies it in ProcessInputAck:
			// at frame 50, a packet for frame 48 becomes 51 and 51 is acked.
			if (packet.Frame > Simulation.Frame)
			{
				// schedule the packet
				NetworkListener.Instance.SendAck(packet.Frame);
				_opponentInputBuffer.Add(packet);
			}
			else // Execute almost immediately after the frame
			{
				packet.Frame = (short) (Simulation.Frame + 1);
				NetworkListener.Instance.SendAck(packet.Frame);
				_opponentInputBuffer.Add(packet);
			}
		}

		public void ProcessInputAck(short frame)
		{
			// Acks are matched to queued inputs by arrival order, not by any id; the ack of an input
			// that was confirmed at its frame before it came is only counted off.
			if (_confirmedBeforeAck > 0)
			{
				_confirmedBeforeAck--;
				return;
			}

			if (_scheduledPlayerInputs.Count == 0)
				return;

			// The oldest input still waiting for an ack takes the frame named in that ack.
			var packet = _scheduledPlayerInputs.Dequeue();
			packet.Frame = frame;
			_confirmedPlayerInputs.Add(packet);

			// Resumes only when the simulation is not running and no local input is still waiting
			// for an ack.
			if (!Running && _scheduledPlayerInputs.Count == 0)
				ResumeSimulation();
		}

		protected override void OnUnitIconSuggestion(LineView lineView, CampView camp, CampView oppositeCamp)
		{
			// disable suggestion for enemies
			if (camp.Line.Side == Game.Current.PlayerSide)
				return;
			
			camp.HideSuggestion();

			var counterUnit = lineView.GetCounterUnit(camp);
			if (counterUnit)
				oppositeCamp.ShowSuggestionIcon(counterUnit);
			else
				oppositeCamp.HideSuggestion();
		}

		public override void ProcessPlayerInput(InputNode input)
		{
			// Each input sends two packets. The real one targets the current frame plus
			// InputDelayFrameAmount (frame 100 with a delay of 3 gives 103) and is queued until
			// confirmed. A visual-only copy runs locally now and is sent with the current frame,
			// so the peer shows it at once.
			input.IsVisualOnly = false;
			var packet = new InputPacket(input);
			packet.Frame = (short) (Simulation.Frame + Simulation.InputDelayFrameAmount);
			_scheduledPlayerInputs.Enqueue(packet);
			NetworkListener.Instance.SendPacket(packet);
			input.IsVisualOnly = true;
			Simulation.ExecuteVisualInput(input);
			packet = new InputPacket(input);
			packet.Frame = Simulation.Frame;
			NetworkListener.Instance.SendPacket(packet);
		}

		public void ProcessFrameRequest(short frame)
		{
			// A requester at frame 40 while this side is at 55 is 15 behind, which is over 10, so
			// a sync is sent; at 50 the gap of 10 sends nothing.
			if (Simulation.Frame - frame > _frameSyncThreshold)
				NetworkListener.Instance.SendFrameSync(Simulation.Frame);
		}

		public void ProcessFrameSync(short frame)
		{
			// Runs frames without the reachability and timer checks until the given frame is
			// reached or the simulation stops being active. At most one scheduled local input is
			// confirmed per frame.
			while (Simulation.Frame < frame && Simulation.IsActive)
			{
				if (_scheduledPlayerInputs.Count > 0)
				{
					if (_scheduledPlayerInputs.Peek().Frame == Simulation.Frame)
					{
						var packet = _scheduledPlayerInputs.Dequeue();
						_confirmedPlayerInputs.Add(packet);
						_confirmedBeforeAck++;
					}
				}

				ExecuteInputsFromBuffer(_opponentInputBuffer, OpponentSide);
				ExecuteInputsFromBuffer(_confirmedPlayerInputs, PlayerSide);

				Simulation.Update();
			}
		}
	}

	/// <summary>
	/// Given to the constructor for the line count, and kept so that OnRestart can reconnect with
	/// the same settings.
	/// </summary>
	public class NetworkGameSettings
	{
		public int LinesAmount = 1;
		public float UnitsAmountMultiplier = 1;
	}
}

// Stand-in for Photon LoadBalancing's ExitGames.Client.Photon.LoadBalancing.LoadBalancingClient. It reaches no server:
// the rooms live in this process, so its clients meet each other there. A connected client waits in the lobby, which
// lists the visible rooms; actors are numbered per room from 1; operations are answered, and events raised, into
// each client's queue, which Service() hands to OnOpResponseAction, OnEventAction and OnStateChangeAction as Photon does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public class LoadBalancingClient
	{
		private class Game
		{
			public string Name;
			public bool IsVisible;
			public byte MaxPlayers;
			public int LastActorNr;
			public readonly List<LoadBalancingClient> Actors = new List<LoadBalancingClient>();

			public bool IsFull
			{
				get { return MaxPlayers > 0 && Actors.Count >= MaxPlayers; }
			}
		}

		private static readonly Dictionary<string, Game> Games = new Dictionary<string, Game>();

		private readonly Queue<Action> incoming = new Queue<Action>();
		private ClientState state = ClientState.Uninitialized;
		private Game game;

		public Action<ClientState> OnStateChangeAction;
		public Action<OperationResponse> OnOpResponseAction;
		public Action<EventData> OnEventAction;

		/// <summary>
		/// The protocol is ignored, since no connection is made.
		/// </summary>
		public LoadBalancingClient(ConnectionProtocol protocol = ConnectionProtocol.Udp)
		{
			LocalPlayer = new Player(null, -1, true);
		}

		public ClientState State
		{
			get { return state; }
			private set
			{
				state = value;
				if (OnStateChangeAction != null)
				{
					OnStateChangeAction(value);
				}
			}
		}

		public bool IsConnected
		{
			get { return State != ClientState.Uninitialized && State != ClientState.Disconnected; }
		}

		public Player LocalPlayer { get; private set; }

		public string NickName
		{
			get { return LocalPlayer.NickName; }
			// Only this client's own Player changes; other clients keep the name they saw at join,
			// whereas Photon sends the change to the room.
			set { LocalPlayer.NickName = value; }
		}

		public Room CurrentRoom { get; private set; }

		// The rooms the lobby lists: the visible ones, while the client is in the lobby.
		public Dictionary<string, RoomInfo> RoomInfoList
		{
			get
			{
				if (State != ClientState.JoinedLobby)
				{
					return new Dictionary<string, RoomInfo>();
				}
				return Games.Values.Where(g => g.IsVisible).ToDictionary(g => g.Name, g => Describe(g, new RoomInfo()));
			}
		}

		/// <summary>
		/// With no server or authentication, the client goes straight to the lobby on the next
		/// Service().
		/// </summary>
		public bool Connect()
		{
			if (IsConnected)
			{
				return false;
			}
			State = ClientState.ConnectingToMasterserver;
			Enqueue(EnterLobby);
			return true;
		}

		public void Disconnect()
		{
			if (!IsConnected || State == ClientState.Disconnecting)
			{
				return;
			}
			LeaveGame();
			incoming.Clear();
			State = ClientState.Disconnecting;
			Enqueue(() =>
			{
				CurrentRoom = null;
				State = ClientState.Disconnected;
			});
		}

		public void Service()
		{
			while (incoming.Count > 0)
			{
				incoming.Dequeue()();
			}
		}

		public bool OpCreateRoom(string roomName, RoomOptions roomOptions)
		{
			if (State != ClientState.JoinedLobby)
			{
				return false;
			}
			roomName = roomName ?? Guid.NewGuid().ToString();
			if (Games.ContainsKey(roomName))
			{
				Respond(OperationCode.CreateGame, ErrorCode.GameIdAlreadyExists);
				return true;
			}
			roomOptions = roomOptions ?? new RoomOptions();
			Game created = new Game { Name = roomName, IsVisible = roomOptions.IsVisible, MaxPlayers = roomOptions.MaxPlayers };
			Games[roomName] = created;
			Enter(created, OperationCode.CreateGame);
			return true;
		}

		public bool OpJoinRoom(string roomName)
		{
			if (State != ClientState.JoinedLobby)
			{
				return false;
			}
			Game found;
			if (roomName == null || !Games.TryGetValue(roomName, out found))
			{
				Respond(OperationCode.JoinGame, ErrorCode.GameDoesNotExist);
			}
			else if (found.IsFull)
			{
				Respond(OperationCode.JoinGame, ErrorCode.GameFull);
			}
			else
			{
				Enter(found, OperationCode.JoinGame);
			}
			return true;
		}

		public bool OpJoinRandomRoom()
		{
			if (State != ClientState.JoinedLobby)
			{
				return false;
			}
			Game found = Games.Values.FirstOrDefault(g => g.IsVisible && !g.IsFull);
			if (found == null)
			{
				Respond(OperationCode.JoinRandomGame, ErrorCode.NoRandomMatchFound);
			}
			else
			{
				Enter(found, OperationCode.JoinRandomGame);
			}
			return true;
		}

		public bool OpLeaveRoom()
		{
			if (game == null)
			{
				return false;
			}
			LeaveGame();
			State = ClientState.Leaving;
			Enqueue(() =>
			{
				CurrentRoom = null;
				OnOpResponse(new OperationResponse { OperationCode = OperationCode.Leave });
				EnterLobby();
			});
			return true;
		}

		// Raises the event to the room's other actors (or to the target actors), as a copy of its content.
		public bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, RaiseEventOptions raiseEventOptions)
		{
			if (game == null)
			{
				return false;
			}
			int[] targets = raiseEventOptions == null ? null : raiseEventOptions.TargetActors;
			int sender = LocalPlayer.ID;
			foreach (LoadBalancingClient actor in game.Actors)
			{
				if (actor == this || (targets != null && Array.IndexOf(targets, actor.LocalPlayer.ID) < 0))
				{
					continue;
				}
				Dictionary<object, object> table = customEventContent as Dictionary<object, object>;
				// Only a Dictionary<object, object> is copied, and only at its top level; other
				// content is shared by reference, whereas Photon serializes the content, so every
				// receiver gets its own copy.
				object content = table != null ? new Dictionary<object, object>(table) : customEventContent;
				actor.Enqueue(() => actor.RaiseEventHere(eventCode, sender, content));
			}
			return true;
		}

		private void EnterLobby()
		{
			State = ClientState.ConnectedToMaster;
			State = ClientState.JoinedLobby;
		}

		private void Enter(Game entered, byte operationCode)
		{
			game = entered;
			LocalPlayer.ID = ++entered.LastActorNr;
			entered.Actors.Add(this);
			State = ClientState.Joining;

			Room room = Describe(entered, new Room());
			foreach (LoadBalancingClient actor in entered.Actors)
			{
				room.Players[actor.LocalPlayer.ID] = actor == this ? LocalPlayer : new Player(actor.NickName, actor.LocalPlayer.ID, false);
			}
			Enqueue(() =>
			{
				CurrentRoom = room;
				OnOpResponse(new OperationResponse { OperationCode = operationCode });
				State = ClientState.Joined;
			});

			int actorNr = LocalPlayer.ID;
			string nickName = NickName;
			foreach (LoadBalancingClient actor in entered.Actors)
			{
				LoadBalancingClient other = actor;
				other.Enqueue(() =>
				{
					if (other.CurrentRoom != null && !other.CurrentRoom.Players.ContainsKey(actorNr))
					{
						other.CurrentRoom.Players[actorNr] = new Player(nickName, actorNr, false);
						other.CurrentRoom.PlayerCount = other.CurrentRoom.Players.Count;
					}
					// This join event carries only the actor number; Photon's also carries the
					// actor list and the player's properties.
					other.RaiseEventHere(EventCode.Join, actorNr, null);
				});
			}
		}

		private void LeaveGame()
		{
			Game left = game;
			if (left == null)
			{
				return;
			}
			game = null;
			left.Actors.Remove(this);
			if (left.Actors.Count == 0)
			{
				Games.Remove(left.Name);
			}

			int actorNr = LocalPlayer.ID;
			LocalPlayer.ID = -1;
			foreach (LoadBalancingClient actor in left.Actors)
			{
				LoadBalancingClient other = actor;
				other.Enqueue(() =>
				{
					if (other.CurrentRoom != null)
					{
						other.CurrentRoom.Players.Remove(actorNr);
						other.CurrentRoom.PlayerCount = other.CurrentRoom.Players.Count;
					}
					other.RaiseEventHere(EventCode.Leave, actorNr, null);
				});
			}
		}

		private static T Describe<T>(Game described, T info) where T : RoomInfo
		{
			info.Name = described.Name;
			info.PlayerCount = described.Actors.Count;
			info.MaxPlayers = described.MaxPlayers;
			info.IsVisible = described.IsVisible;
			return info;
		}

		private void RaiseEventHere(byte code, int actorNr, object content)
		{
			EventData photonEvent = new EventData { Code = code };
			photonEvent.Parameters[ParameterCode.ActorNr] = actorNr;
			if (content != null)
			{
				photonEvent.Parameters[ParameterCode.Data] = content;
			}
			if (OnEventAction != null)
			{
				OnEventAction(photonEvent);
			}
		}

		// Answers an operation that failed.
		private void Respond(byte operationCode, short returnCode)
		{
			OperationResponse response = new OperationResponse { OperationCode = operationCode, ReturnCode = returnCode };
			Enqueue(() => OnOpResponse(response));
		}

		private void OnOpResponse(OperationResponse response)
		{
			if (OnOpResponseAction != null)
			{
				OnOpResponseAction(response);
			}
		}

		private void Enqueue(Action action)
		{
			incoming.Enqueue(action);
		}
	}
}

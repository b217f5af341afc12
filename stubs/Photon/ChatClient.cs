// Stand-in for Photon Chat's ExitGames.Client.Photon.Chat.ChatClient. It reaches no server: clients of this
// process connect to each other, private messages go to the recipient and back to the sender as Photon does,
// and every state change and message is reported to the listener from Service().
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.Chat
{
	public class ChatClient
	{
		private static readonly Dictionary<string, List<ChatClient>> ConnectedClients = new Dictionary<string, List<ChatClient>>();

		private readonly IChatClientListener listener;
		private readonly Queue<Action> pending = new Queue<Action>();

		public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
		{
			this.listener = listener;
			TransportProtocol = protocol;
			State = ChatState.Uninitialized;
		}

		public ConnectionProtocol TransportProtocol { get; private set; }

		public ChatState State { get; private set; }

		public string AppId { get; private set; }

		public string AppVersion { get; private set; }

		public string UserId { get; private set; }

		public AuthenticationValues AuthValues { get; private set; }

		public bool CanChat
		{
			get { return State == ChatState.ConnectedToFrontEnd; }
		}

		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			AppId = appId;
			AppVersion = appVersion;
			AuthValues = authValues;
			UserId = authValues != null ? authValues.UserId : null;
			SetState(ChatState.ConnectingToNameServer);
			// No server or authentication is reached; on the next Service() the client joins the
			// in-process list for its UserId.
			pending.Enqueue(() =>
			{
				SetState(ChatState.Authenticating);
				SetState(ChatState.ConnectingToFrontEnd);
				lock (ConnectedClients)
				{
					List<ChatClient> clients;
					if (!ConnectedClients.TryGetValue(UserId ?? "", out clients))
					{
						clients = new List<ChatClient>();
						ConnectedClients[UserId ?? ""] = clients;
					}
					clients.Add(this);
				}
				SetState(ChatState.ConnectedToFrontEnd);
				listener.OnConnected();
			});
			return true;
		}

		/// <summary>
		/// The state changes and OnDisconnected reach the listener at once, not later from
		/// Service() as in Photon.
		/// </summary>
		public void Disconnect()
		{
			if (State == ChatState.Uninitialized || State == ChatState.Disconnected)
			{
				return;
			}
			lock (ConnectedClients)
			{
				List<ChatClient> clients;
				if (ConnectedClients.TryGetValue(UserId ?? "", out clients))
				{
					clients.Remove(this);
				}
			}
			pending.Clear();
			SetState(ChatState.Disconnecting);
			SetState(ChatState.Disconnected);
			listener.OnDisconnected();
		}

		public void Service()
		{
			while (true)
			{
				Action next;
				lock (pending)
				{
					if (pending.Count == 0)
					{
						return;
					}
					next = pending.Dequeue();
				}
				next();
			}
		}

		/// <summary>
		/// encrypt is ignored here; Photon encrypts the message when it is true.
		/// </summary>
		public bool SendPrivateMessage(string target, object message, bool encrypt = false)
		{
			if (!CanChat || string.IsNullOrEmpty(target))
			{
				return false;
			}
			string channelName = UserId + ":" + target;
			var recipients = new List<ChatClient> { this };
			lock (ConnectedClients)
			{
				List<ChatClient> clients;
				if (ConnectedClients.TryGetValue(target, out clients))
				{
					recipients.AddRange(clients);
				}
			}
			string sender = UserId;
			foreach (ChatClient recipient in new HashSet<ChatClient>(recipients))
			{
				recipient.Deliver(() => recipient.listener.OnPrivateMessage(sender, message, channelName));
			}
			return true;
		}

		private void Deliver(Action action)
		{
			lock (pending)
			{
				pending.Enqueue(action);
			}
		}

		private void SetState(ChatState state)
		{
			State = state;
			listener.DebugReturn(DebugLevel.INFO, "ChatClient state: " + state);
			listener.OnChatStateChange(state);
		}
	}
}

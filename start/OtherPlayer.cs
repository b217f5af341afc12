using System;
using System.Collections.Generic;
using GARLETOR.SkyNet;
using online.common.services.accounts;
using online.common.services.invitation;
using online.common.services.matches;
using StandInServer;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// Another player of the game on their own device: one of the server stand-in's other users (by user id), whose
	/// actions reach the server as done from that device (an invitation to the player, the answer to the player's
	/// invitation, an attack on the player's defense team), who chats through a chat client made as the game makes its
	/// own, and who joins the player's real-time match through a SkyNet manager and Photon transport of its own. The
	/// player's game learns of the server's side at its next start call, and gets chat messages and the match's messages
	/// as they come.
	/// </summary>
	public static class OtherPlayer
	{
		public const string Commands = "as USERID invite | accept | reject | say TEXT | join [ROOM] | attack | link EMAIL PASSWORD";

		public static GameServer Server;

		private static readonly Dictionary<string, BlackcombOnlineManager> devices = new Dictionary<string, BlackcombOnlineManager>();
		private static online.common.services.photon.PhotonMessageHandler heard;

		/// <summary>Carries out "USERID ACTION [TEXT]"; false where the line names no action.</summary>
		public static bool Do(string line)
		{
			string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			long userId;
			if (Server == null || words.Length < 2 || !long.TryParse(words[0], out userId))
				return false;
			string text = words.Length > 2 ? words[2] : "";
			switch (words[1])
			{
				case "invite":
					Report(words[0], "invites the player", Server.Invite(userId, GameServer.TrooperRelationType) != null);
					return true;
				case "accept":
				case "reject":
					Report(words[0], words[1] + "s the player's invitation", Server.Answer(userId, words[1] == "accept" ? InvitationStatus.Accepted : InvitationStatus.Rejected) != null);
					return true;
				case "say":
					Say(words[0], text);
					return true;
				case "link":
					string[] login = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (login.Length != 2)
						return false;
					LinkExternalIdentityResult.Result linked = Server.LinkIdentity(words[0], ExternalIdentityProvider.Roadhouse.ToString(), login[0], login[1]);
					Report(words[0], "links " + login[0] + " (" + linked + ")", linked == LinkExternalIdentityResult.Result.SUCCESS);
					return true;
				case "join":
				case "attack":
					GameServer.Rival rival = Server.Rivals.Find(r => r.UserId == userId);
					if (rival == null)
						return false;
					if (words[1] == "join")
						Join(rival, text);
					else
						Report(words[0], "attacks the player's defense team and wins", Server.Attack(userId, MatchOutcome.Lose) != null);
					return true;
			}
			return false;
		}

		private static void Report(string userId, string what, bool done)
		{
			Debug.Log("[start] " + userId + " " + what + (done ? "" : ": not done"));
		}

		// The message goes out once the device's chat client is connected; the player's chat client prints what it gets.
		private static void Say(string userId, string text)
		{
			BlackcombOnlineManager device;
			if (!devices.TryGetValue(userId, out device))
			{
				device = new GameObject(userId + "'s device").AddComponent<BlackcombOnlineManager>();
				device.ConnectChat(userId, Guid.NewGuid().ToString("N"));
				devices[userId] = device;
			}
			BlackcombOnlineManager player = BlackcombOnlineManager.Instance;
			if (player != null && player.ChatMessageHandler != null && player.ChatMessageHandler != heard)
			{
				heard = player.ChatMessageHandler;
				heard.OnPhotonTextMessage += message => Debug.Log("[start] the player's chat gets: " + message.Message);
			}
			Action send = () => Report(userId, "says " + text, device.ChatClient.SendPrivateMessage(Server.Player.UserId, text));
			if (device.ChatClient.ChatReady)
				send();
			else
				device.ChatClient.OnChatReady += send;
		}
	
		// The device joins the player's room (the one named, else any) and plays the guest's part of the game's matchmaking:
		// it acknowledges the host's seed, answers the host's party with its own team (as the server holds it) and, told to
		// prepare the game, tells the host its game is ready (as the game's own client does once its battle is loaded).
		private static void Join(GameServer.Rival rival, string room)
		{
			string userId = rival.UserId.ToString();
			GameObject device = new GameObject(userId + "'s SkyNetManager");
			SkyNetManager skyNet = device.AddComponent<SkyNetManager>();
			SkyNetPhoton photon = device.AddComponent<SkyNetPhoton>();
			photon.PeerName = rival.Name;
			skyNet.Init(photon);
			MatchmakeMessageSender sender = new MatchmakeMessageSender(skyNet);
			skyNet.OnConnected += () => skyNet.Join(room.Length > 0 ? room : null);
			skyNet.OnRoomJoined += () => Report(userId, "joins the room " + skyNet.GetRoom().Id, true);
			skyNet.OnRoomJoinedFailure += () => Report(userId, "joins a room", false);
			skyNet.OnDataReceived += (code, content, peerId) =>
			{
				if (code == (byte)MatchmakeMessageHandler.MatchmakeCode.SeedSet)
					sender.SendSeedAck();
				else if (code == (byte)MatchmakeMessageHandler.MatchmakeCode.SetPlayerFormation)
					sender.SendCharacter(rival.Team);
				else if (code == (byte)MatchmakeMessageHandler.MatchmakeCode.StartRound)
				{
					Report(userId, "is told to prepare the game", true);
					skyNet.SendGameReady();
				}
			};
			skyNet.Connect();
		}
	}
}

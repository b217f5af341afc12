using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.players;
using common.x.tinyjson;
using GARLETOR;
using GARLETOR.SkyNet;
using Lornetro;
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
		// prepare the game, builds its battle as the game's own client does (its sim on the seed, the two parties, the
		// room's commands and ticks through the game's SkyNet synchro) and tells the host its game is ready. On its turns it
		// plays as a player taps: a basic attack of its acting character on a living enemy, then the attack's interaction.
		private static void Join(GameServer.Rival rival, string room)
		{
			string userId = rival.UserId.ToString();
			GameObject device = new GameObject(userId + "'s SkyNetManager");
			UnityEngine.Object.DontDestroyOnLoad(device);
			SkyNetManager skyNet = device.AddComponent<SkyNetManager>();
			SkyNetPhoton photon = device.AddComponent<SkyNetPhoton>();
			photon.PeerName = rival.Name;
			skyNet.Init(photon);
			skyNet.SetSynchro(new SynchroTurnBased(skyNet));
			MatchmakeMessageSender sender = new MatchmakeMessageSender(skyNet);
			int seed = 0;
			PlayerPartyRecord hostParty = null;
			BlackSimManager sim = null;
			skyNet.OnConnected += () => skyNet.Join(room.Length > 0 ? room : null);
			skyNet.OnRoomJoined += () => Report(userId, "joins the room " + skyNet.GetRoom().Id, true);
			skyNet.OnRoomJoinedFailure += () => Report(userId, "joins a room", false);
			skyNet.OnDataReceived += (code, content, peerId) =>
			{
				if (code == (byte)MatchmakeMessageHandler.MatchmakeCode.SeedSet)
				{
					seed = ((Dictionary<object, object>)content).Values.OfType<int>().First();
					sender.SendSeedAck();
				}
				else if (code == (byte)MatchmakeMessageHandler.MatchmakeCode.SetPlayerFormation)
				{
					JSON.MakeInto<PlayerPartyRecord>(JSON.Load(((Dictionary<object, object>)content).Values.OfType<string>().First()), out hostParty);
					sender.SendCharacter(rival.Team);
				}
				else if (code == (byte)MatchmakeMessageHandler.MatchmakeCode.StartRound)
				{
					Report(userId, "is told to prepare the game", true);
					sim = Battle(skyNet, seed, rival.Team, hostParty);
					skyNet.SendGameReady();
				}
			};
			skyNet.OnRoundStarted += () => Play(userId, skyNet, sim);
			skyNet.Connect();
		}

		// The guest's battle as BlackUnitySim makes it (the host is Team1), with no scene: the sim ticks on the synchro's ticks.
		private static BlackSimManager Battle(SkyNetManager skyNet, int seed, PlayerPartyRecord own, PlayerPartyRecord host)
		{
			BlackSimSkyNetSynchro synchro = new BlackSimSkyNetSynchro(skyNet);
			BlackSimManager sim = new BlackSimManager(GameLoader.DataManager, seed, true, false, GameLoader.FirstTurnDecider);
			sim.SimSynchro = synchro;
			SimBehaviourTreeData trees = new SimBehaviourTreeData(new BehaviourTreeLoaderBundles(null), online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 7234));
			trees.LoadAll(sim.dataManager);
			sim.BTreeCollection = trees.BtreeCollection;
			new UnitySimDriver(sim, synchro);
			sim.SetupScenario(new SimScenarioManager(GameLoader.DataManager).GenerateMultiplayerScenarioData(own, host, false, null));
			sim.Tick();
			return sim;
		}

		// The round starts as BlackUnitySim.StartGame starts it; then the device answers its turns and its interactions a
		// moment after its sim asks for them, and leaves the room when the game ends.
		private static void Play(string userId, SkyNetManager skyNet, BlackSimManager sim)
		{
			SimPlayerChallenger own = sim.GetLocalPlayerChallenger();
			bool answering = false;
			Action<SimCommand> answer = command =>
			{
				answering = true;
				skyNet.StartCoroutine(Answer(sim, command, () => answering = false));
			};
			sim.OnPostTick += () =>
			{
				BlackSimState state = sim.ActiveState;
				if (answering || state.matchReferee.IsGameOver || !state.matchReferee.IsWaitingForActions || sim.GetCurrentTurnChallenger() != own)
					return;
				SimPlayerAgent agent = own.playerAgents.Find(a => a.HasTurn());
				SimPlayerAgent target = sim.GetLivingCharactersOfOtherFaction(own.faction).FirstOrDefault();
				if (agent != null && target != null)
				{
					Report(userId, "attacks", true);
					answer(new SimCommandChooseAction(agent.GetObjectId(), target.GetObjectId(), agent.GetActionId(SimActionType.Basic), -1));
				}
			};
			sim.OnSimEvents += events =>
			{
				foreach (SimEvent simEvent in events)
				{
					if (simEvent.type == (int)BlackSimEvent.Type.InteractionInvoke && simEvent.iData[1] == 0 && ((SimPlayerAgent)simEvent.source).faction == own.faction)
						answer(new SimCommandResultInteraction((int)InteractionResultType.GOOD, true));
					else if (simEvent.type == (int)BlackSimEvent.Type.GameEnded)
					{
						Report(userId, "plays the match to its end and " + (sim.IsLocalPlayerWin() ? "wins" : "does not win"), true);
						skyNet.Disconnect();
					}
				}
			};
			sim.ActiveState.SetAvailablePeriods(new List<SimTimePeriods> { SimTimePeriods.Present });
			sim.StartGame();
			sim.SimSynchro.InduceTick();
		}

		// As the game's CommandPreprocessor does with a player's command: it goes to the room and the sim ticks on it. An
		// action is picked on the HUD, which the battle's autoplay turns off: none goes once the match plays on autoplay.
		private static System.Collections.IEnumerator Answer(BlackSimManager sim, SimCommand command, Action done)
		{
			yield return new WaitForSeconds(1.5f);
			done();
			if (command is SimCommandChooseAction && sim.ActiveState.IsAutoplay)
				yield break;
			sim.SimSynchro.AddCommand(command);
			sim.SimSynchro.InduceTick();
		}
	}
}

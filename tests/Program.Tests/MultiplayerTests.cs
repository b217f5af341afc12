using System;
using System.Collections.Generic;
using System.Threading;
using GARLETOR.SkyNet;
using blackcomb.common.services.players;
using Lornetro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	// Real-time multiplayer: the game's BlackMultiplayer with its matchmaking and gameplay states against an
	// opponent made of a second SkyNetManager, both through SkyNetPhoton over the Photon LoadBalancing stand-in.
	public class MultiplayerTests : IDisposable
	{
		/// <summary>
		/// Runs after every test, including failed ones, so a registered manager or static network
		/// state never leaks into the next test.
		/// </summary>
		public void Dispose()
		{
			ServiceLocator.Unregister<SkyNetManager>();
			BlackMultiplayer.ResetStaticVariables();
			SkyNetPhoton.ResetStaticVariables();
			FrameLoop.Reset();
		}

		/// <summary>
		/// Builds one peer on its own GameObject, giving the Photon transport the name that other
		/// peers see as the player's name.
		/// </summary>
		static SkyNetManager MakePeer(string name, out SkyNetPhoton photon)
		{
			GameObject go = new GameObject(name);
			SkyNetManager manager = go.AddComponent<SkyNetManager>();
			photon = go.AddComponent<SkyNetPhoton>();
			photon.PeerName = name;
			return manager;
		}

		/// <summary>
		/// Builds the game's multiplayer object as the registered SkyNetManager, named "player".
		/// Its transport is parented under that object, and the matchmaking and gameplay states are
		/// added beside it.
		/// </summary>
		static BlackMultiplayer MakeGame(out MatchmakeMultiplayer matchmake)
		{
			SkyNetPhoton photon;
			// Unregisters first, so a manager left registered by an earlier call is replaced and
			// not registered twice.
			ServiceLocator.Unregister<SkyNetManager>();
			ServiceLocator.Register<SkyNetManager>(MakePeer("player", out photon));

			GameObject go = new GameObject("Multiplayer");
			photon.transform.SetParent(go.transform, false);
			BlackMultiplayer multiplayer = go.AddComponent<BlackMultiplayer>();
			matchmake = go.AddComponent<MatchmakeMultiplayer>();
			go.AddComponent<GameplayMultiplayer>();
			return multiplayer;
		}

		static void Reset()
		{
			FrameLoop.Reset();
			SkyNetPhoton.ResetStaticVariables();
			SkyNetManager.ResetStaticVariables();
			BlackMultiplayer.ResetStaticVariables();
		}

		[Fact]
		public void GuestJoinsTheHostsRoomTakesItsSeedAndStartsTheRoundWithIt()
		{
			Reset();
			SkyNetPhoton hostPhoton;
			SkyNetManager host = MakePeer("host", out hostPhoton);
			host.Init(hostPhoton);
			List<byte> hostReceived = new List<byte>();
			int readyPeer = 0;
			host.OnDataReceived += (code, content, sender) => hostReceived.Add(code);
			host.OnPeerGameReady += peer => readyPeer = peer;
			host.Connect();
			FrameLoop.RunFrames(2);
			host.Host("duel", new HostOptions { isPublic = true, maxPlayers = 2 });
			// The host's peer list counts itself, so a count of 1 means the room exists before the
			// game tries to join it.
			Assert.True(FrameLoop.RunUntil(() => host.GetPeerList().Count == 1, 10));

			MatchmakeMultiplayer matchmake;
			BlackMultiplayer multiplayer = MakeGame(out matchmake);
			bool joined = false, roundStarted = false;
			multiplayer.OnRoomJoined += () => joined = true;
			multiplayer.OnRoundStarted += () => roundStarted = true;
			multiplayer.Connect();
			FrameLoop.RunFrames(2);
			matchmake.Join("duel");
			Assert.True(FrameLoop.RunUntil(() => joined && host.GetPeerList().Count == 2, 10));
			Assert.False(multiplayer.IsHost);
			// The game joined second, so it is player sequence 2 and not the host. Even so, player
			// one's name is its own, "player", and player two's is the host's.
			Assert.Equal(2, multiplayer.MyPlayerSequence);
			Assert.Equal("player", multiplayer.GetPlayerOneName());
			Assert.Equal("host", multiplayer.GetPlayerTwoName());

			// The host sends seed 4242. The ack arriving back at the host confirms that the game
			// handled the seed before matchSeed is checked.
			new MatchmakeMessageSender(host).SendSeed(4242);
			Assert.True(FrameLoop.RunUntil(() => hostReceived.Contains((byte)MatchmakeMessageHandler.MatchmakeCode.SeedAck), 10));
			Assert.Equal(4242, multiplayer.matchSeed);

			multiplayer.OnGameReady();
			Assert.True(FrameLoop.RunUntil(() => readyPeer != 0, 10));
			// The ready signal the host receives must come from the game's own player id.
			Assert.Equal(multiplayer.PlayerId, readyPeer);
			host.StartRound();
			Assert.True(FrameLoop.RunUntil(() => roundStarted, 10));
			Assert.True(multiplayer.IsRoundRunning());
			Assert.Empty(FrameLoop.Exceptions);
		}

		// A real-time match from the start, the game's own way (a development build's debug console: Start PVP, the
		// team, a hosted room), the first battle of a run of a player past the first tutorial, which another player's device
		// joins: the round starts once both games are ready, the battle's agents take the field with their health bars, the
		// player's attacks and the device's, whoever moves first, then the player's autoplay (a command of the battle, which
		// reaches the device) play the match to its end on both devices, and the end goes on to the results and home,
		// whoever wins (the seed and the taps' timing decide it; a lost match's killed screen exits to the results).
		[Fact]
		public void RealTimeMatchFromTheStartPlaysToItsEndOnBothDevicesAlsoOnAutoplayAndGoesOnToItsResults()
		{
			string data = StartRun.NewData();
			// The first run plays through the opening battle and home, so the second run, on the
			// same data, starts as a player past the first tutorial.
			StartRun.Play(data, "tap Start_Btn;wait 4;tap blocker;wait 15;tap AutoPlay_Btn;wait 30;tap Progress_Btn;wait 3;tap Proceed_Btn;wait 3;tap Ok_Btn;wait 3;tap Home_Btn;wait 10");
			// The debug console is opened with a four-finger tap, which needs the development flag
			// passed to this run. After the joined match is shown, two rounds each tap an attack
			// and touch, then autoplay plays the rest.
			string log = StartRun.Play(data, "wait 4;tap claimBtn;wait 4;tap Ok_Btn;wait 3;fingers 4;wait 1;tap Start PVP;wait 5;fingers 4;" +
				"tap Battle_Btn;wait 3;tap Create_Room_Btn;wait 3;as 2001 join;wait 8;show" +
				string.Concat(System.Linq.Enumerable.Repeat(";tap BasicAttack_Btn;wait 0.5;touch;wait 6", 2)) +
				";tap AutoPlay_Btn;wait 30;tap Exit_Btn;wait 15;show;tap Progress_Btn;wait 3;tap Home_Btn;wait 10;show", "--development");
			// The expected lines are checked as log text; the order they are listed in follows the
			// script, from joining through results to the home screen.
			StartRun.Shows(log, "2001 joins the room", "2001 is told to prepare the game", "[show] stack: GameplayScreen", "slider Bar_Health: 1",
				"> tap AutoPlay_Btn", "2001 plays the match to its end", "[show] stack: GameplayScreen > GameStarsScreen > GameRewardsScreen",
				"> tap Progress_Btn", "[show] stack: HomeScreen");
		}

		[Fact]
		public void HostSendsTheMatchSeedOnlyOnceTheSecondPlayerHasJoined()
		{
			Reset();
			MatchmakeMultiplayer matchmake;
			BlackMultiplayer multiplayer = MakeGame(out matchmake);
			bool joined = false;
			multiplayer.OnRoomJoined += () => joined = true;
			multiplayer.Connect();
			FrameLoop.RunFrames(2);
			matchmake.Host("duel");
			Assert.True(FrameLoop.RunUntil(() => joined, 10));
			// The game hosted this time, so the bare peer below joins as the guest.
			Assert.True(multiplayer.IsHost);

			SkyNetPhoton guestPhoton;
			SkyNetManager guest = MakePeer("guest", out guestPhoton);
			guest.Init(guestPhoton);
			List<object> seeds = new List<object>();
			guest.OnDataReceived += (code, content, sender) =>
			{
				if (code == (byte)MatchmakeMessageHandler.MatchmakeCode.SeedSet)
				{
					// The seed message's content is a dictionary, and its values are collected, so
					// an extra or repeated seed would show up in the list below.
					seeds.AddRange(((Dictionary<object, object>)content).Values);
				}
			};
			guest.Connect();
			FrameLoop.RunFrames(2);
			// No seed may arrive before the guest has joined, even though it is connected.
			Assert.Empty(seeds);
			guest.Join(null);

			Assert.True(FrameLoop.RunUntil(() => seeds.Count > 0, 10));
			// Exactly one seed must arrive, and it must be the same value the host uses as its own
			// match seed.
			Assert.Equal(new object[] { multiplayer.matchSeed }, seeds);
			Assert.Empty(FrameLoop.Exceptions);
		}

		[Fact]
		public void HostGivenTheGuestsPartyTellsTheGuestToPrepareAndMovesToGameplay()
		{
			Reset();
			MatchmakeMultiplayer matchmake;
			BlackMultiplayer multiplayer = MakeGame(out matchmake);
			bool joined = false;
			multiplayer.OnRoomJoined += () => joined = true;
			multiplayer.Connect();
			FrameLoop.RunFrames(2);
			matchmake.Host("duel");
			Assert.True(FrameLoop.RunUntil(() => joined, 10));

			SkyNetPhoton guestPhoton;
			SkyNetManager guest = MakePeer("guest", out guestPhoton);
			guest.Init(guestPhoton);
			List<byte> guestReceived = new List<byte>();
			guest.OnDataReceived += (code, content, sender) => guestReceived.Add(code);
			guest.Connect();
			FrameLoop.RunFrames(2);
			guest.Join("duel");
			// The guest waits for the seed first, so the room is set up before the party is sent.
			Assert.True(FrameLoop.RunUntil(() => guestReceived.Contains((byte)MatchmakeMessageHandler.MatchmakeCode.SeedSet), 10));

			new MatchmakeMessageSender(guest).SendCharacter(new PlayerPartyRecord
			{
				playerLevel = 12,
				assignedEddies = new[] { new EddieBattleCharacter { characterDefId = 301, level = 5 } },
				assignedAllies = new BattleCharacter[0]
			});
			// This wait's result is not checked here; the next assertion fails with the list
			// contents if the start-round message never came.
			FrameLoop.RunUntil(() => guestReceived.Contains((byte)MatchmakeMessageHandler.MatchmakeCode.StartRound), 10);

			Assert.Contains((byte)MatchmakeMessageHandler.MatchmakeCode.StartRound, guestReceived);
			Assert.Equal(12, multiplayer.opponentPlayerParty.playerLevel);
			Assert.Equal(301, multiplayer.opponentPlayerParty.assignedEddies[0].characterDefId);
			// Receiving the guest's party must leave the host holding that party's level and first
			// character and switch its gameplay state on.
			Assert.True(multiplayer.GetComponent<GameplayMultiplayer>().enabled);
		}

		[Fact]
		public void LockStepPeersAgreeUntilTheFirstTickWhoseFrameHashesDiffer()
		{
			Reset();
			SkyNetPhoton hostPhoton, guestPhoton;
			SkyNetManager host = MakePeer("host", out hostPhoton);
			SkyNetManager guest = MakePeer("guest", out guestPhoton);
			host.Init(hostPhoton);
			guest.Init(guestPhoton);
			// Both sides synchronize in lock step with the same constructor value of 10.
			SynchroLockStep hostSynchro = new SynchroLockStep(host, 10);
			SynchroLockStep guestSynchro = new SynchroLockStep(guest, 10);
			host.SetSynchro(hostSynchro);
			guest.SetSynchro(guestSynchro);
			hostSynchro.OnBeforeTick = tick => host.SetLocalFrameSync(tick, (ulong)tick + 1, "host state");
			// The guest reports a frame hash of tick + 1 on every tick except tick 5, where it
			// reports 999 while the host reports 6, so 5 is the first tick whose hashes differ.
			guestSynchro.OnBeforeTick = tick => guest.SetLocalFrameSync(tick, tick == 5 ? 999UL : (ulong)tick + 1, "guest state");
			int desyncAt = -1;
			// The desync callback records the tick before the synchro's current input count, which
			// is the tick that failed.
			hostSynchro.OnDesync = () => desyncAt = hostSynchro.TickCountInputNet - 1;

			host.Connect();
			guest.Connect();
			FrameLoop.RunFrames(2);
			host.Host("duel", new HostOptions { isPublic = true, maxPlayers = 2 });
			FrameLoop.RunFrames(2);
			guest.Join("duel");
			Assert.True(FrameLoop.RunUntil(() => host.GetPeerList().Count == 2 && guest.GetPeerList().Count == 2, 10));
			host.StartRound();

			DateTime giveUp = DateTime.UtcNow.AddSeconds(10);
			// Steps frames in real time with short sleeps, up to ten seconds, until a desync is
			// seen.
			while (desyncAt < 0 && DateTime.UtcNow < giveUp)
			{
				FrameLoop.Step();
				Thread.Sleep(2);
			}
			Assert.Equal(5, desyncAt);
			// The guest's round is still running after the host has seen the desync, and the host
			// has stored the guest's 999 hash for tick 5.
			Assert.True(guest.IsRoundRunning);
			Assert.Equal(999UL, host.GetNetFrameSync(guest.Peer.Id, 5).hash);
			Assert.Empty(FrameLoop.Exceptions);
		}
	}
}

/*
 * Plain data holders for the asynchronous PvP client: a per-call response cache, the parameters
 * EndMatch packs into its request, start and end match summaries, and the per-defender attack
 * history. AttackHistoryCache is the only type here written to disk, through its Serialize and
 * Deserialize pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using blackcomb;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.players;
using blackcomb.common.services.teamdecks;
using common.x.systemex;
using DordaLia;
using online.client;
using online.client.bootstrap;
using online.client.services;
using online.client.services.healthcheck;
using online.client.services.itemtx;
using online.client.services.leaderboards;
using online.client.services.social;
using online.common.bootstrap.errorreporting;
using online.common.services;
using UnityEngine;
using blackcomb.client.services.challenges;

namespace blackcomb.client.services.asyncpvp {

	internal class APVPCachedResponse {
		/// <summary>
		/// Set from the client's UTC clock through ToUnixTime when the response is stored. The
		/// client subtracts it from the current time and compares the result with a cooldown such
		/// as MinSecondsBetweenServerCalls.
		/// </summary>
		internal long lastCachedTime;
		internal object response;
	}

	internal class APVPCallCache {
		/// <summary>
		/// Keyed by the response type's Name, so each kind of call holds at most one cached
		/// response: the latest Ok one.
		/// </summary>
		internal IDictionary<string, APVPCachedResponse> reponseByName = new Dictionary<string, APVPCachedResponse>();
	}

	public class APVPMatchEndParameters {
		public long attackerUserID;
		public long defenderUserID;
		public long matchId;
		public online.common.services.matches.MatchOutcome matchOutcome;
		public byte[] commandLogData;
		public ulong hash;
		public int frameCount;
		public List<long> killedCharacterDefIds;
		public Stat[] stats;
		public String clientVersion;

		public String PlayedEvent { get; set;}
		public String WonEvent {get; set;}

		public Dictionary<string, string> usedSkills;
		/// <summary>
		/// When true, EndMatch counts a Drop, Lose or Error outcome against defenderUserID in the
		/// attack history.
		/// </summary>
		public bool updateAttackCache;
	}

	public class StarRewardResult {
		public match.StarRewardState State;
		public int Value;
	}

	public class APVPMatchStartInfo {
		public Dictionary<long, int> startCharacterXps = new Dictionary<long, int>();
		public Lornetro.SimModifierHelper activeModifiers;
	}

	public class APVPMatchEndInfo {
		public List<StarRewardResult> StarRewards = new List<StarRewardResult>();
	}



	public class AttackHistoryCache: DordaLia.ICustomSerializer<AttackHistoryCache> {
		/// <summary>
		/// Maps a defender's user ID, as decimal text, to an attack count, also as text. Readers
		/// parse the count with int.TryParse.
		/// </summary>
		public Dictionary<string, string> history = new Dictionary<string, string>(10);
		public virtual void Serialize(BinaryWriter s) {
			CustomSerializerUtils.SerializeStringStringDictionary(s, history);
		}
		public virtual void Deserialize(BinaryReader s) {
			// Replaces the whole dictionary with the deserialized one rather than merging into it.
			history = CustomSerializerUtils.DeserializeStringStringDictionary(s);
		}
	}
}

/*
 * Fetches another player's inventory from the server and regroups its item summaries into
 * characters, each with talisman and costume arrays, plus loose talismans. Results are cached per
 * user id, stamped with the server time they were built. For 15 minutes RequestRemoteInspect
 * answers from the cache with a ready-made success response that carries no item summaries, so
 * callers must read the cached player through GetRemotePlayerWithId. Only a live success rebuilds
 * the entry and raises onRemoteInspectSuccess; failures are logged and set ServerResponse.
 */
using blackcomb.client;
using blackcomb.client.services;
using blackcomb.common.services.players;
using System;
using System.Linq;
using online.client.bootstrap;
using System.Collections.Generic;
using blackcomb.common.services.inventory;
using online.common.services.photon;
using online.client.services.healthcheck;

namespace blackcomb.common.services.inspect {
	public class BlackcombRemotePlayer {
		public DateTime lastUpdated { get; set; }
		public BlackcombRemoteCharacter[] characters {get; set;}
		// slot 1 is the character so we have to extract it from here
		public IItemDataProvider[] inventoryTalismans {get; set;}
	}

	public class BlackcombRemoteCharacter {
		public IItemDataProvider characterData {get; set;}
		public IItemDataProvider[] talismanData {get; set;}
		public IItemDataProvider[] costumeData {get; set;}
	}

	public class BlackcombRemoteInspectClient : AbstractServiceClient {
		/// <summary>
		/// Slot ids from item summaries: 1 fills characterData, 101 and 201 are subtracted to index
		/// the talisman and costume arrays, and 1003 goes to the player's loose talisman list.
		/// </summary>
		private const long CharacterDataSlot = 1L;
		private const long FirstCharacterTalismanSlot = 101L;
		private const long FirstCostumeSlot = 201L;
		private const long TalismanSlot = 1003L;

		public event Action<BlackcombRemoteInspectResponse> onRemoteInspectSuccess;
		public ServerResponseState ServerResponse { get; set; }
		private IServerDateTimeProvider _serverDateTimeProvider;

		/// <summary>
		/// Never evicted; an entry is only overwritten by a later successful live inspect for the
		/// same user.
		/// </summary>
		private Dictionary<long, BlackcombRemotePlayer> remotePlayersCache = new Dictionary<long, BlackcombRemotePlayer>();

		public BlackcombRemoteInspectClient(RequestFactory requestFactory, IServerDateTimeProvider serverDateTimeProvider) : base( requestFactory ) {
			_serverDateTimeProvider = serverDateTimeProvider;
		}

		private void UpdateRemotePlayerCache(long userId, BlackcombRemotePlayer player) {
			remotePlayersCache[userId] = player;
		}

		/// <summary>
		/// Throws KeyNotFoundException for an id never cached; RequestRemoteInspect checks
		/// ContainsKey before calling it.
		/// </summary>
		public BlackcombRemotePlayer GetRemotePlayerWithId(long userId) {
			return remotePlayersCache[userId];
		}

		public IServiceRequest<BlackcombRemoteInspectResponse> RequestRemoteInspect(long userId) {
			var curTime = _serverDateTimeProvider.ProjectedServerTime.Value;
			// Fresh while built no more than 15 minutes before current server time, e.g. built at
			// 10:00 it is served from cache through 10:15.
			if (remotePlayersCache.ContainsKey(userId) && GetRemotePlayerWithId(userId).lastUpdated >= curTime.AddMinutes(-15)) {
				BlackcombRemoteInspectResponse resp = new BlackcombRemoteInspectResponse() {result = BlackcombRemoteInspectResponse.Result.SUCCESS, remoteUserId = userId, remoteItemSummaries = new InventoryItemSummaryDto[0]};
				return new MockServiceRequest<BlackcombRemoteInspectRequest, BlackcombRemoteInspectResponse>().WithMockSuccess(resp);
			}

			var req = new BlackcombRemoteInspectRequest {
				remoteUserId = Convert.ToInt64( userId ),
			};

			return CreatePostServiceRequest<BlackcombRemoteInspectRequest, BlackcombRemoteInspectResponse>()
				.WithPostBody( req )
				.WithSuccessHandler( RemoteInspectSuccessHandler )
				.WithFailureHandler( RemoteInspectFailureHandler );
		}

		private void RemoteInspectSuccessHandler( BlackcombRemoteInspectResponse resp ) {
			if (resp.result == BlackcombRemoteInspectResponse.Result.SUCCESS) {
				InventoryItemSummaryDto[] remoteInventory = resp.remoteItemSummaries;
				BlackcombRemotePlayer remotePlayer = GetBlackcombRemotePlayer(remoteInventory);
				UpdateRemotePlayerCache(resp.remoteUserId, remotePlayer);
				if (onRemoteInspectSuccess != null) {
					onRemoteInspectSuccess(resp);
				}
			}
		}

		/// <summary>
		/// Logs with or without the description and returns true for every failure.
		/// </summary>
		private bool RemoteInspectFailureHandler( IRequestInfo failedRequest, int reason, string description = null ) {
			if (description != null) {
				GARLETORDebug.LogError( "Failed to RemoteInspect. Reason: "+reason+" Description: "+description );
			} else {
				GARLETORDebug.LogError("Failed to RemoteInspect. Reason: "+reason);
			}
			ServerResponse = ServerResponseState.Failure;
			return true;
		}

		public BlackcombRemotePlayer GetBlackcombRemotePlayer(InventoryItemSummaryDto[] remoteInstances) {
			Dictionary<long, BlackcombRemoteCharacter> characterInstances = new Dictionary<long, BlackcombRemoteCharacter>();
			List<IItemDataProvider> inventoryTalismans = new List<IItemDataProvider>();

			// Summaries sharing itemSlotSequence form one character, created on first sight but
			// stored only when one of its slots matches a character branch, so a 1003 or unknown
			// slot creates no entry.
			foreach ( InventoryItemSummaryDto summary in remoteInstances ) {
				long slotSequence = Convert.ToInt64(summary.itemSlotSequence);
				long slotId = Convert.ToInt64( summary.itemSlot_id );

				BlackcombRemoteCharacter character = null;
				// the first occurance of character id in available summaries can be used to initialize character
				// using summaries, we're able to restore characterData, talismanData and costumeData
				if (characterInstances.ContainsKey(slotSequence)) {
					character = characterInstances[slotSequence];
				} else {
					character = new BlackcombRemoteCharacter();
					character.talismanData = new IItemDataProvider[ SlotId.CHARACTER_TALISMAN_SLOTS.Length ];
					character.costumeData = new IItemDataProvider[ SlotId.CHARACTER_COSTUME_SLOTS.Length ];
				}

				if ( slotId == CharacterDataSlot ) {
					character.characterData = new InventoryItemSummaryWrapper(summary);
					characterInstances[slotSequence] = character;
				}  else if (SlotId.IsCharacterTalisman(slotId)) {
					// Index is the offset from the range start, e.g. slot 103 goes to index 2;
					// SlotId's talisman range must begin at 101 and fit the array length.
					int talismanSlot = Convert.ToInt32(summary.itemSlot_id) - Convert.ToInt32(FirstCharacterTalismanSlot);
					character.talismanData[talismanSlot] = new InventoryItemSummaryWrapper(summary);
					characterInstances[slotSequence] = character;
				} else if (SlotId.IsCostume(slotId)) {
					int costumeSlot = Convert.ToInt32(summary.itemSlot_id) - Convert.ToInt32(FirstCostumeSlot);
					character.costumeData[costumeSlot] = new InventoryItemSummaryWrapper(summary);
					characterInstances[slotSequence] = character;
				} else if (slotId == TalismanSlot) {
					inventoryTalismans.Add(new InventoryItemSummaryWrapper(summary));
				}
			}

			BlackcombRemotePlayer remotePlayer = new BlackcombRemotePlayer();
			// This stamp is what the 15-minute freshness check compares against.
			remotePlayer.lastUpdated = _serverDateTimeProvider.ProjectedServerTime.Value;
			// Character order follows dictionary enumeration, not slot sequence.
			remotePlayer.characters = characterInstances.Values.ToArray();
			remotePlayer.inventoryTalismans = inventoryTalismans.ToArray();

			return remotePlayer;
		}
	}
}

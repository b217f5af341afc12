/*
 * Tracks which items, secret locations, difficulties, fragment types and fragment claims should
 * still be flagged as new, along with counter baselines and seen flags used for badge counts.
 * SetValues loads saved state first; after that the Add methods record new entries, the Is and Was
 * methods answer queries, and the Mark methods move entries out of the new sets. Items are held
 * twice, per tag in NewItemsByTag and flattened in allNewItems, and every item method keeps both
 * in step. Tag names become ids through GetTag, which reads the item definition tags from the item
 * transaction client.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using online.common.services.itemtx;

namespace blackcomb.client
{
	public class BlackcombInGameNotificationsClient
	{
		/// <summary>
		/// Saved state passed to SetValues; any collection left null is replaced by an empty one
		/// there, and a null nItemsByTag also empties the flat new-item set.
		/// </summary>
		public class InitializationValues
		{
			public int                                      numOfSouls { get; set; }
			public int                                      numOfRequests { get; set; }
			public int                                      completedChallenges { get; set; }
			public int                                      completedAchievements { get; set; }
			public int                                      newAchievements { get; set; }
			public long                                     challengeEndTime { get; set; }
			public Dictionary<long, List<long>>             nItemsByTag { get; set; }
			public List<int>                                nDifficulties { get; set; }
			public List<int>                                nNotifiedDifficulties { get; set; }
			public List<string>                             nSimpleNotificationsNotified { get; set; }
			public Dictionary<long, LocationNotificationState> nSecretLocations { get; set; }
			public List<int>                                nFragmentTypes { get; set; }
			public List<int>                                nFragmentClaims { get; set; }
			public List<int>                                nNotifiedFragmentTypes { get; set; }
			public bool 							        pvpStoreSeen { get; set; }
			public bool 							        pvpRewardTabSeen { get; set; }
		}

		/// <summary>
		/// Per-quest flags; the constructor repeats the field initializers, so a fresh entry starts
		/// as new with its first notification not yet shown.
		/// </summary>
		[Serializable]
		public class LocationNotificationState
		{
			public bool isNew = true;
			public bool initialNotificationShown;

			public LocationNotificationState()
			{
				isNew = true;
				initialNotificationShown = false;
			}
		}
		
		/// <summary>
		/// Source of item definition tags, tag links and inventory instances; GetTag,
		/// GetNumItemsByTag and UpdateItemDeltas all read from it.
		/// </summary>
		private online.client.services.itemtx.ItemTxClient itemTxClient = null;
		
		/// <summary>
		/// Flat, duplicate-free union of every list in NewItemsByTag, so IsNewItem(long) and
		/// NumberOfNewItems() need no walk over the tags; an item new under two tags counts once
		/// here.
		/// </summary>
		private List<long> allNewItems = new List<long>();
		public Dictionary<long, List<long>> NewItemsByTag { get; private set; }
		public Dictionary<long, LocationNotificationState> NewSecretLocations { get; private set; }
		public List<int> NewDifficulties { get; private set; }
		public List<int> NotifiedDifficulties { get; private set; }
		/// <summary>
		/// Baseline soul total; NumberOfNewSouls reports how far the current inventory total has
		/// risen above it.
		/// </summary>
		public int NumberOfSouls { get; private set; }
		/// <summary>
		/// Baseline request count that NumberOfNewRequests compares against.
		/// </summary>
		public int NumberOfRequests { get; private set; }
		public List<string> SimpleNotificationsNotified { get; private set; }
		public bool PvpBtnSeen { get; set; }
		public int PvpDefenseHistoryDelta { get; private set; }
		public bool PvpDefenseHistoryDeltaSeen { get; private set; }
		public bool PvpStoreSeen { get; private set; }
		public bool PvpRewardsTabSeen { get; private set; }
		public int CompletedChallenges { get; private set; }
		public int CompletedMissions { get; private set; }
		public int CompletedAchievements { get; private set; }
		public int NewMissions { get; private set; }
		public int NewAchievements { get; private set; }
		public bool IsDailyChallengeReset { get; private set; }
		public long ChallengeEndTime { get; private set; }
		public List<int>			NewFragmentTypes { get; private set; }
		public List<int>			NewFragmentClaims { get; private set; }
		public List<int>			NotifiedFragmentTypes { get; private set; }
		public List<int>			NotifiedFragmentClaims { get; private set; }

		public BlackcombInGameNotificationsClient(online.client.services.itemtx.ItemTxClient itemTxClient)
		{
			this.itemTxClient = itemTxClient;

			NewItemsByTag = new Dictionary<long, List<long>>();
			NewDifficulties = new List<int>();
			NotifiedDifficulties = new List<int>();
			NewSecretLocations = new Dictionary<long, LocationNotificationState>();
			SimpleNotificationsNotified = new List<string>();
			NewFragmentTypes = new List<int>();
			NewFragmentClaims = new List<int>();
			NotifiedFragmentTypes = new List<int>();
			NotifiedFragmentClaims = new List<int>();
		}

		public void SetValues(InitializationValues initValues)
		{
			NumberOfSouls = initValues.numOfSouls;
			NumberOfRequests = initValues.numOfRequests;
			CompletedChallenges = initValues.completedChallenges;
			CompletedAchievements = initValues.completedAchievements;
			NewAchievements = initValues.newAchievements;
			ChallengeEndTime = initValues.challengeEndTime;
			// The given collections are kept by reference, not copied, so later Add and Mark calls
			// change the caller's objects too.
			NewDifficulties = initValues.nDifficulties ?? new List<int>();
			NotifiedDifficulties = initValues.nNotifiedDifficulties ?? new List<int>();
			NewSecretLocations = initValues.nSecretLocations ?? new Dictionary<long, LocationNotificationState>();
			SimpleNotificationsNotified = initValues.nSimpleNotificationsNotified ?? new List<string>();
			NewFragmentTypes = initValues.nFragmentTypes ?? new List<int>();
			NewFragmentClaims = initValues.nFragmentClaims ?? new List<int>();
			NotifiedFragmentTypes = initValues.nNotifiedFragmentTypes ?? new List<int>();
			
			// The defense history delta is never taken from the saved values; it restarts at zero
			// and unseen on every load.
			PvpDefenseHistoryDeltaSeen = false;
			PvpDefenseHistoryDelta = 0;

			PvpStoreSeen = initValues.pvpStoreSeen;
			PvpRewardsTabSeen = initValues.pvpRewardTabSeen;

			if (initValues.nItemsByTag != null)
			{
				NewItemsByTag = initValues.nItemsByTag;

				// Rebuild the flat set from scratch; the Contains check drops an id listed under
				// several tags, e.g. id 5 under tags 1 and 2 is stored once.
				allNewItems.Clear();
				foreach (List<long> itemInstanceList in NewItemsByTag.Values)
				{
					foreach (long itemInstanceId in itemInstanceList)
					{
						if (!allNewItems.Contains(itemInstanceId)) allNewItems.Add(itemInstanceId);
					}
				}
			}
			else
			{
				// Only the flat set is emptied here; NewItemsByTag keeps whatever it held before.
				this.allNewItems.Clear();
			}
		}

		/// <summary>
		/// Looks up a tag id by exact name; returns 0 when the client is not initialized or no tag
		/// has that name, so the string overloads then work on tag 0.
		/// </summary>
		public long GetTag(string tagname)
		{
			if (itemTxClient.initialized)
			{
				online.common.services.itemtx.ItemDefTagDTO tag = itemTxClient.GetItemTxs().itemDefTags.Find(t => t.name == tagname);
				if (tag != null) {
					return tag.id;
				}
			}

			return 0;
		}

		/// <summary>
		/// Sums the quantity of every inventory instance under the named tag rather than counting
		/// instances; a null result from the client gives 0.
		/// </summary>
		private int GetNumItemsByTag(string tagname)
		{
			int itemQuantity = 0;

			List<online.common.services.itemtx.ItemInstanceDTO> inventoryItemInstances = itemTxClient.GetItemInstancesByTag(GetTag(tagname));
			
			if (inventoryItemInstances != null)
			{
				for (int i = 0; i < inventoryItemInstances.Count; ++i)
				{
					itemQuantity += inventoryItemInstances[i].quantity;
				}
			}
			
			return itemQuantity;
		}

		/// <summary>
		/// Answers from the flat set, so membership under any tag counts.
		/// </summary>
		public bool IsNewItem(long itemInstanceID)
		{
			return allNewItems.Contains(itemInstanceID);
		}

		/// <summary>
		/// Only the given tag's list is checked; an unknown tag gives false.
		/// </summary>
		public bool IsNewItem(long itemInstanceID, long tag)
		{
			if (NewItemsByTag.ContainsKey(tag))
			{
				List<long> itemInstanceList = NewItemsByTag[tag];
				return itemInstanceList.Contains(itemInstanceID);
			}

			return false;
		}

		public bool IsNewItem(long itemInstanceID, string tagname)
		{
			return IsNewItem(itemInstanceID, GetTag(tagname));
		}

		/// <summary>
		/// Removes the id from the flat set and from every tag list, not just one tag; returns
		/// false and changes nothing when the id is not in the flat set.
		/// </summary>
		public bool MarkAsNotNewItem(long itemInstanceID)
		{
			bool removed = false;

			if (allNewItems.Contains(itemInstanceID))
			{
				removed = true;
				allNewItems.Remove(itemInstanceID);

				foreach (List<long> itemInstanceList in NewItemsByTag.Values)
				{
					if (itemInstanceList.Contains(itemInstanceID))
					{
						itemInstanceList.Remove(itemInstanceID);
					}
				}
			}

			return removed;
		}

		public void MarkAsNotNewAllItemsFromTag(long tag)
		{
			if (NewItemsByTag.ContainsKey(tag))
			{
				// Copy first, because MarkAsNotNewItem removes ids from this same list while the
				// loop runs.
				long[] itemList = new long[NewItemsByTag[tag].Count];
				NewItemsByTag[tag].CopyTo(itemList);

				for (int i = 0; i < itemList.Length; ++i)
				{
					MarkAsNotNewItem(itemList[i]);
				}
			}
		}

		public void MarkAsNotNewAllItemsFromTag(string tagname)
		{
			MarkAsNotNewAllItemsFromTag(GetTag(tagname));
		}

		public int NumberOfNewItems()
		{
			return allNewItems.Count;
		}

		public int NumberOfNewItems(long tag)
		{
			if (NewItemsByTag.ContainsKey(tag))
			{
				return NewItemsByTag[tag].Count;
			}

			return 0;
		}

		public int NumberOfNewItems(string tagname)
		{
			return NumberOfNewItems(GetTag(tagname));
		}

		/// <summary>
		/// Creates the tag's list on first use and adds the id to it and to the flat set, each only
		/// once, so repeated calls leave the state unchanged.
		/// </summary>
		public void AddNewItem(long itemInstanceId, long tagId)
		{
			List<long> list = null;

			if (NewItemsByTag.ContainsKey(tagId))
			{
				list = NewItemsByTag[tagId];
			}
			else
			{
				list = new List<long>();
				NewItemsByTag.Add(tagId, list);
			}

			if (!list.Contains(itemInstanceId))
			{
				list.Add(itemInstanceId);
			}

			if (!allNewItems.Contains(itemInstanceId))
			{
				allNewItems.Add(itemInstanceId);
			}
		}

		/// <summary>
		/// For each delta, finds every tag linked to the delta's item definition and records the
		/// instance as new under each, but only for positive quantity changes. Example: a delta of
		/// +2 for a definition linked to tags 3 and 8 adds the instance to both lists and once to
		/// the flat set; a delta of -1, or a definition with no tags, records nothing.
		/// </summary>
		public void UpdateItemDeltas(online.common.services.itemtx.ItemDelta[] itemDeltas)
		{
			for (int i = 0; i < itemDeltas.Length; i++)
			{
				List<online.common.services.itemtx.ItemDef_itemDefTagDTO> tagsList = itemTxClient.GetItemTxs().itemDef_itemDefTags.FindAll(t => t.itemDef_id == itemDeltas[i].itemDef_id);
				for (int j = 0; j < tagsList.Count; j++)
				{
					long tagId = tagsList[j].itemDefTag_id;
					if (itemDeltas[i].quantityDelta > 0)
					{
						AddNewItem(itemDeltas[i].itemInstance_id, tagId);
					}
				}
			}
		}

		/// <summary>
		/// A mode is pending until its name has been marked, so any name never marked reports true.
		/// </summary>
		public bool SimpleNotificationPending(string gameModeName)
		{
			return !SimpleNotificationsNotified.Contains(gameModeName);
		}

		public void MarkSimpleNotificationAsNotified(string gameModeName)
		{
			if (!SimpleNotificationsNotified.Contains(gameModeName))
			{
				SimpleNotificationsNotified.Add(gameModeName);
			}
		}

		public void UpdateSoulNumber()
		{
			NumberOfSouls = GetNumItemsByTag("soul");
		}

		/// <summary>
		/// Current total minus the baseline, clamped at zero: baseline 10 with current 13 gives 3,
		/// current 8 gives 0. The baseline moves only through SetValues or UpdateSoulNumber.
		/// </summary>
		public int NumberOfNewSouls()
		{
			int newSouls =  GetNumItemsByTag("soul") - NumberOfSouls;
			if (newSouls > 0) return newSouls;

			return 0;
		}

		public void UpdateRequestNumber(int num)
		{
			NumberOfRequests = num;
		}

		/// <summary>
		/// Same clamped difference against the stored request baseline: stored 4 and num 6 give 2,
		/// num 3 gives 0.
		/// </summary>
		public int NumberOfNewRequests(int num)
		{
			int newRequests = num - NumberOfRequests;
			if (newRequests > 0) return newRequests;
			
			return 0;
		}

		public void UpdatePvpStoreSeen(bool value)
		{
			PvpStoreSeen = value;
		}
		
		public bool GetPvpStoreSeen()
		{
			return PvpStoreSeen;
		}
		public void UpdatePvpRewardTabSeen(bool value)
		{
			PvpRewardsTabSeen = value;
		}
		
		public bool GetPvpRewardTabSeen()
		{
			return PvpRewardsTabSeen;
		}

		public void UpdateDefenseHistoryDelta(int count)
		{
			PvpDefenseHistoryDelta = count;
		}

		public int GetPvpDefenseHistoryDelta()
		{
			return PvpDefenseHistoryDelta;
		}
		
		public void UpdatePvpDefenseHistoryDeltaSeen(bool seen)
		{
			PvpDefenseHistoryDeltaSeen = seen;
		}

		public bool GetPvpDefenseHistoryDeltaSeen()
		{
			return PvpDefenseHistoryDeltaSeen;
		}

		public void UpdatedCompletedChallengesNumber(int completedChallenges)
		{
			CompletedChallenges = completedChallenges;
		}

		public void UpdatedCompletedMissionsNumber(int completedMissions)
		{
			CompletedMissions = completedMissions;
		}

		public void UpdatedCompletedAchievementsNumber(int completedAchievements)
		{
			CompletedAchievements = completedAchievements;
		}
		
		public void UpdateNewMissionsNumber(int newMissions)
		{
			NewMissions = newMissions;
		}
		
		public void UpdateNewAchievementsNumber(int newAchievements)
		{
			NewAchievements = newAchievements;
		}

		public void UpdateDailyChallengeResetStatus(bool isReset)
		{
			IsDailyChallengeReset = isReset;
		}

		public void UpdateSavedChallengeEndTime(long endTime)
		{
			ChallengeEndTime = endTime;
		}

		public bool IsNewSecretLocation(long questId)
		{
			if ( NewSecretLocations.ContainsKey( questId ) )
			{
				return NewSecretLocations[ questId ].isNew;
			}
				
			return false;
		}
		
		/// <summary>
		/// Unknown quests report true, so only a quest added through AddNewSecretLocation can still
		/// need its first notification.
		/// </summary>
		public bool IsInitialSecretLocationNotificationShown(long questId)
		{
			if ( NewSecretLocations.ContainsKey( questId ) )
			{
				return NewSecretLocations[ questId ].initialNotificationShown;
			}
				
			return true;
		}
		
		/// <summary>
		/// Both Mark methods for secret locations ignore quests that were never added.
		/// </summary>
		public void MarkAsNotNewSecretLocation(long questId)
		{
			if ( NewSecretLocations.ContainsKey( questId ) )
			{
				NewSecretLocations[ questId ].isNew = false;
			}
		}
		
		public void MarkInitialSecretLocationInitialNotificationShown(long questId)
		{
			if ( NewSecretLocations.ContainsKey( questId ) )
			{
				NewSecretLocations[ questId ].initialNotificationShown = true;
			}
		}

		/// <summary>
		/// The int id widens to the long dictionary key; an existing entry keeps its current flags.
		/// </summary>
		public void AddNewSecretLocation(int questId)
		{
			if ( !NewSecretLocations.ContainsKey( questId ) )
			{
				LocationNotificationState questState = new LocationNotificationState();
				
				NewSecretLocations.Add( questId, questState );
			}
		}

		public bool IsNewDifficulty(int difficultyID)
		{
			return NewDifficulties.Contains(difficultyID);
		}

		/// <summary>
		/// True either when already marked or when the difficulty is not in the new list, so an id
		/// never added counts as notified.
		/// </summary>
		public bool WasDifficultyNotified(int difficultyID)
		{
			return NotifiedDifficulties.Contains(difficultyID) || !IsNewDifficulty(difficultyID);
		}

		public void MarkDifficultyAsNotified(int difficultyID)
		{
			if (!NotifiedDifficulties.Contains(difficultyID))
				NotifiedDifficulties.Add(difficultyID);
		}

		/// <summary>
		/// Leaving the new list also marks the difficulty as notified, which keeps AddNewDifficulty
		/// from making it new again.
		/// </summary>
		public void MarkAsNotNewDifficulty(int difficultyID)
		{
			if (NewDifficulties.Contains(difficultyID))
			{
				NewDifficulties.Remove(difficultyID);
				MarkDifficultyAsNotified(difficultyID);
			}
		}

		/// <summary>
		/// An id already notified is never re-added, so a difficulty becomes new at most once while
		/// NotifiedDifficulties holds it.
		/// </summary>
		public void AddNewDifficulty(int difficultyID)
		{
			if ( !NewDifficulties.Contains( difficultyID ) && !NotifiedDifficulties.Contains( difficultyID ) )
			{
				NewDifficulties.Add( difficultyID );
			}
		}

		public bool IsNewFragmentType(int fragmentId)
		{
			return this.NewFragmentTypes.Contains(fragmentId);
		}
		
		public bool IsNewFragmentClaim(int fragmentId)
		{
			return this.NewFragmentClaims.Contains(fragmentId);
		}
		
		public bool WasNewFragmentTypeNotified(int fragmentId)
		{
			return this.NotifiedFragmentTypes.Contains(fragmentId);
		}
		
		public void MarkFragmentTypeAsNotified(int fragmentId)
		{
			if (!this.NotifiedFragmentTypes.Contains(fragmentId)) {
				this.NotifiedFragmentTypes.Add(fragmentId);
			}
		}

		public bool WasNewFragmentClaimNotified(int fragmentId)
		{
			return this.NotifiedFragmentClaims.Contains(fragmentId);
		}
		
		public void MarkFragmentClaimAsNotified(int fragmentId)
		{
			if (!this.NotifiedFragmentClaims.Contains(fragmentId)) {
				this.NotifiedFragmentClaims.Add(fragmentId);
			}
		}

		/// <summary>
		/// Iterates over a copy because MarkAsNotNewFragmentType removes entries from
		/// NewFragmentTypes.
		/// </summary>
		public void MarkAllAsNotNewFragmentType()
		{
			List<int> completeFragments = new List<int>(this.NewFragmentTypes);
			for (int i = 0; i < completeFragments.Count; i++) {
				this.MarkAsNotNewFragmentType(completeFragments[i]);
			}
		}
	
		/// <summary>
		/// As with difficulties, moving a type out of the new list records it as notified, so
		/// AddNewFragmentType skips it afterwards.
		/// </summary>
		public void MarkAsNotNewFragmentType(int fragmentId)
		{
			if (this.NewFragmentTypes.Contains(fragmentId))
			{
				this.NewFragmentTypes.Remove(fragmentId);
				this.MarkFragmentTypeAsNotified(fragmentId);
			}
		}

		public void MarkAllAsNotNewFragmentClaims()
		{
			List<int> completeClaims = new List<int>(this.NewFragmentClaims);
			for (int i = 0; i < completeClaims.Count; i++) {
				this.MarkAsNotNewFragmentClaim(completeClaims[i]);
			}
		}

		public void MarkAsNotNewFragmentClaim(int fragmentId)
		{
			if (this.NewFragmentClaims.Contains(fragmentId))
			{
				this.NewFragmentClaims.Remove(fragmentId);
				this.MarkFragmentClaimAsNotified(fragmentId);
			}
		}

		/// <summary>
		/// Adds only ids found in neither the new nor the notified list.
		/// </summary>
		public void AddNewFragmentType(int fragmentId)
		{
			if (!this.NewFragmentTypes.Contains(fragmentId) && !this.NotifiedFragmentTypes.Contains(fragmentId))
			{
				this.NewFragmentTypes.Add(fragmentId);
			}
		}
		
		public void AddNewFragmentClaim(int fragmentId)
		{
			if (!this.NewFragmentClaims.Contains(fragmentId) && !this.NotifiedFragmentClaims.Contains(fragmentId))
			{
				this.NewFragmentClaims.Add(fragmentId);
			}
		}

		/// <summary>
		/// Emptying the notified claims lets AddNewFragmentClaim accept previously notified claim
		/// ids again.
		/// </summary>
		public void ClearNotifiedFragmentClaims()
		{
			this.NotifiedFragmentClaims.Clear();
		}
	}
}

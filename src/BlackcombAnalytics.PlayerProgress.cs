/*
 * Builds analytics data from player progress. SetUserAttributes totals owned characters,
 * talismans, souls, echoes and runes by star level, using quantities read from the item
 * transaction client. It adds account and settings values and passes the result to the
 * SetUserAttributes overload that takes a dictionary. The world, location, quest and story
 * handlers each turn the definition in their event arguments into a parameter dictionary for
 * TrackEvent, and send nothing when that definition is null. OnQuestStarted writes the started
 * quest's details into analyticsData.savedData and persists them. Every dictionary key and event
 * name comes from StopAllConnections, called with an empty string and a number.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using Lornetro.Events;
using blackcomb.common.services.inventory;
using blackcomb.common.services.quest;
using online.common.services.itemtx;
using online.common.services.photon;
using UnityEngine;

public partial class BlackcombAnalytics : MonoBehaviour
{
	/// <summary>
	/// Gathers every user attribute into one dictionary and pushes it only at the end, so a failure
	/// partway sends nothing.
	/// </summary>
	private void SetUserAttributes()
	{
		// Returns at once unless the account manager exists and the item transaction client is
		// present and initialized, since every quantity below is read from that client.
		if (!GameAccountManager.Exists || BlackcombOnlineManager.Instance == null || BlackcombOnlineManager.Instance.Client == null || BlackcombOnlineManager.Instance.Client.ItemTxClient == null || !BlackcombOnlineManager.Instance.Client.ItemTxClient.initialized)
		{
			return;
		}
		// An exception anywhere in the build skips the push and is only logged by the catch block
		// below.
		try
		{
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			// Ten counters: star1 to star5 total enemy-type characters and allyStar1 to allyStar5
			// total ally-type ones; the chained assignments set all of them to zero.
			int star5 = 0;
			int allyStar5 = star5;
			int star1 = star5;
			int star2 = star5;
			int star3 = 0;
			int star4 = star3;
			int allyStar1 = star3;
			int allyStar2 = star3;
			int allyStar3 = star3;
			int allyStar4 = star3;
			// Character definitions keyed by definition id; the loop uses them to find each owned
			// instance's agent type and star level.
			List<ItemInstanceDTO> allCharacters = InventoryTools.GetAllCharacters();
			Dictionary<int, SimTunableObject> allTunableObjectsOfType = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Characters, 1);
			for (int i = 0; i < allCharacters.Count; i++)
			{
				ItemInstanceDTO itemInstance = allCharacters[i];
				int characterDefId = (int)itemInstance.itemDef_id;
				// An instance whose definition id has no loaded definition is skipped and adds
				// nothing to any counter.
				if (!allTunableObjectsOfType.ContainsKey(characterDefId))
				{
					continue;
				}
				// The quantity is looked up by definition id, not by instance, and is added once
				// for each instance visited; two instances of a definition whose quantity is 3 add
				// 6.
				int itemDefQuantity = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemDefQuantity(characterDefId);
				SimCharacterDefinition simCharacterDefinition = allTunableObjectsOfType[characterDefId] as SimCharacterDefinition;
				// Agent type picks the counter family. A type other than Enemy or Ally, or a star
				// level outside 1 to 5, falls through the switches and is not counted.
				if (simCharacterDefinition.agentType == SimAgentTypes.Enemy)
				{
					switch (simCharacterDefinition.starLevel)
					{
						case 1:
							star1 += itemDefQuantity;
							break;
						case 2:
							star2 += itemDefQuantity;
							break;
						case 3:
							star3 += itemDefQuantity;
							break;
						case 4:
							star4 += itemDefQuantity;
							break;
						case 5:
							star5 += itemDefQuantity;
							break;
					}
				}
				else if (simCharacterDefinition.agentType == SimAgentTypes.Ally)
				{
					switch (simCharacterDefinition.starLevel)
					{
						case 1:
							allyStar1 += itemDefQuantity;
							break;
						case 2:
							allyStar2 += itemDefQuantity;
							break;
						case 3:
							allyStar3 += itemDefQuantity;
							break;
						case 4:
							allyStar4 += itemDefQuantity;
							break;
						case 5:
							allyStar5 += itemDefQuantity;
							break;
					}
				}
			}
			// The indexer is used, so assigning a key that is already present replaces its value
			// instead of throwing.
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 7610)] = star1;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 8780)] = star2;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 9049)] = star3;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 7951)] = star4;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6619)] = star5;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 8400)] = allyStar1;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 8093)] = allyStar2;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 8394)] = allyStar3;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 7805)] = allyStar4;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 7411)] = allyStar5;
			// The five star counters are reset and reused for talismans; the ally counters are not
			// read after this point.
			star5 = 0;
			star4 = star5;
			star3 = star5;
			star2 = star5;
			star1 = star5;
			// Talismans have no agent type, so each owned talisman with a loaded definition counts
			// by star level alone, under the same skip and quantity rules as characters.
			List<ItemInstanceDTO> allTalisman = InventoryTools.GetAllTalisman();
			Dictionary<int, SimTunableObject> allTunableObjectsOfType2 = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Talisman, 1);
			for (int j = 0; j < allTalisman.Count; j++)
			{
				ItemInstanceDTO itemInstance2 = allTalisman[j];
				int talismanDefId = (int)itemInstance2.itemDef_id;
				if (allTunableObjectsOfType2.ContainsKey(talismanDefId))
				{
					int itemDefQuantity2 = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemDefQuantity(talismanDefId);
					SimTalismanDefinition simTalismanDefinition = allTunableObjectsOfType2[talismanDefId] as SimTalismanDefinition;
					switch (simTalismanDefinition.starLevel)
					{
						case 1:
							star1 += itemDefQuantity2;
							break;
						case 2:
							star2 += itemDefQuantity2;
							break;
						case 3:
							star3 += itemDefQuantity2;
							break;
						case 4:
							star4 += itemDefQuantity2;
							break;
						case 5:
							star5 += itemDefQuantity2;
							break;
					}
				}
			}
			// Talisman totals for star levels 1 to 5.
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 5012)] = star1;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 5080)] = star2;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 7308)] = star3;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 8097)] = star4;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 5591)] = star5;
			// Reset so that the soul totals start from zero rather than adding to the talisman
			// totals.
			star5 = 0;
			star4 = star5;
			star3 = star5;
			star2 = star5;
			star1 = star5;
			// Souls follow the same pattern: Souls definitions, instances without a definition
			// skipped, quantities summed into their star level's counter.
			List<ItemInstanceDTO> allSouls = InventoryTools.GetAllSouls();
			Dictionary<int, SimTunableObject> allTunableObjectsOfType3 = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Souls, 1);
			for (int k = 0; k < allSouls.Count; k++)
			{
				ItemInstanceDTO itemInstance3 = allSouls[k];
				int soulDefId = (int)itemInstance3.itemDef_id;
				if (allTunableObjectsOfType3.ContainsKey(soulDefId))
				{
					int itemDefQuantity3 = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemDefQuantity(soulDefId);
					SimSoulDefinition simSoulDefinition = allTunableObjectsOfType3[soulDefId] as SimSoulDefinition;
					switch (simSoulDefinition.starLevel)
					{
						case 1:
							star1 += itemDefQuantity3;
							break;
						case 2:
							star2 += itemDefQuantity3;
							break;
						case 3:
							star3 += itemDefQuantity3;
							break;
						case 4:
							star4 += itemDefQuantity3;
							break;
						case 5:
							star5 += itemDefQuantity3;
							break;
					}
				}
			}
			// Soul totals for star levels 1 to 5.
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 7922)] = star1;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6677)] = star2;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6084)] = star3;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 5969)] = star4;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 7726)] = star5;
			// Reset again before counting echoes.
			star5 = 0;
			star4 = star5;
			star3 = star5;
			star2 = star5;
			star1 = star5;
			// Echoes use the same lookup, skip and star-level summing as souls and talismans.
			List<ItemInstanceDTO> allEchoes = InventoryTools.GetAllEchoes();
			Dictionary<int, SimTunableObject> allTunableObjectsOfType4 = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Echoes, 1);
			for (int l = 0; l < allEchoes.Count; l++)
			{
				ItemInstanceDTO itemInstance4 = allEchoes[l];
				int echoDefId = (int)itemInstance4.itemDef_id;
				if (allTunableObjectsOfType4.ContainsKey(echoDefId))
				{
					int itemDefQuantity4 = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemDefQuantity(echoDefId);
					SimEchoDefinition simEchoDefinition = allTunableObjectsOfType4[echoDefId] as SimEchoDefinition;
					switch (simEchoDefinition.starLevel)
					{
						case 1:
							star1 += itemDefQuantity4;
							break;
						case 2:
							star2 += itemDefQuantity4;
							break;
						case 3:
							star3 += itemDefQuantity4;
							break;
						case 4:
							star4 += itemDefQuantity4;
							break;
						case 5:
							star5 += itemDefQuantity4;
							break;
					}
				}
			}
			// Echo totals for star levels 1 to 5.
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 7574)] = star1;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 8081)] = star2;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 9455)] = star3;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 8103)] = star4;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 5646)] = star5;
			// Reset once more before counting runes.
			star5 = 0;
			star4 = star5;
			star3 = star5;
			star2 = star5;
			star1 = star5;
			// Runes are the last group counted by star level, under the same rules.
			List<ItemInstanceDTO> allRunes = InventoryTools.GetAllRunes();
			Dictionary<int, SimTunableObject> allTunableObjectsOfType5 = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Runes, 1);
			for (int m = 0; m < allRunes.Count; m++)
			{
				ItemInstanceDTO itemInstance5 = allRunes[m];
				int runeDefId = (int)itemInstance5.itemDef_id;
				if (allTunableObjectsOfType5.ContainsKey(runeDefId))
				{
					int itemDefQuantity5 = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemDefQuantity(runeDefId);
					SimRuneDefinition simRuneDefinition = allTunableObjectsOfType5[runeDefId] as SimRuneDefinition;
					switch (simRuneDefinition.starLevel)
					{
						case 1:
							star1 += itemDefQuantity5;
							break;
						case 2:
							star2 += itemDefQuantity5;
							break;
						case 3:
							star3 += itemDefQuantity5;
							break;
						case 4:
							star4 += itemDefQuantity5;
							break;
						case 5:
							star5 += itemDefQuantity5;
							break;
					}
				}
			}
			// Rune totals for star levels 1 to 5.
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6218)] = star1;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6218)] = star2;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6591)] = star3;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 8589)] = star4;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6962)] = star5;
			// Account-level values follow: lifetime spend from the saved analytics data, the
			// results of the id and email getters, the trooper count, the login user id, the
			// stored device id field and the player level.
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6653)] = analyticsData.savedData.lifetimeSpend;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 5103)] = GetFacebookId();
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6190)] = GetUserEmail();
			// Stores the length of the array returned by GetAllTroopers, not the troopers
			// themselves.
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6006)] = Singleton<BlackcombSocialFriendsManager>.Instance.GetAllTroopers().Length;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6183)] = BlackcombOnlineManager.Instance.LoginUserId;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 8589)] = leanplumDeviceID;
			attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 6321)] = GetPlayerLevel();
			// The settings service may be absent, and then the push-notification attribute is left
			// out. When it is present, the stored value is the negation of PushNotifications, so
			// true means notifications are off.
			SettingsService settingsService = BlackcombServiceLocator.Get<SettingsService>();
			if (settingsService != null)
			{
				attributes[AuthenticatePhotonClientResponse.StopAllConnections("", 9793)] = !settingsService.PushNotifications;
			}
			// Hands the finished dictionary to the overload that takes a dictionary; this is
			// reached only if no step above threw.
			SetUserAttributes(attributes);
		}
		catch (Exception ex)
		{
			// The logged text is a looked-up prefix followed by the stack trace; the exception's
			// message is not included.
			Debug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("", 8361) + ex.StackTrace);
		}
	}

	/// <summary>
	/// Tracks world selection with the world's name and id. Like every handler here, it passes 0
	/// and an empty string as TrackEvent's second and third arguments.
	/// </summary>
	private void OnWorldSelected(object sender, OnWorldSelected args)
	{
		SimWorldDefinition worldDef = args.worldDef;
		if (worldDef != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 7128),
					worldDef.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 8607),
					worldDef.id
				}
			};
			TrackEvent(AuthenticatePhotonClientResponse.StopAllConnections("", 7810), 0, string.Empty, parameters);
		}
	}

	/// <summary>
	/// Same shape as OnWorldSelected, sent under its own event name when a world is finished.
	/// </summary>
	private void OnWorldFinished(object sender, OnWorldFinished args)
	{
		SimWorldDefinition worldDef = args.worldDef;
		if (worldDef != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 5523),
					worldDef.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 7516),
					worldDef.id
				}
			};
			TrackEvent(AuthenticatePhotonClientResponse.StopAllConnections("", 9793), 0, string.Empty, parameters);
		}
	}

	/// <summary>
	/// Same shape again, for a world becoming unlocked.
	/// </summary>
	private void OnWorldUnlocked(object sender, OnWorldUnlocked args)
	{
		SimWorldDefinition worldDef = args.worldDef;
		if (worldDef != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 8499),
					worldDef.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 9874),
					worldDef.id
				}
			};
			TrackEvent(AuthenticatePhotonClientResponse.StopAllConnections("", 9899), 0, string.Empty, parameters);
		}
	}

	/// <summary>
	/// Sends the location's name and id plus its parent world's. It expects locationDef.World to be
	/// set, because that world's name and id are read directly.
	/// </summary>
	private void OnLocationSelected(object sender, OnLocationSelected args)
	{
		SimLocationDefinition locationDef = args.locationDef;
		if (locationDef != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 8260),
					locationDef.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 6225),
					locationDef.id
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 9709),
					locationDef.World.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 5570),
					locationDef.World.id
				}
			};
			TrackEvent(AuthenticatePhotonClientResponse.StopAllConnections("", 7037), 0, string.Empty, parameters);
		}
	}

	/// <summary>
	/// Same four fields as OnLocationSelected, under the event name for a finished location.
	/// </summary>
	private void OnLocationFinished(object sender, OnLocationFinished args)
	{
		SimLocationDefinition locationDef = args.locationDef;
		if (locationDef != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 5555),
					locationDef.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 9551),
					locationDef.id
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 5584),
					locationDef.World.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 8440),
					locationDef.World.id
				}
			};
			TrackEvent(AuthenticatePhotonClientResponse.StopAllConnections("", 8710), 0, string.Empty, parameters);
		}
	}

	/// <summary>
	/// Same four fields again, under the event name for an unlocked location.
	/// </summary>
	private void OnLocationUnlocked(object sender, OnLocationUnlocked args)
	{
		SimLocationDefinition locationDef = args.locationDef;
		if (locationDef != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 5563),
					locationDef.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 5112),
					locationDef.id
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 8400),
					locationDef.World.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 9267),
					locationDef.World.id
				}
			};
			TrackEvent(AuthenticatePhotonClientResponse.StopAllConnections("", 7232), 0, string.Empty, parameters);
		}
	}

	/// <summary>
	/// Sends the quest with its location and world, plus a value chosen by IsEventWorld between two
	/// looked-up strings. Event-world quests also get a round number parsed from the quest name.
	/// </summary>
	private void OnQuestSelected(object sender, OnQuestSelected args)
	{
		SimQuestDefinition questDef = args.questDef;
		if (questDef != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 6367),
					questDef.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 7481),
					questDef.id
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 9460),
					questDef.Location.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 6245),
					questDef.Location.id
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 6956),
					questDef.World.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 8417),
					questDef.World.id
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 5970),
					questDef.IsEventWorld() ? AuthenticatePhotonClientResponse.StopAllConnections("", 7289) : AuthenticatePhotonClientResponse.StopAllConnections("", 5594)
				}
			};
			if (questDef.IsEventWorld())
			{
				// The round is the text after the last underscore in the name: a name ending in
				// "_3" gives 3. A name with no underscore is parsed whole, and text that is not an
				// integer leaves round at 0.
				string[] nameParts = questDef.name.Split('_');
				int round = 0;
				if (nameParts.Length > 0)
				{
					int.TryParse(nameParts[nameParts.Length - 1], out round);
				}
				// Add throws if the key is already in the dictionary, so this key must differ from
				// the seven set above.
				parameters.Add(AuthenticatePhotonClientResponse.StopAllConnections("", 6051), round);
			}
			TrackEvent(AuthenticatePhotonClientResponse.StopAllConnections("", 9685), 0, string.Empty, parameters);
		}
	}

	/// <summary>
	/// Tracks story selection with the story's name and id and its location's and world's, reading
	/// Location and World without checks.
	/// </summary>
	private void OnStorySelected(object sender, OnStorySelected args)
	{
		SimStoryDefinition storyDef = args.storyDef;
		if (storyDef != null)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 8162),
					storyDef.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 6036),
					storyDef.id
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 9928),
					storyDef.Location.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 5572),
					storyDef.Location.id
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 5222),
					storyDef.World.name
				},
				{
					AuthenticatePhotonClientResponse.StopAllConnections("", 8116),
					storyDef.World.id
				}
			};
			TrackEvent(AuthenticatePhotonClientResponse.StopAllConnections("", 8222), 0, string.Empty, parameters);
		}
	}

	/// <summary>
	/// Records the started quest in the saved analytics data and writes it out, tracking no event.
	/// It returns early if the quest or analyticsData is null; savedData, the online client and its
	/// QuestClient are used without checks.
	/// </summary>
	private void OnQuestStarted(object sender, OnQuestStarted args)
	{
		SimQuestDefinition questDef = args.questDef;
		if (questDef == null || analyticsData == null)
		{
			return;
		}

		analyticsData.savedData.lastPlayedDifficulty = questDef.DifficultyName;
		analyticsData.savedData.lastPlayedQuestName = questDef.name;
		analyticsData.savedData.lastPlayedQuestNumber = questDef.id;
		analyticsData.savedData.lastPlayedLocationName = questDef.Location.name;
		analyticsData.savedData.lastPlayedLocationNumber = questDef.Location.id;
		analyticsData.savedData.lastPlayedWorldName = questDef.World.name;
		analyticsData.savedData.lastPlayedWorldNumber = questDef.World.id;
		// The cleared and first-play flags come from the quest client's state as the quest starts,
		// so first play is true only while HasBeenPlayed still reports false.
		analyticsData.savedData.lastPlayedIsCleared = questDef.IsCleared(BlackcombOnlineManager.Instance.Client.QuestClient);
		analyticsData.savedData.lastPlayedIsFirstPlay = !questDef.HasBeenPlayed(BlackcombOnlineManager.Instance.Client.QuestClient);
		// Skirmish, CoopTrial and ArcadeEvent each get their own mode label, and every other event
		// type gets the default label.
		switch (questDef.eventType)
		{
			case SimQuestEventTypes.Skirmish:
				analyticsData.savedData.lastPlayedGameMode = AuthenticatePhotonClientResponse.StopAllConnections("", 6272);
				break;
			case SimQuestEventTypes.CoopTrial:
				analyticsData.savedData.lastPlayedGameMode = AuthenticatePhotonClientResponse.StopAllConnections("", 9397);
				break;
			case SimQuestEventTypes.ArcadeEvent:
				analyticsData.savedData.lastPlayedGameMode = AuthenticatePhotonClientResponse.StopAllConnections("", 6587);
				break;
			default:
				analyticsData.savedData.lastPlayedGameMode = AuthenticatePhotonClientResponse.StopAllConnections("", 6937);
				break;
		}
		// Uses the same round rule as OnQuestSelected. Non-event quests store 0, so an earlier
		// event quest's round is not carried over.
		if (questDef.IsEventWorld())
		{
			string[] nameParts = questDef.name.Split('_');
			int round = 0;
			if (nameParts.Length > 0)
			{
				int.TryParse(nameParts[nameParts.Length - 1], out round);
			}
			analyticsData.savedData.lastPlayedRound = round;
		}
		else
		{
			analyticsData.savedData.lastPlayedRound = 0;
		}
		// Persists only after every field is set, so the saved record describes this quest as a
		// whole.
		analyticsData.WriteSavedData();
	}

	/// <summary>
	/// Receives interaction invoke events and does nothing with them.
	/// </summary>
	private void OnInteractionInvoke(object sender, OnInteractionInvoke args)
	{
	}

	/// <summary>
	/// Receives interaction result events and likewise does nothing with them.
	/// </summary>
	private void OnInteractionResult(object sender, OnInteractionResult args)
	{
	}
}

/*
 * OneOnOne sets up a battle between two characters from the loaded server data. Both sides are
 * player-controlled, and each tick the sim reads commands from a SimSynchroBase queue. A Recorder
 * appends selected sim events to a list that the tests search. Tests queue commands and call Tick;
 * PlayOut keeps a battle going by choosing actions and answering interactions. BattleRulesTests
 * checks damage, costs, effects, revive and scenario loading. BattleResultsTests sends a finished
 * battle's end to BlackcombMatchClient through a OneCall server that gives one answer, then checks
 * the request sent, the inventory and the escrow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using blackcomb.client;
using blackcomb.client.services;
using blackcomb.client.services.asyncpvp;
using blackcomb.client.services.challenges;
using blackcomb.client.services.match;
using blackcomb.common.services.loot;
using blackcomb.common.services.match;
using common.x.tinyjson;
using GARLETOR;
using Lornetro;
using online.client.bootstrap;
using online.common.services.itemtx;
using online.common.services.matches;
using online.common.services.photon;
using StandInServer;
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	// A one-on-one battle of two of the shipped characters: the player's hero (or the character given) against an enemy.
	internal sealed class OneOnOne
	{
		/// <summary>
		/// Ids in the loaded data: three actions, then three characters; HeroId is the Team1
		/// character used unless another is given.
		/// </summary>
		public const int AttackId = 10000001;
		public const int BlastId = 10000002;
		public const int FinisherId = 10000003;
		public const int HeroId = 30000001;
		public const int GruntId = 30000006;
		public const int BossId = 30000008;

		public readonly BlackSimManager sim;
		/// <summary>
		/// Every command a test or PlayOut adds goes into this queue, and the sim reads from it on
		/// its next Tick.
		/// </summary>
		public readonly SimSynchroBase synchro = new SimSynchroBase();
		/// <summary>
		/// Events in the order the sim raised them, filled by Recorder.
		/// </summary>
		public readonly List<BlackSimEvent> events = new List<BlackSimEvent>();

		/// <summary>
		/// Records only the seven event kinds it overrides; a search for any other kind in events
		/// finds nothing.
		/// </summary>
		class Recorder : SimEventListener
		{
			public List<BlackSimEvent> events;
			public override void OnGameEnded(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnAgentTurnComplete(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnAutoplayStateChanged(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnHealthChangedActions(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnInteractionResulted(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnActionInvoke(BlackSimEvent simEvent) { events.Add(simEvent); }
			public override void OnEnergyChanged(BlackSimEvent simEvent) { events.Add(simEvent); }
		}

		/// <summary>
		/// Fixed seed 1234; trees can be null, which leaves sim.BTreeCollection null for battles
		/// without an archetype.
		/// </summary>
		public OneOnOne(int enemyId, SimAIArchitypeDefinition archetype = null, BehaviourTreeCollection trees = null, int heroId = HeroId)
		{
			SimDataManager data = ServerData.Load();
			sim = new BlackSimManager(data, 1234, false, false, null);
			sim.BTreeCollection = trees;
			sim.SimSynchro = synchro;
			// Subscribed before setup and start, so events raised by the first tick are recorded
			// too.
			sim.OnSimEvents += new SimEventHandler(new Recorder { events = events }).OnSimEvents;

			// Team1 goes in first as the local player's side and Team2 second as the enemy's.
			SimScenarioData scenario = new SimScenarioData(FactionType.Team1, FactionType.Team2);
			scenario.challengerList.Add(Side(data, FactionType.Team1, heroId, archetype));
			scenario.challengerList.Add(Side(data, FactionType.Team2, enemyId, archetype));
			sim.SetupScenario(scenario);
			sim.Tick();
			// The present is open to the Eddies, as BlackUnitySim opens it at the game's start.
			sim.ActiveState.SetAvailablePeriods(new List<SimTimePeriods> { SimTimePeriods.Present });
			// The game starts only after the time periods are set.
			sim.StartGame();
		}

		/// <summary>
		/// Builds one side: one formation holding one character, with no talismans. Both sides use
		/// ControlType.Player, so their actions come through the synchro and PlayOut chooses for
		/// the enemy as well.
		/// </summary>
		static SimScenarioData.PlayerChallengerDef Side(SimDataManager data, FactionType faction, int characterId, SimAIArchitypeDefinition archetype)
		{
			SimScenarioData.PlayerChallengerDef side = new SimScenarioData.PlayerChallengerDef { faction = faction, controlType = ControlType.Player };
			SimScenarioData.BattleFormationDef formation = new SimScenarioData.BattleFormationDef();
			SimCharacterDefinition character = new SimCharacterDefinition(data.GetTunableObjectOfType(SimDataTypes.Characters, characterId) as SimCharacterDefinition);
			formation.characterDefList.Add(new SimScenarioData.BattleCharacterDef { characterDefinition = character, talismanDefinitionList = new List<SimTalismanDefinition>(), aiArchetype = archetype });
			side.battleFormationList.Add(formation);
			return side;
		}

		public SimMatchReferee Referee { get { return sim.ActiveState.matchReferee; } }

		// Plays like a player: the acting character uses its basic ability (the hero the one given) on the first living
		// enemy, every interaction resulted alike.
		public void PlayOut(int maxTicks = 200, InteractionResultType result = InteractionResultType.PERFECT, Func<bool> until = null, int heroAction = 0)
		{
			// The loop stops after maxTicks, at game over, or once until holds. until is checked
			// before each tick, so a condition that already holds runs no tick.
			for (int tick = 0; tick < maxTicks && !Referee.IsGameOver && (until == null || !until()); tick++)
			{
				// Each tick gets one command: an action choice when the referee waits for one,
				// otherwise one interaction result.
				if (Referee.IsWaitingForActions)
				{
					SimPlayerChallenger side = sim.GetCurrentTurnChallenger();
					// Chooses the first living agent of the current side that still has its turn,
					// and targets the first living enemy.
					SimPlayerAgent actor = side.playerAgents.Find(a => a.isAlive && a.HasTurn());
					SimPlayerAgent target = sim.GetLivingCharactersOfOtherFaction(side.faction)[0];
					// heroAction overrides only Team1's choice, and only when it is not zero;
					// every other choice is the actor's basic present ability.
					int action = side.faction == FactionType.Team1 && heroAction != 0 ? heroAction : actor.primaryCharacterDefinition.basicAbilityPresent;
					synchro.AddCommand(new SimCommandChooseAction(actor.GetObjectId(), target.GetObjectId(), action));
				}
				else
				{
					synchro.AddCommand(new SimCommandResultInteraction((int)result));
				}
				sim.Tick();
			}
		}
	}

	public class BattleRulesTests
	{
		/// <summary>
		/// Starts a new battle against the boss and stops at the first completed turn, then returns
		/// the health the boss has lost by then.
		/// </summary>
		static int DamageOfFirstStrike(InteractionResultType result)
		{
			OneOnOne battle = new OneOnOne(OneOnOne.BossId);
			SimPlayerAgent boss = battle.sim.GetLivingCharactersOfFaction(FactionType.Team2)[0];
			battle.PlayOut(result: result, until: () => battle.events.Exists(e => e.type == (int)BlackSimEvent.Type.AgentTurnComplete));
			return boss.maxHP - boss.CurrentHealthPoints;
		}

		[Fact]
		public void TheInteractionsTimingScalesTheDamageDealt()
		{
			int ok = DamageOfFirstStrike(InteractionResultType.OK);
			int good = DamageOfFirstStrike(InteractionResultType.GOOD);
			int perfect = DamageOfFirstStrike(InteractionResultType.PERFECT);

			// The three timings are played in separate battles, so each one's damage starts from
			// the same state.
			Assert.True(ok > 0 && ok < good && good < perfect);
			// The ratio uses integer arithmetic: with a Good damage of 30 and constants of 75 and
			// 100, OK gives 30*75/100 = 22.
			Assert.Equal(good * GlobalVars.InteractionOK / GlobalVars.InteractionGood, ok);
			Assert.Equal(good * GlobalVars.InteractionPerfect / GlobalVars.InteractionGood, perfect);
		}

		[Fact]
		public void UsingAnAbilityPaysForIt()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.BossId);
			SimPlayerChallenger team = battle.sim.GetLocalPlayerChallenger();
			SimPlayerAgent hero = team.playerAgents[0];
			// The data's Eddie is the team's primary agent.
			Assert.Same(hero, team.GetEddieAgent());
			// Returns a check that holds once the hero has had the given number of interaction
			// results.
			Func<int, Func<bool>> heroActed = count => () => battle.events.FindAll(e => e.type == (int)BlackSimEvent.Type.InteractionResulted && e.source == hero).Count == count;
			// Plays on to the player's turn first, so the energy and special set next are in place
			// when the hero acts.
			battle.PlayOut(until: () => battle.Referee.IsWaitingForActions);
			team.SetEnergy(4);
			team.SetSpecialPoints(GlobalVars.SpecialMaxValue);

			battle.PlayOut(until: heroActed(1), heroAction: OneOnOne.BlastId);
			// Energy drops from 4 to 1, so the blast costs 3, while the full special bar stays
			// full.
			Assert.Equal(1, team.energyPoints);
			Assert.True(team.IsSpecialFull());

			// The special empties the bar; the strike itself earns a little back.
			battle.PlayOut(until: heroActed(2), heroAction: OneOnOne.FinisherId);
			Assert.False(team.IsSpecialFull());
			// After the finisher, the points the strike earns back stay below a tenth of the bar.
			Assert.True(team.specialPoints < GlobalVars.SpecialMaxValue / 10);

			// A share of the current energy (as a convert effect takes it) is a share of the energy, not of the special bar.
			team.SetEnergy(4);
			team.SetSpecialPoints(GlobalVars.SpecialMaxValue);
			// Minus 50 percent of the 4 energy points is -2, which leaves 2.
			Assert.Equal(-2, SimBaseStatUtils.ApplyEnergy(battle.sim, hero.GetObjectId(), hero.GetObjectId(), GlobalVars.InteractionOK, 0, -50));
			Assert.Equal(2, team.energyPoints);
		}

		// An agent's passive aggression silences its team's talisman augments as it is invoked, until it expires.
		[Fact]
		public void PassiveAggressionSilencesTheTeamsAugmentsUntilItExpires()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.GruntId);
			SimPlayerAgent hero = battle.sim.GetLocalPlayerChallenger().playerAgents[0];
			// Built directly with only its owner's id set; invoking and expiring it toggle the
			// hero's augment silence.
			SimAllyPassiveAggressionBehaviour aggression = new SimAllyPassiveAggressionBehaviour();
			aggression.instance.selfId = hero.GetObjectId();

			aggression.OnInvoke(battle.sim);
			Assert.True(hero.isSilencedAugments);
			aggression.OnExpire(battle.sim);
			Assert.False(hero.isSilencedAugments);
		}

		// An agent reset (as each wave begins) expires every action it still has active, not every other one.
		[Fact]
		public void ResettingAnAgentExpiresAllItsActions()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.GruntId);
			SimPlayerAgent hero = battle.sim.GetLocalPlayerChallenger().playerAgents[0];
			int enemyId = battle.sim.GetLivingCharactersOfFaction(FactionType.Team2)[0].GetObjectId();
			// Two different actions are made active on the hero before the reset.
			foreach (int actionId in new[] { OneOnOne.AttackId, OneOnOne.BlastId })
			{
				SimActionBehaviour action = battle.sim.CreateActionBehaviour(actionId);
				action.Initialize(battle.sim, hero.GetObjectId(), enemyId);
				hero.behaviourComponent.AddAction(action);
			}

			hero.ResetAgent(battle.sim, false);
			Assert.False(hero.behaviourComponent.HasAction(OneOnOne.AttackId));
			Assert.False(hero.behaviourComponent.HasAction(OneOnOne.BlastId));
		}

		// A shield (as its effect bundle gives it, on the hero) struck for 20: one of an amount absorbs that amount, a
		// percent one that share of the damage.
		[Fact]
		public void AShieldAbsorbsItsAmountOrItsShareOfTheDamage()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.GruntId);
			SimPlayerAgent hero = battle.sim.GetLocalPlayerChallenger().playerAgents[0];
			SimPlayerAgent enemy = battle.sim.GetLivingCharactersOfFaction(FactionType.Team2)[0];
			// Gives the hero a physical-damage shield and lets it react to a direct hit of -20.
			// The damage variable is passed both as the trigger's value and by reference, and the
			// result is whatever is left after the shield.
			Func<string, string, int, int> struck = (armor, valueType, value) =>
			{
				SimShieldEffectModifier shield = new SimShieldEffectModifier
				{
					armorType = armor, recieveDamageTypes = new List<string> { SimEventDamageTypes.Physical }, triggerEffects = new List<SimEffectBundle>(),
					parameters = new SimEffectVariables { effectValue = value, effectValueType = valueType },
				};
				shield.Initialize(battle.sim, hero.GetObjectId(), hero.GetObjectId());
				fpInt32 damage = -20;
				string magnitude = "";
				shield.OnEventTrigger(battle.sim, SimBehaviourComponent.TRIGGER_AGENT_TAKE_DIRECT_DAMAGE, enemy, hero, new SimEffectVariables { damageAffinityType = SimEventDamageTypes.Physical }, damage, ref damage, ref magnitude);
				return damage.ToInt();
			};

			// An amount shield of 15 takes 15 of the 20, which leaves -5.
			Assert.Equal(-5, struck("Star Shell", SimEffectValueType.Amount, 15));
			// A 50 percent shield takes half of the 20, which leaves -10.
			Assert.Equal(-10, struck("Pool of Blood", SimEffectValueType.Percent, 50));
		}

		// A percent stat modifier of two stats of 200 each gives each stat the same share of its total of 50.
		[Fact]
		public void APercentStatModifierGivesEachOfItsStatsItsShareOfTheTotal()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.GruntId);
			SimPlayerAgent hero = battle.sim.GetLocalPlayerChallenger().playerAgents[0];
			// Both stats start at 200.
			hero.damageModifierAll = 200;
			hero.damageModifierMagic = 200;
			SimChangeStatModifier modifier = new SimChangeStatModifier
			{
				modifiedStat = new List<string> { AuthenticatePhotonClientResponse.StopAllConnections("", 9322), AuthenticatePhotonClientResponse.StopAllConnections("", 6386) },
				parameters = new SimEffectVariables { effectValue = 50, effectValueType = SimEffectValueType.Percent },
			};

			modifier.Initialize(battle.sim, hero.GetObjectId(), hero.GetObjectId());
			// The private modifierValues field is read by reflection: the 50 is split into 25 per
			// stat.
			Assert.Equal(new[] { 25, 25 }, (int[])typeof(SimChangeStatModifier).GetField("modifierValues", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(modifier));
		}

		// A random effect whose chance of nothing a good interaction halves, invoked twice: each copy halves its own
		// weights, the data's stay as they are.
		[Fact]
		public void AGoodInteractionLowersARandomEffectsChanceOfNothingForThatEffectOnly()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.GruntId);
			SimPlayerAgent hero = battle.sim.GetLocalPlayerChallenger().playerAgents[0];
			SimRandomEffectsModifier definition = new SimRandomEffectsModifier
			{
				id = 901, influencedByInteraction = true, randomEffects = new List<SimEffectBundle> { new SimEffectBundle() }, randomWeights = new List<int> { 0, 10 },
			};
			// Registering the definition under 901 in the effect tunables lets
			// CreateEffectBehaviour build it.
			battle.sim.dataManager.GetAllTunableObjectsOfType(SimDataTypes.Effects)[901] = definition;

			for (int i = 0; i < 2; i++)
			{
				SimEffectBehaviour effect = battle.sim.CreateEffectBehaviour(901);
				// Each copy gets a Good hit quality, which is the result that halves the weights.
				effect.parameters = new SimEffectVariables { hitQualityResult = InteractionResultType.GOOD };
				effect.Initialize(battle.sim, hero.GetObjectId(), hero.GetObjectId());
				effect.OnInvoke(battle.sim);
			}
			Assert.Equal(new List<int> { 0, 10 }, definition.randomWeights);
		}

		/// <summary>
		/// Adds a child object named and RagTag-tagged with the given tag, and returns the
		/// component put on it; RagTagCollection.BindAll later binds the panel's parts by these
		/// tags.
		/// </summary>
		static T Part<T>(GameObject panel, string tag) where T : Component
		{
			GameObject part = new GameObject(tag);
			part.transform.SetParent(panel.transform, false);
			RagTag.Add(part, tag);
			return part.AddComponent<T>();
		}

		// An agent's info panels as their prefabs would be: they take updates before an agent is set, and a world panel
		// shown again for its agent (as the HUD shows a hidden bar) keeps its parts' depths, less the agent's depth once.
		[Fact]
		public void InfoPanelsTakeUpdatesBeforeTheirAgentAndKeepTheirDepthsWhenShownAgain()
		{
			FrameLoop.Reset();
			// An anchored boss panel gets updates switched on before it has an agent; nothing may
			// throw.
			new GameObject("AgentInfoPanelBossAnchored").AddComponent<AgentInfoPanelBossAnchored>().EnableUpdates(true);
			GameObject panelObject = new GameObject("AgentInfoPanelWorld");
			foreach (string bar in new[] { "Bar_Health", "Bar_Shield_Full", "Bar_Shield_Segment" })
				Part<UIProgressBar>(panelObject, bar).backgroundWidget = Part<UISprite>(panelObject, bar + "_Background");
			Part<Transform>(panelObject, "HealthBar_Container");
			UILabel level = Part<UILabel>(panelObject, "Character_Level_Lbl");
			AgentInfoPanelWorld panel = panelObject.AddComponent<AgentInfoPanelWorld>();
			RagTagCollection.BindAll(panelObject);
			// The world panel is updated before any agent is set.
			panel.UpdatePanel();

			OneOnOne battle = new OneOnOne(OneOnOne.GruntId);
			GameObject model = new GameObject("Hero");
			// The model stands at z 5; the level label ends at -5 once SetActive has applied that
			// depth.
			model.transform.position = new Vector3(0f, 0f, 5f);
			model.AddComponent<AnimBoneCache>();
			VisualPlayerAgent agent = model.AddComponent<VisualPlayerAgent>();
			agent.simObject = battle.sim.GetLocalPlayerChallenger().playerAgents[0];
			// Initialize returns an enumerator; MoveNext runs only its first step.
			agent.Initialize().MoveNext();
			panel.Initialize(agent);
			panel.SetActive(agent);
			Assert.Equal(-5, level.depth);
		}

		// The pause popup's exit on the player's own turn, where the sim waits for the player's action.
		[Fact]
		public void QuittingOnThePlayersTurnEndsTheBattleAsALoss()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.GruntId);
			battle.PlayOut(until: () => battle.Referee.IsWaitingForActions);
			// The quit is queued on the player's turn and takes effect on the next tick.
			battle.synchro.AddCommand(new SimCommandQuitGame(QuitGameType.Resurrect));
			battle.sim.Tick();
			Assert.True(battle.Referee.IsGameOver);
			Assert.False(battle.sim.IsLocalPlayerWin());
		}

		[Fact]
		public void ReviveAfterALossRestoresTheTeamAndGivesThePlayerTheTurn()
		{
			// A grunt as the hero against the boss; the default PlayOut plays to the end, and the
			// player loses.
			OneOnOne battle = new OneOnOne(OneOnOne.BossId, heroId: OneOnOne.GruntId);
			battle.PlayOut();
			Assert.True(battle.Referee.IsGameOver);
			Assert.False(battle.sim.IsLocalPlayerWin());
			SimPlayerChallenger player = battle.sim.GetLocalPlayerChallenger();
			SimPlayerAgent hero = player.playerAgents[0];
			Assert.False(hero.isAlive);

			// The revive names the player's challenger and takes effect on the next tick.
			battle.synchro.AddCommand(new SimCommandRevive(player.id));
			battle.sim.Tick();

			Assert.False(battle.Referee.IsGameOver);
			Assert.True(hero.isAlive);
			Assert.Equal(hero.maxHP, hero.CurrentHealthPoints);
			battle.PlayOut(until: () => battle.Referee.IsWaitingForActions);
			Assert.Same(player, battle.sim.GetCurrentTurnChallenger());

			// The battle goes on to a second end.
			battle.PlayOut();
			Assert.True(battle.Referee.IsGameOver);
			// Both ends are recorded, so the revive reopened the finished game.
			Assert.Equal(2, battle.events.FindAll(e => e.type == (int)BlackSimEvent.Type.GameEnded).Count);
		}

		// A saved scenario (as a command log holds it) whose modifier ids name one the data lacks and two of one side's
		// stat: the modifiers kept are saved and load back alike, and the stream goes on to the scenario's sides.
		[Fact]
		public void AScenariosModifiersLoadBackAsTheyWereSavedWhereSomeAreSkipped()
		{
			SimDataManager data = ServerData.Load();
			Dictionary<int, SimTunableObject> modifiers = data.GetAllTunableObjectsOfType(SimDataTypes.Modifier);
			modifiers[901] = new SimModifierDefinition { id = 901, target = SimModifierTarget.Player1, domain = SimModifierDomain.ATK, op = SimModifierOp.Sum };
			modifiers[902] = new SimModifierDefinition { id = 902, target = SimModifierTarget.Player1, domain = SimModifierDomain.ATK, op = SimModifierOp.Sum };
			// Written in the order the scenario constructor reads: an int, two faction bytes, a
			// count of three modifier ids, the ids 901, 999 and 902, then zero sides.
			MemoryStream saved = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(saved);
			writer.Write(1);
			writer.Write((byte)FactionType.Team1);
			writer.Write((byte)FactionType.Team2);
			foreach (int value in new[] { 3, 901, 999, 902, 0 })
				writer.Write(value);
			saved.Position = 0;
			// 999 is not in the data and is skipped. 902 has the same target and domain as 901,
			// and the check at the end shows 901 kept in that slot.
			SimScenarioData loaded = new SimScenarioData(new BinaryReader(saved), data);

			MemoryStream again = new MemoryStream();
			loaded.Save(new BinaryWriter(again));
			again.Position = 0;
			SimScenarioData reloaded = new SimScenarioData(new BinaryReader(again), data);
			// The saved copy is read to its last byte, so the modifiers' save and load agree on
			// layout.
			Assert.Equal(again.Length, again.Position);
			Assert.Empty(reloaded.challengerList);
			Assert.True(reloaded.activeMods.Equals(loaded.activeMods));
			Assert.Equal(901, reloaded.activeMods.GetActiveModifiersId(SimModifierTarget.Player1)[(int)SimModifierDomain.ATK]);
		}
	}

	public class BattleResultsTests
	{
		/// <summary>
		/// Wires one match client to the request factory and the inventory's items and player, with
		/// its notifications, challenges, quest and PvP clients sharing them; the cache path also
		/// holds the escrow.
		/// </summary>
		static BlackcombMatchClient MatchClient(RequestFactory factory, Inventory inventory, string cachePath)
		{
			BlackcombInGameNotificationsClient notifications = new BlackcombInGameNotificationsClient(inventory.items);
			ChallengesClient challenges = new ChallengesClient(factory, inventory.items, notifications);
			return new BlackcombMatchClient(factory, inventory.items, inventory.player, notifications,
				new BlackcombQuestClient(factory, inventory.client, null, null, null, null, null), challenges,
				new BlackcombAPVPClient(factory, inventory.items, notifications, inventory.player, challenges, null, cachePath, null),
				cachePath, null);
		}

		// What MatchClientManager.EndMatch reads off the finished sim.
		static MatchEndParameters EndOf(OneOnOne battle)
		{
			// Match 77 for user 42, with the outcome, the frame hash, the frame count and the
			// battle report read off the finished sim.
			return new MatchEndParameters
			{
				userId = "42", matchId = 77,
				commandLogData = battle.sim.GetCommandLogData(),
				matchOutcome = battle.sim.IsLocalPlayerWin() ? MatchOutcome.WIN : MatchOutcome.LOSE,
				hash = battle.sim.ActiveState.Hash,
				frameCount = battle.sim.ActiveState.CurrentFrame,
				battleReport = battle.sim.battleReport,
				stats = new online.common.services.Stat[0], trooperUserIds = new string[0],
			};
		}

		[Fact]
		public void WonBattleIsReportedAndTheServersRewardsLandInTheInventory()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.GruntId);
			battle.PlayOut();
			Assert.True(battle.sim.IsLocalPlayerWin());

			// A success answer that adds 25 gold to item instance 11.
			BlackcombMatchEndResponse answer = new BlackcombMatchEndResponse
			{
				result = BlackcombMatchEndResponse.Result.SUCCESS,
				lootOutput = new LootTableEvaluatorOutput { Result = LootTableEvaluationResult.Success },
				rewards = new ItemTxResponse { txOutput = new ItemTxResponse.TxOutputDTO { txInstanceOutputs = new[] { new ItemTxResponse.TxOutputDTO.TxInstanceOutputDTO
				{
					itemsChanged = new ItemInstanceDTO[0],
					itemDeltas = new[] { new ItemDelta { itemInstance_id = 11, itemDef_id = Inventory.Gold, quantityDelta = 25 } },
				} } } },
			};
			// The answer is written without type hints, as a plain JSON object.
			using (OneCall server = new OneCall(200, JSON.Dump(answer, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties)))
			{
				// The cache folder is named after the server's port, so each test's escrow lands
				// in its own folder, which finally deletes.
				string cachePath = Path.Combine(Path.GetTempPath(), "tsim-match-" + server.port);
				try
				{
					Inventory inventory = new Inventory();
					// Instance 11 starts with 100 gold, so the answer's delta of 25 brings it to
					// 125.
					ItemInstanceDTO gold = new ItemInstanceDTO { id = 11, itemDef_id = Inventory.Gold, quantity = 100, itemSlot_id = 2001, itemSlotSequence = 2 };
					inventory.Start(gold);
					BlackcombMatchClient client = MatchClient(server.Factory(), inventory, cachePath);

					server.Run(client.EndMatch(EndOf(battle)).Execute(10f));

					Assert.Equal("/blackcomb-backend-service/blackcombMatchEnd", server.path);
					BlackcombMatchEndRequest sent = JSON.Load(server.body).Make<BlackcombMatchEndRequest>();
					Assert.Equal(77, sent.matchId);
					Assert.Equal(MatchOutcome.WIN, sent.matchOutcome);
					Assert.Equal(battle.sim.ActiveState.Hash, sent.lastFrameHash);
					Assert.NotEmpty(sent.commandLogString);
					// The command log is sent as Base64 and decodes back to the sim's own bytes.
					Assert.Equal(battle.sim.GetCommandLogData(), Convert.FromBase64String(sent.commandLogString));
					Assert.Equal(ServerResponseState.Success, client.ServerResponse);
					Assert.Equal(125, gold.quantity);
					// A successful end leaves no request held in escrow.
					Assert.Empty(client.LoadEscrow());
				}
				finally
				{
					if (Directory.Exists(cachePath)) Directory.Delete(cachePath, true);
				}
			}
		}

		[Fact]
		public void MatchEndTheServerFailsIsKeptInEscrow()
		{
			OneOnOne battle = new OneOnOne(OneOnOne.BossId, heroId: OneOnOne.GruntId);
			battle.PlayOut();
			Assert.False(battle.sim.IsLocalPlayerWin());

			// The server answers every request with status 500.
			using (OneCall server = new OneCall(500, "{}"))
			{
				string cachePath = Path.Combine(Path.GetTempPath(), "tsim-match-" + server.port);
				try
				{
					Inventory inventory = new Inventory();
					inventory.Start();
					BlackcombMatchClient client = MatchClient(server.Factory(), inventory, cachePath);

					server.Run(client.EndMatch(EndOf(battle)).Execute(10f));

					Assert.Equal(ServerResponseState.Failure, client.ServerResponse);
					// The failed request is held in escrow as it was sent, with its match id and
					// the lost outcome.
					BlackcombMatchEndRequest kept = Assert.Single(client.LoadEscrow());
					Assert.Equal(77, kept.matchId);
					Assert.Equal(MatchOutcome.LOSE, kept.matchOutcome);
				}
				finally
				{
					if (Directory.Exists(cachePath)) Directory.Delete(cachePath, true);
				}
			}
		}
	}
}

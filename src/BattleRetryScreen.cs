/*
 * Drives the post-battle screen that offers retry, revive, next step, home and inventory choices.
 * It then either loads another scene or pops itself, leaving the outcome in revivePlayer and
 * isDone for the code that pushed it. Configure must run first: it loads the quest table, resolves
 * the active quest from the player's activeQuestId, finds the event that follows it, and labels
 * the buttons by whether the battle was won and whether revive is offered. The button handlers
 * branch on the same model flags. They route to team selection, story, world, home or inventory
 * scenes, or send a server revive request gated by the premium item count.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.match;
using blackcomb.common.services.players;
using online.client;
using online.common.services.itemtx;
using Lornetro;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;
using PathologicalGames;
using SceneIds = SceneIDs;

public class BattleRetryScreen : BlackcombScreen {

	[RagTag("Retry_Title_Label")]
	private UILabel titleLabel;
	[RagTag("Retry_Subtitle_Label")]
	private UILabel questLabel;
	[RagTag("Main_Description_Label")]
	private UILabel descriptionLabel1;
	[RagTag("Minor_Description_Label")]
	private UILabel descriptionLabel2;
	[RagTag("Button_Retry")]
	private ResouceIncludedButtonWidget retryBtn;
	[RagTag("Button_Next")]
	private ResouceIncludedButtonWidget nextBtn;
	[RagTag("Resource_Widget")]
	private ResourceChoiceWidget resourceChoiceWidget;
	[RagTag("Button_Home")]
	private UIButton homeBtn;
	[RagTag("Button_Inventory")]
	private UIButton inventoryBtn;

	private const string VICTORY_DESC = "UI_RETRYSCREEN_VICTORY_DESC";
	private const string DEFEAT_DESC = "UI_RETRYSCREEN_DEFEAT_DESC";
	private const string DEFEAT_DESC_MINOR = "UI_RETRYSCREEN_DEFEAT_DESC2";

	private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors("BattleRetryScreen");

	/// <summary>
	/// Quest definitions keyed by id, filled in Configure; most handlers index it with the player's
	/// activeQuestId, so Configure must run before any button press.
	/// </summary>
	private Dictionary<int, SimTunableObject> questDict;
	/// <summary>
	/// Event that follows the active quest in its location; LoadNext tries it as a quest, then as a
	/// story, and falls back to the world screen when it is neither.
	/// </summary>
	private SimEventBaseDefinition nextEvent;

	private BattleRetryScreenOverlayModel _model;
	/// <summary>
	/// Outcome flag read by the pushing code: true after a confirmed revive and after
	/// CleanUpScreen, false when the player exits a revivable defeat.
	/// </summary>
	public bool revivePlayer;

	/// <summary>
	/// Set true by every button handler and by CleanUpScreen; the revive path clears it again until
	/// the server confirms.
	/// </summary>
	public bool isDone;

	public void Configure(BattleRetryScreenOverlayModel overlayModel) {
		// Both flags are reset so a reused instance does not report the previous battle's outcome.
		revivePlayer = false;
		isDone = false;
		this._model = overlayModel;
		questDict = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest);
		// The indexer throws KeyNotFoundException if the active quest id is not in the table, and
		// the as cast gives null if that entry is not a quest.
		SimQuestDefinition curQuestDef = questDict[(int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value] as SimQuestDefinition;
		nextEvent = curQuestDef.Location.NextEvent(curQuestDef);

		if (_model.isWin) {
			titleLabel.text = LocManager.Instance.GetLocString("UI_RETRYSCREEN_VICTORY_DESC");
			questLabel.text = LocManager.Instance.GetLocString(this._model.simQuestDef.name);
			descriptionLabel1.text = LocManager.Instance.GetLocString("UI_RETRYSCREEN_VICTORY_DESC");

			retryBtn.SetButton("Fight Again", curQuestDef.playBattleCost, ResourceChoiceWidget.ResourceType.Stamina);

			// When the next event is a story or null, the Next button shows no cost.
			SimQuestDefinition nextDef = nextEvent as SimQuestDefinition;

			if (nextDef != null) {
				nextBtn.SetButton("Next Step", nextDef.playBattleCost, ResourceChoiceWidget.ResourceType.Stamina);
			} else {
				nextBtn.SetButton("Next Step", 0,ResourceChoiceWidget.ResourceType.None);
			}

			resourceChoiceWidget.SetResource(ResourceChoiceWidget.ResourceType.Stamina, 23400L);

			homeBtn.gameObject.SetActive(true);
			inventoryBtn.gameObject.SetActive(true);
		} else {
			titleLabel.text = LocManager.Instance.GetLocString("UI_RETRYSCREEN_DEFEAT_TITLE");
			questLabel.text = LocManager.Instance.GetLocString(this._model.simQuestDef.name);

			descriptionLabel1.text = LocManager.Instance.GetLocString("UI_RETRYSCREEN_DEFEAT_DESC3");
			descriptionLabel2.text = LocManager.Instance.GetLocString("UI_RETRYSCREEN_DEFEAT_DESC4");

			// On defeat Next is always costless; revive is priced in Shards at the quest's
			// playBattleCost, while retry is priced in Stamina.
			if (_model.canRevive) {
				retryBtn.SetButton("Revive", curQuestDef.playBattleCost, ResourceChoiceWidget.ResourceType.Shards);
				nextBtn.SetButton("Next Step", 0, ResourceChoiceWidget.ResourceType.None);
			}
			else {
				retryBtn.SetButton("Retry", curQuestDef.playBattleCost, ResourceChoiceWidget.ResourceType.Stamina);
				nextBtn.SetButton("Next Step", 0, ResourceChoiceWidget.ResourceType.None);
			}

			long premiumQuantity = 0;

			// The balance shown as Shards is the quantity of the first instance of this item
			// definition, or 0 when the player holds none.
			var premiumItem = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3003);
			if (premiumItem != null) {
				premiumQuantity = premiumItem.quantity;
			}

			resourceChoiceWidget.SetResource(ResourceChoiceWidget.ResourceType.Shards, premiumQuantity);

			// Home and inventory shortcuts appear only after a win; on defeat the Next button goes
			// through OnButtonExit instead.
			homeBtn.gameObject.SetActive(false);
			inventoryBtn.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Walks questDict in enumeration order and returns the id of the entry after the active quest.
	/// For example, with entries 10, 11, 12 and active 11, the loop flags 11 and returns 12. With
	/// active 12 nothing follows, nextQuest stays at int.MaxValue, and 12 itself is returned.
	/// </summary>
	private int GetNextQuest() {
		var player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
		int nextQuest = int.MaxValue;
		bool found = false;
		foreach (var quest in questDict) {
			if (found) {
				nextQuest = quest.Value.id;
				break;
			}
			// Reference comparison against the active quest's own entry; this indexer throws if
			// the active id is absent.
			if (quest.Value == questDict[(int)player.activeQuestId.Value]) {
				found = true;
			}
		}
		return nextQuest < int.MaxValue ? nextQuest : (int)player.activeQuestId.Value;
	}

	/// <summary>
	/// The payload must be set before the scene load, because the team selection screen takes its
	/// quest from it.
	/// </summary>
	private void RetryBattle(int questId) {
		SimQuestDefinition questDef = questDict[questId] as SimQuestDefinition;
		ScreenTransitioner.Instance.SetScreenModelPayload(new TeamSelectionScreenModelPayload { screenSimDefinition = questDef });
		SceneTransitioner.Instance.LoadScene<SceneLoadingScreen, TeamSelectionScreen>(SceneIds.BATTLERETRY, SceneIds.BATTLETEAMSELECTION);
	}

	public void LoadNext() {
		SimQuestDefinition questDef = nextEvent as SimQuestDefinition;

		if (questDef != null) {
			ScreenTransitioner.Instance.SetScreenModelPayload(new TeamSelectionScreenModelPayload { screenSimDefinition = questDef });
			SceneTransitioner.Instance.LoadScene<SceneLoadingScreen, TeamSelectionScreen>(SceneIds.BATTLERETRY, SceneIds.BATTLETEAMSELECTION);
		}
		else {
			SimStoryDefinition storyDef = nextEvent as SimStoryDefinition;

			if (storyDef != null) {
				ScreenTransitioner.Instance.SetScreenModelPayload(new StoryScreenModelPayload { screenSimDefinition = storyDef });
				SceneTransitioner.Instance.LoadScene<SceneLoadingScreen, StoryScreen>(SceneIds.BATTLERETRY, SceneIds.STORY);
			} else {
				// Neither a quest nor a story: returns to the world map for the active quest's
				// world and location.
				SimQuestDefinition locData = questDict[(int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value] as SimQuestDefinition;
				ScreenTransitioner.Instance.SetScreenModelPayload(new WorldScreenModelPayload { screenSimDefinition = locData.World, locDef = locData.Location });
				SceneTransitioner.Instance.LoadScene<SceneLoadingScreen, WorldScreen>(SceneIds.BATTLERETRY, SceneIds.WORLD);
			}
		}
	}

	[RagTagButton("Button_Retry")]
	public void OnButtonRetry() {
		// Marked done up front; the revive branch clears it so the caller keeps waiting while the
		// request is in flight.
		isDone = true;
		if (_model.canRevive) {
			revivePlayer = true;
			isDone = false;
			var premiumItem = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(3003);
			long premiumQuantity = premiumItem != null ? premiumItem.quantity : 0;
			// The quest table and shard count are re-read at press time, so currency bought from
			// the store prompt is counted on the next press.
			questDict = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Quest);

			SimQuestDefinition curQuestDef = questDict[(int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value] as SimQuestDefinition;
			// Local pre-check, for example a cost of 5 with 3 held opens the prompt; the server
			// result is checked again in the success handler.
			if (premiumQuantity < curQuestDef.playBattleCost)
			{
				ShowNotEnoughPremiumPrompt();
			}
			else
			{
				// The blocking screen and disabled input stop a second press during the request;
				// both handlers pop the blocker and re-enable input.
				ScreenManager.Instance.PushScreen<BlockingScreen>();
				ScreenManager.Instance.DisableInput();

				BlackcombOnlineManager.Instance.Client.MatchClient.Revive()
				.WithSuccessHandler(delegate (BlackcombReviveResponse resp) {
					ScreenManager.Instance.PopScreen<BlockingScreen>();
					ScreenManager.Instance.EnableInput();
					// Single() throws unless the response holds exactly one transaction output; a
					// failed transaction is shown as too little premium currency.
					if (!resp.txOutput.txInstanceOutputs.Single().result.IsSuccessful ())
					{
						ShowNotEnoughPremiumPrompt();
					}
					else
					{
						isDone = true;
						revivePlayer = true;
						// Only this path leaves both isDone and revivePlayer true before the
						// screen pops itself.
						ScreenManager.Instance.PopScreen<BattleRetryScreen>();
					}
				})
				.WithFailureHandler(delegate (online.client.bootstrap.IRequestInfo failedRequest, int reason, string description) {
					ScreenManager.Instance.PopScreen<BlockingScreen>();
					ScreenManager.Instance.PushScreen<GenericPopupOne>().FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.BARE0), "UI_GENERICPOPUP_RETRY_TITLE", "UI_GENERICPOPUP_RETRY_BODY");
					ScreenManager.Instance.EnableInput();
					return false;
				})
				.Execute(120);
			}
		}
		else {
			BlackcombPlayerDTO player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
			RetryBattle((int)player.activeQuestId.Value);
		}
	}

	/// <summary>
	/// Two-button popup: the first button has no action, and the second opens the real-money store
	/// on the premium currency.
	/// </summary>
	private void ShowNotEnoughPremiumPrompt() {
		ScreenManager.Instance.PushScreen<GenericPopupTwo>().FillTemp(
				LocManager.Instance.GetLocString("UI_RETRYSCREEN_PVP_RETRY_PREMIUM_TITLE"), 
				LocManager.Instance.GetLocString("UI_RETRYSCREEN_PVP_RETRY_PREMIUM_MSG"), 
				LocManager.Instance.GetLocString("UI_RETRYSCREEN_PVP_RETRY_PREMIUM_BUTTON1"), 
				null, 
				LocManager.Instance.GetLocString("UI_RETRYSCREEN_PVP_RETRY_PREMIUM_BUTTON2"), 
				() => {
					ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetStoreCatalogs(), (int)CurrencyType.PREMIUM_CURRENCY);
				});
	}

	[RagTagButton("Button_Next")]
	public void OnButtonNext() {
		isDone = true;
		// After a defeat the Next button keeps its label but behaves like exit.
		if (_model.isWin) {
			LoadNext();
		} else {
			OnButtonExit();
		}
	}

	[RagTagButton("Button_Home")]
	public void OnButtonExit() {
		isDone = true;
		ScreenManager.Instance.PopScreen<BattleRetryScreen>();
		// On a revivable defeat the screen only pops with revivePlayer false and leaves navigation
		// to the caller. Otherwise, online players go home and offline players return to team
		// selection for the active quest.
		if (_model.canRevive) {
			revivePlayer = false;
		} else if(BlackcombServiceLocator.Get<BlackMultiplayer>().isOnline){
			SceneTransitioner.Instance.LoadScene<SceneLoadingScreen, HomeScreen>(SceneIds.BATTLERETRY, SceneIds.HOME);
		} else {
			SimQuestDefinition questDef = questDict[(int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId.Value] as SimQuestDefinition;
			ScreenTransitioner.Instance.SetScreenModelPayload(new TeamSelectionScreenModelPayload { screenSimDefinition = questDef });
			SceneTransitioner.Instance.LoadScene<SceneLoadingScreen, TeamSelectionScreen>(SceneIds.BATTLERETRY, SceneIds.BATTLETEAMSELECTION);

		}
	}

	[RagTagButton("Button_Inventory")]
	public void OnButtonInventory() {
		isDone = true;
		SceneTransitioner.Instance.LoadScene<SceneLoadingScreen, InventoryScreen>(SceneIds.BATTLERETRY, SceneIds.INVENTORY);
	}

	/// <summary>
	/// Sets both flags true; because OnButtonExit assigns revivePlayer false after PopScreen, the
	/// exit value still holds if popping runs this method.
	/// </summary>
	public override void CleanUpScreen() {
		isDone = true;
		revivePlayer = true;
	}
}

public partial class BattleRetryScreenOverlayModel {
	public bool isWin;
	public bool canRevive;

	/// <summary>
	/// isRevive is stored as canRevive; simQuestDef supplies the quest name shown in the subtitle.
	/// </summary>
	public BattleRetryScreenOverlayModel(bool isWin, bool isRevive, SimQuestDefinition simQuestDef) {
		this.isWin = isWin;
		canRevive = isRevive;
		this.simQuestDef = simQuestDef;
	}
}

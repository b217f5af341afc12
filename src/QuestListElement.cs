/*
 * Shows one quest or story definition held in Data as an entry in a scrollable list, and animates
 * it between a narrow and a wide layout. Configure must run first: it caches the widget and quest
 * client, anchors the widget to the list's previous element, and resets it to collapsed. It then
 * sets the locked, new and cleared badges before filling quest-only or story-only content. Expand
 * and Collapse only change WidgetInternalState; Update eases width, back-panel alpha and
 * info-button rotation toward that state every frame. Clicks and the enter button check lock
 * status before handing the element to a QuestItemsScrollableList.
 */
using blackcomb.client.services;
using blackcomb.common;
using blackcomb.common.services.quest;
using TalviNia.Tags;
using TalviNia;
using Lornetro;
using System;
using System.Collections.Generic;
using UnityEngine;
using blackcomb.common.services;
using online.common.services.photon;

public class QuestListElement : ScrollableListElement
{
	// CONSTANTS --------------------------------------------------
	private const string TEXTURE_PATH = "UI/Graphics/Quests_AssetBundle/";

	/// <summary>
	/// ConfigureQuest counts up to three met objectives; any count below this marks the quest
	/// non-perfect.
	/// </summary>
	private const int PerfectQuestNumOfStars = 3;

	/// <summary>
	/// Only x is animated between the two sizes; y stays 464 in both.
	/// </summary>
	private static readonly Vector2 collapsedSize = new Vector2(270, 464);

	private static readonly Vector2 extendedSize = new Vector2(650, 464);

	public enum State
	{
		NORMAL,
		/// <summary>
		/// COLLAPSED shares NORMAL's value, so comparing against either name matches the same
		/// state.
		/// </summary>
		COLLAPSED = NORMAL,
		EXTENDED
	}

	// VARIABLES --------------------------------------------------
	[RagTag("Name_Lbl")] private UILabel nameLbl;

	[RagTag("Quest_Lbl")] private UILabel questLbl;

	[RagTag("Quest_Sprite")] private UITexture questSprite;

	[RagTag("Info_Btn")] private GameObject infoButton;

	[RagTag("Stamina_Cost")] private UISprite requiredSprite;
	[RagTag("Stamina_Lbl")] private UILabel requiredLabel;

	[RagTag("Level_Status")] private GameObject eventStatusGo;
	[RagTag("Level_New")] private GameObject eventNewGo;
	[RagTag("Level_Cleared")] private GameObject eventClearedGo;
	[RagTag("Level_Locked")] private GameObject eventLockedGo;

	[RagTag("Timer")] private GameObject timerGo;
	[RagTag("Timer_View")] private TimerView timerLbl;

	[RagTag("Enter_Btn")] private UIButton enterBtn;

	[RagTag("Stars_Panel")] protected GameObject starsPanel;
	[RagTag("Description_title")] protected UILabel descriptionTitle;
	[RagTag("Description_Info")] protected UILabel descriptionLbl;
	/// <summary>
	/// Stars are lit in list order: with N earned stars, the first N entries are active and the
	/// rest hidden.
	/// </summary>
	[SerializeField] protected List<GameObject> stars;

	[RagTag("BackPanel_Widget")] private UIWidget backWidget;

	public PlayAudioSource expandPanelAudio;

	public PlayAudioSource closePanelAudio;

	[RagTag("Objectives_Info")] private ObjectivesInfo objectivesInfo;
	[RagTag("Rewards_Info")] private GameObject rewardsInfo;
	[RagTag("Modifiers_Info")] private GameObject modifiersInfo;
	[RagTag("Loading_Icon")] private GameObject loadingSprite;
	[RagTag("ModifiersGrid")] private UIArray modifiersGenerator;

	private Coroutine QuestTimeoutCoroutine = null;

	private UIButton button;
	/// <summary>
	/// Holds the last requested texture path, so SetTexture can skip reloading the same asset;
	/// empty means nothing has been requested yet.
	/// </summary>
	private string localTexturePath = String.Empty;
	private bool isLocked = false;
	private bool isNew = false;
	private bool isNonPerfect = false;
	private BlackcombQuestProgress questProgress;
	private Vector2 currentSize;
	private BlackcombQuestClient questClient;

	public float WidgetXExtendedSize { get { return collapsedSize.x; } }

	public UIWidget Widget { get; private set; }

	public State WidgetInternalState { get; private set; }

	/// <summary>
	/// Resetting on enable and disable keeps a reshown element from appearing half-expanded or with
	/// a visible back panel.
	/// </summary>
	private void OnEnable()
	{
		SetDefaultState();
	}

	private void OnDisable()
	{
		SetDefaultState();
	}

	public override void Configure()
	{
		// Widget must be set before SetDefaultState, because SetDimensions does nothing while
		// Widget is null.
		Widget = GetComponent<UIWidget>();
		questClient = BlackcombOnlineManager.Instance.Client.QuestClient;

		ChainToPreviousElement();

		SetDefaultState();

		// ConfigureState runs before the quest or story setup because SetTexture reads the
		// isLocked flag set here; a locked event never starts a texture load.
		ConfigureState();

		infoButton.SetActive(true);
		requiredSprite.gameObject.SetActive(true);

		// Data is tested against both types, so an object of neither type gets only the badge
		// setup from ConfigureState.
		SimQuestDefinition quest = Data as SimQuestDefinition;
		if(quest != null)
		{
			ConfigureQuest(quest);
		}

		SimStoryDefinition story = Data as SimStoryDefinition;
		if(story != null)
		{
			ConfigureStory(story);
		}
	}

	private void SetDefaultState()
	{
		if(backWidget != null)
		{
			backWidget.alpha = 0;
		}

		ForceCollapse();
	}

	private void ConfigureState()
	{
		eventLockedGo.SetActive(false);
		questSprite.gameObject.SetActive(false);
		eventClearedGo.SetActive(false);
		eventNewGo.SetActive(false);
		timerGo.SetActive(false);

		// Data must be a SimEventBaseDefinition here; the result is used without a null check.
		SimEventBaseDefinition eventDef = (Data as SimEventBaseDefinition);
		if(!eventDef.IsUnlocked(questClient))
		{
			eventLockedGo.SetActive(true);
			isLocked = true;
			isNew = false;
			enterBtn.isEnabled = false;
		}
		else
		{
			eventClearedGo.SetActive(eventDef.IsCleared(questClient));
			// Only an unlocked, uncleared event counts as new; the locked branch always clears
			// isNew.
			isNew = !eventClearedGo.activeSelf;
			eventNewGo.SetActive(isNew);
			isLocked = false;
			enterBtn.isEnabled = true;
		}
	}

	private void ConfigureQuest(SimQuestDefinition questDef)
	{
		rewardsInfo.SetActive(true);

		switch(questDef.GetQuestType())
		{
			// Dungeon and event-world quests show a text description in place of stars and
			// objectives.
			case (BlackcombQuestType.EventWorld):		
			case (BlackcombQuestType.KeyDungeon):
			case (BlackcombQuestType.RegularDungeon):
				starsPanel.gameObject.SetActive(false);
				descriptionTitle.gameObject.SetActive(true);
				descriptionLbl.text = LocManager.Instance.GetLocString(questDef.locDescription);
				objectivesInfo.gameObject.SetActive(false);

				break;
			case (BlackcombQuestType.Regular):
			case (BlackcombQuestType.SecretLocation):
				starsPanel.gameObject.SetActive(true);
				descriptionTitle.gameObject.SetActive(false);
				objectivesInfo.gameObject.SetActive(true);
				objectivesInfo.Configure(questDef);
				break;
			default:
				GARLETORDebug.LogError("Unknown quest type: " + questDef.id + " : " + questDef.GetQuestType());
				break;
		}

		bool killedBoss; bool completedAllTas; bool survivorsSaved;
		questDef.GetObjectives(questClient, out killedBoss, out completedAllTas, out survivorsSaved);
		// For example, boss killed and survivors saved but not every TA completed gives 2, so
		// stars[0] and stars[1] show and isNonPerfect becomes true.
		int numOfStars = (killedBoss ? 1 : 0) + (completedAllTas ? 1 : 0) + (survivorsSaved ? 1 : 0);
		for(int i = 0; i < stars.Count; i++)
		{
			stars[i].SetActive(i < numOfStars);
		}
		isNonPerfect = (numOfStars < PerfectQuestNumOfStars) ? true : false;

		nameLbl.text = LocManager.Instance.GetLocString(questDef.name);
		questLbl.text = LocManager.Instance.GetLocString("QUESTS_QUEST");

		requiredLabel.gameObject.SetActive(true);
		requiredSprite.gameObject.SetActive(true);
		// A locked key dungeon shows the skull count needed instead of the battle cost; IsUnlocked
		// is called again with a list to collect the unlock failure info.
		if(questDef.eventType == (int)DungeonTypes.KeyDungeon && !questDef.IsUnlocked(questClient))
		{
			List<ProgressionFunctionInfo> unlockInfo = new List<ProgressionFunctionInfo>();
			questDef.IsUnlocked(questClient, unlockInfo);
			int skulls = questClient.IsLockedBySkullCount(unlockInfo);

			requiredLabel.text = skulls.ToString();
			requiredSprite.spriteName = Content.Ui.Icon.MenuSites.SkullKey;
		}
		else
		{
			requiredLabel.text = questDef.playBattleCost.ToString();
			requiredSprite.spriteName = Content.Ui.Icon.MenuSites.Dashboard;
		}

		ConfigureModifiers(questDef);

		SetTexture(questDef.questPanelSprite);

		TryRegisterRagTagCollection(ServerStorage.TAGS_QUEST_COLLECTION + questDef.id);

		questProgress = questClient.GetQuestProgress(questDef.id);
		int id = questDef.id;
		string questName = questDef.name;
		// These values are captured only for the event-world log below and fall back to 0 when
		// there is no progress record.
		int sinceUnlockSuccess = questProgress != null ? questProgress.SuccessSinceUnlock : 0;
		int unlockThreshold = questProgress != null ? questProgress.QuestDef.SuccessToLock : 0;

		if(questProgress != null)
		{			
			// The state is refreshed before the secret-lock check so the timer reflects current
			// lock status.
			questProgress.UpdateState();

			if(questProgress.QuestDef.IsSecretLocation())
			{
				if(questProgress != null && questProgress.IsLockedSecret())
				{
					// This cast assumes NextUnlockDate has a value whenever IsLockedSecret is
					// true.
					DateTime time = (DateTime)questProgress.NextUnlockDate;
					if(!timerGo.activeSelf)
						timerGo.SetActive(true);

					// Local UTC time is used when no projected server time is available.
					DateTime curTime = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime ?? DateTime.UtcNow;
					TimeSpan timeToUnlock = time - curTime;
					// When the countdown ends, OnQuestTimeout hides the timer.
					timerLbl.StartTimer(timeToUnlock, OnQuestTimeout);
				}
				else
				{
					timerGo.SetActive(false);
				}
			}
		}

		if (questProgress != null && questProgress.QuestDef.IsEventWorld())
		{
			Debug.LogWarning(
				String.Format(
					"Quest {0} ({1}, {2}) StartStatus {3}, Silver {4} / {5} until lock, Next Lock {6} / Unlock {7}",
					nameLbl.text,
					id,
					questName,
					questProgress.StartStatus,
					sinceUnlockSuccess, unlockThreshold,
					questProgress.NextLockDate, questProgress.NextUnlockDate
				)
			);
		}
	}

	private void OnQuestTimeout()
	{
		timerGo.SetActive(false);
	}

	private void ConfigureStory(SimStoryDefinition storyDef)
	{
		rewardsInfo.SetActive(false);
		objectivesInfo.gameObject.SetActive(false);
		starsPanel.gameObject.SetActive(false);

		requiredSprite.gameObject.SetActive(false);
		requiredLabel.gameObject.SetActive(false);

		nameLbl.text = LocManager.Instance.GetLocString(storyDef.name);
		questLbl.text = LocManager.Instance.GetLocString("QUESTS_STORY");
		descriptionLbl.text = LocManager.Instance.GetLocString(storyDef.locDescription);
		descriptionTitle.gameObject.SetActive(true);
		SetTexture(storyDef.questPanelSprite);

		modifiersInfo.gameObject.SetActive(false);

		// Cleared so that OnEnter does not apply the secret-location check of a quest this element
		// showed earlier.
		questProgress = null;

		TryRegisterRagTagCollection(ServerStorage.TAGS_STORY_COLLECTION + storyDef.id);
	}

	/// <summary>
	/// Fills the modifier grid with one slot per modifier through SetModifierInfo, and hides the
	/// section when the list is empty.
	/// </summary>
	private void ConfigureModifiers(SimQuestDefinition questDef, bool includePlayerModifiers = false)
	{
		List<ModifierViewModel> modifiers = BlackcombServiceLocator.Get<ModifierService>().GetModifiersForQuest(questDef, true);

		if(modifiers.Count > 0)
		{
			modifiersInfo.gameObject.SetActive(true);
			modifiersGenerator.Generate(modifiers, SetModifierInfo);
		}
		else
		{
			modifiersInfo.gameObject.SetActive(false);
		}
	}

	private void SetModifierInfo(ModifierViewModel modifierViewModel, GameObject go)
	{
		go.GetComponent<ModifierSlot>().Configure(modifierViewModel);
	}

	private void SetTexture(string textureName)
	{
		// A locked event keeps the quest sprite hidden, as ConfigureState left it.
		if(isLocked)
			return;

		// If the path matches the last request, the sprite is shown again without a new load. For
		// example, a second configure with the same texture name skips the airlock request.
		if(String.IsNullOrEmpty(localTexturePath) || localTexturePath.CompareTo(TEXTURE_PATH + textureName) != 0)
		{
			localTexturePath = TEXTURE_PATH + textureName;

			// The loading icon stays visible until OnLoadedTexture hides it.
			loadingSprite.SafeSetActive(true);
			Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(localTexturePath, OnLoadedTexture, null);
		}
		else
		{
			questSprite.gameObject.SetActive(true);
		}
	}

	private void ChainToPreviousElement()
	{
		// NOTE - There is a bug in NGUI that prevents you from first setting the anchor targets
		// then setting the relative offsets.  Assigning both of them at once fixes a problem where
		// one element could be ChainToPreviousElement with respect to another even when scrolling really fast.
		Widget.leftAnchor.target = null;
		// Both targets are cleared first, so an element with no preceding QuestListElement ends up
		// unanchored.
		Widget.rightAnchor.target = null;

		QuestListElement lElement = this.ScrollableList.GetLastElement() as QuestListElement;
		if(lElement != null)
		{
			Widget.leftAnchor.target = lElement.transform;
			// With relative 1 on both sides, the left and right anchors sit on the previous
			// element's right edge. SetDimensions then sets the right anchor's absolute offset to
			// the current width, so elements line up end to end.
			Widget.leftAnchor.relative = 1;

			Widget.rightAnchor.target = lElement.transform;
			Widget.rightAnchor.relative = 1;

			Widget.ResetAnchors();
			Widget.UpdateAnchors();
		}
	}

	private void TryRegisterRagTagCollection(string collectionId)
	{
		RagTagAssembler ragAssembler = GetComponent<RagTagAssembler>();
		if(ragAssembler != null)
		{
			// The ID is assigned even when no collection exists; registration happens only when
			// the lookup finds one.
			ragAssembler.m_ID = collectionId;
			if(RagTagCollection.TryGetTagCollection(collectionId) != null)
			{
				ragAssembler.RegisterCollection();
			}
		}
	}

	public bool IsNewQuest()
	{
		return isNew;
	}

	public bool IsNonPerfectQeust()
	{
		return isNonPerfect;
	}

	//------- EVENT METHODS -------//
	[RagTagButton("Enter_Btn")]
	public void OnEnter()
	{
		// A secret location that is still locked shows a popup and does not enter.
		if(questProgress != null && questProgress.IsLockedSecret())
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill("", "SECRET_LOCATION_LOCKED", null, false, false);
			return;
		}

		// The owning list must be a QuestItemsScrollableList; the cast gives null for any other
		// list type.
		QuestItemsScrollableList scrollableQuestItems = this.ScrollableList as QuestItemsScrollableList;
		scrollableQuestItems.OnEnterElement(this);
	}

	public void OnClick()
	{
		OnClick(false);
	}

	/// <summary>
	/// A locked quest never reaches the list. With onPush true, only the key-dungeon popup is
	/// suppressed, and a key dungeon needing zero skulls shows nothing. Story data always passes
	/// through.
	/// </summary>
	public void OnClick(bool onPush)
	{
		List<ProgressionFunctionInfo> unlockFailureInfo = new List<ProgressionFunctionInfo>();

		SimQuestDefinition questDef = Data as SimQuestDefinition;
		if(questDef != null && !questDef.IsUnlocked(questClient, unlockFailureInfo))
		{
			switch(questDef.eventType)
			{
				case ((int)DungeonTypes.KeyDungeon):
					int premiumCurrencyToInstantUnlock = questClient.IsLockedBySkullCount(unlockFailureInfo);
					if(premiumCurrencyToInstantUnlock > 0 && !onPush)
					{
						ScreenManager.Instance.PushScreen<GenericPopupThree>().FillTemp(LocManager.Instance.GetLocString("UI_BOUNTIES_EVENT_UNLOCK_CHALLENGE"),
																	LocManager.Instance.GetSubstitutedLocString("UI_BOUNTIES_EVENT_UNLOCK_CHALLENGE",
																			"[placeholder_1]", premiumCurrencyToInstantUnlock,
																			"[placeholder_2]", questClient.SkullCount()), true, LocManager.Instance.GetLocString("UI_POPUPS_OKAY_BUTTON"));
					}
					break;
				default:
					ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill("", "QUEST_LOCKED_NOT_CLICKABLE", null, false, false);
					break;
			}

			return;
		}

		QuestItemsScrollableList scrollableQuestItems = this.ScrollableList as QuestItemsScrollableList;
		scrollableQuestItems.OnClickElement(this);
	}

	public void Expand()
	{
		// Calls while already extended are ignored, so the sound plays only on a real change;
		// Update then eases the size.
		if(WidgetInternalState != State.EXTENDED)
		{
			WidgetInternalState = State.EXTENDED;
			if(expandPanelAudio != null)
				expandPanelAudio.TriggerAudio();
		}
	}

	public void Collapse()
	{
		if(WidgetInternalState != State.COLLAPSED)
		{
			WidgetInternalState = State.COLLAPSED;
			if(closePanelAudio != null)
				closePanelAudio.TriggerAudio();
		}
	}

	/// <summary>
	/// Unlike Collapse, this snaps straight to the collapsed size and alpha with no sound.
	/// </summary>
	private void ForceCollapse()
	{
		if(backWidget != null)
		{
			backWidget.alpha = 0f;
		}

		currentSize = collapsedSize;
		WidgetInternalState = State.COLLAPSED;
		SetDimensions();
	}

	private void SetDimensions()
	{
		if(Widget != null)
		{
			// Because both anchors sit on the same edge, the right anchor's absolute offset is
			// what sets the visible width.
			Widget.rightAnchor.absolute = Mathf.FloorToInt(currentSize.x);
			Widget.SetDimensions(Mathf.FloorToInt(currentSize.x), Mathf.FloorToInt(currentSize.y));
		}
	}

	private void Update()
	{
		if(Widget != null)
		{
			// Update widget size
			if(WidgetInternalState == State.COLLAPSED)
			{
				// This blend depends on frame time: at 60 fps t is about 0.42, so 650 moves to
				// roughly 492 in one frame. Lerp clamps t at 1, so frames longer than 1/25 s snap
				// straight to the target.
				currentSize.x = Mathf.Lerp(currentSize.x, collapsedSize.x, Time.deltaTime * 25);
			}
			else if(WidgetInternalState == State.EXTENDED)
			{
				currentSize.x = Mathf.Lerp(currentSize.x, extendedSize.x, Time.deltaTime * 25);
			}
		}

		if(backWidget != null)
		{
			// Update white background alpha
			if(WidgetInternalState == State.EXTENDED)
			{
				// The back panel fades in at rate 20 and fades out faster, at rate 50.
				backWidget.alpha = Mathf.Lerp(backWidget.alpha, 1, Time.deltaTime * 20);
			}
			else
			{
				backWidget.alpha = Mathf.Lerp(backWidget.alpha, 0, Time.deltaTime * 50);
			}
		}

		if(infoButton != null)
		{
			// Update info button rotation
			if(WidgetInternalState == State.EXTENDED)
			{
				infoButton.transform.rotation = Quaternion.Slerp(infoButton.transform.rotation, Quaternion.identity, Time.deltaTime * 25);
			}
			else
			{
				// When collapsed, the info button rests turned -180 degrees about z; when
				// extended, it is upright.
				infoButton.transform.rotation = Quaternion.Slerp(infoButton.transform.rotation, Quaternion.Euler(new Vector3(0, 0, -180)), Time.deltaTime * 25);
			}
		}

		SetDimensions();
	}

	// TEXTURE HANDLING -------------------
	private void OnLoadedTexture(string path, UnityEngine.Object obj)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a load
		// that finishes after destruction is ignored.
		if(this == null)
            return;

		questSprite.gameObject.SetActive(true);
		loadingSprite.SafeSetActive(false);

		// A loaded object that is not a Texture leaves mainTexture null.
		questSprite.mainTexture = obj as Texture;
	}
}

/*
 * Shows a location's quest list. OnPush starts OnEnterScreen, which reads the
 * QuestScreenModelPayload from the ScreenTransitioner, sets the background and the title and
 * difficulty text, then calls InitializeScreen to pick the header labels and fill the scrollable
 * list. InitializeScreen stores the location in locationDef, which DropInfoButton and OnBackButton
 * later read, so they depend on it having run. OnEnterQuest and OnEnterStory open team selection
 * or the story screen when the entry is unlocked, and otherwise push a locked popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Lornetro;
using blackcomb.common.services.quest;
using online.common.services.eventschedule;

using TalviNia;
using TalviNia.Tags;

using UnityEngine;

public class QuestScreen : BlackcombScreen
{
	[RagTag("Location_Label")]
	private UILabel locationLabel;
	[RagTag("Difficulty_Lbl")]
	private UILabel difficultyLabel;
	[RagTag("SkullCount_Label")]
	private UILabel skullCountLabel;
	[RagTag("RemainingTime_Lbl")]
	private TimerView remainingTimeLabel;
	[RagTag("scrollableList")]
	private QuestItemsScrollableList scrollableList;
	[RagTag("ItemsContainer")]
	private UICenterOnChild centerOnChild;
	[RagTag("Background_Sprite")]
	private GameObject backgroundImage;
	[SerializeField]
	private Transform labelsBackgroundTr;

	/// <summary>
	/// Location id that InitializeScreen loads when it is given a null location.
	/// </summary>
	[SerializeField]
	private int debugLocationId = 10;

	private SimLocationDefinition locationDef;
	private List<SimTunableObject> events;
	private SimQuestDefinition currentQuest;

	/// <summary>
	/// Set on the first back press so repeated presses, including ones polled in Update, cannot
	/// start several transitions. InitializeScreen clears it.
	/// </summary>
	private bool onBackCalled = false;

	/// <summary>
	/// Chooses the header labels by the type of the world's first quest. Event worlds show the
	/// countdown, secret locations show the skull count, and other quest types collapse the labels
	/// background. A world with no first quest shows the difficulty label instead. When the
	/// location has no events, only locationDef and events are updated, and the labels and list
	/// keep their previous state.
	/// </summary>
	public void InitializeScreen(SimLocationDefinition locationDef, QuestScreenModelPayload payload)
	{
		onBackCalled = false;
		if(locationDef == null)
		{
			locationDef = (SimLocationDefinition) GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Location, debugLocationId);
		}
		this.locationDef = locationDef;
		events = locationDef.Events;

		if(events.Count > 0)
		{
			currentQuest = locationDef.World.GetFirstQuest();
			if(currentQuest != null)
			{
				difficultyLabel.gameObject.SetActive(false);
				remainingTimeLabel.gameObject.SetActive(false);
				skullCountLabel.gameObject.SetActive(false);

				if(BlackcombQuestValidator.IsEventWorld(currentQuest))
				{
					remainingTimeLabel.gameObject.SetActive(true);

					EventScheduleDTO eventSchedule = BlackcombOnlineManager.Instance.Client.QuestClient.GetScheduleForQuest(currentQuest);
					// The timer label stays visible even without a schedule. The countdown, and
					// with it OnQuestTimeout, only starts when a schedule exists.
					if(eventSchedule != null)
					{
						remainingTimeLabel.StartTimer(eventSchedule.endTime, OnQuestTimeout);
					}
					
					ShowLabels();
				}
				else if(BlackcombQuestValidator.IsSecretLocation(currentQuest))
				{
					int skullCount = BlackcombOnlineManager.Instance.Client.QuestClient.SkullCount();
					int totalSkulls = BlackcombOnlineManager.Instance.Client.QuestClient.TotalAvailableSkulls;
					skullCountLabel.gameObject.SetActive(true);
					// The found count is capped at the total. For example, 12 found out of 10
					// displays as 10 of 10.
					skullCountLabel.text = LocManager.Instance.GetSubstitutedLocString("$MISSIONSCREEN_FOUND_TEXT", new string[]{ "[accent]", "[currency_green]" }, new object[] { (skullCount > totalSkulls) ? totalSkulls : skullCount, totalSkulls });
					ShowLabels();
				}
				else
				{
					remainingTimeLabel.StopTimer();
					remainingTimeLabel.gameObject.SetActive(false);
					HideLabels();
				}
			}
			else
			{
				ShowLabels();
				remainingTimeLabel.gameObject.SetActive(false);
				difficultyLabel.gameObject.SetActive(true);
			}
			
			// Dispose first so the list holds only this location's events.
			scrollableList.DisposeList();
			
			scrollableList.LoadList(events, "ScrollableListScrollToItem", "ScrollableListItemLayout", string.Empty);

			// A quest id in the payload picks the entry to scroll to. Without one, the list
			// chooses its own active quest.
			if(payload.questId.HasValue)
			{
				scrollableList.ScrollToActiveQuest(payload.questId.Value);	
			}
			else
			{
				scrollableList.ScrollToActiveQuest();
			}
		}
	}

	void ShowLabels()
	{
		labelsBackgroundTr.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// A zero x scale collapses the labels background horizontally without deactivating it.
	/// ShowLabels restores the scale to 1.
	/// </summary>
	void HideLabels()
	{
		labelsBackgroundTr.localScale = new Vector3(0.0f, 1.0f, 1.0f);
	}

	public override void OnPush()
	{
		base.OnPush();
		StartCoroutine(OnEnterScreen());
	}

	/// <summary>
	/// The coroutine's only yield is at the end, so all of this setup runs synchronously inside
	/// OnPush's StartCoroutine call.
	/// </summary>
	IEnumerator OnEnterScreen()
	{
		if(ScreenManager.Instance.GetScreenOverlay(Strings.CURRENCY_OVERLAY) == null)
		{
			ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
		}

		QuestScreenModelPayload payload = (QuestScreenModelPayload) Singleton<ScreenTransitioner>.Instance.GetScreenModelPayload();

		SimLocationDefinition eventData = payload.screenSimDefinition as SimLocationDefinition;

		MapController mapController = null;
		// Event, secret and regular dungeon locations cover the map with the background image.
		// Other types leave the map visible and lock its camera if a MapController is registered.
		if(eventData.World.QuestType == BlackcombQuestType.EventWorld ||
		   eventData.World.QuestType == BlackcombQuestType.SecretLocation ||
                eventData.World.QuestType == BlackcombQuestType.RegularDungeon)
		{
			backgroundImage.gameObject.SetActive(true);
		}
		else
		{
			if(ServiceLocator.IsRegistered<MapController>())
			{
				mapController = ServiceLocator.Get<MapController>();
			}

			backgroundImage.gameObject.SetActive(false);
		}

		if(mapController != null)
		{
			mapController.DisableMapCameraControls();
		}

		if(eventData != null)
		{
			locationLabel.text = LocManager.Instance.GetLocString(eventData.World.name);
			difficultyLabel.text = LocManager.Instance.GetLocString(eventData.DifficultyName);
			InitializeScreen(eventData, payload);

			SimQuestDefinition eventDefinition = eventData.Events.FirstOrDefault() as SimQuestDefinition;
			if(eventDefinition != null && eventDefinition.eventType == 2) // secret location
			{
				Singleton<NotificationService>.Instance.MarkSecretLocationAsNotNew(eventDefinition.id);
			}

			// send analytics data of viewed location
			BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("BlackcombMapLocationView", eventData.id.ToString());
		}

		if(!Singleton<AudioManager>.Instance.IsPlayingBackgroundAudioSFX() && ServiceLocator.IsRegistered<LocationManager>())
		{
			ServiceLocator.Get<LocationManager>().PlayLatestBackgroundSfx();
		}

		if(ScreenManager.Instance.GetScreenOverlay(Strings.LOADING_OVERLAY) != null)
		{
			ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
		}

		AppState.ChangeAppState(Strings.APP_STATE_SHOW_QUEST_SCREEN);
		yield return null;
	}

	/// <summary>
	/// The registration lasts while this component is enabled. If another instance is already
	/// registered, this one is not added, but OnDisable still unregisters whatever is registered.
	/// </summary>
	private void OnEnable()
	{
		if(!ServiceLocator.IsRegistered<QuestScreen>())
		{
			ServiceLocator.Register<QuestScreen>(this);
		}
	}

	private void OnDisable()
	{
		if(ServiceLocator.IsRegistered<QuestScreen>())
		{
			ServiceLocator.Unregister<QuestScreen>();
		}
	}

	public override void OnPop()
	{
		base.OnPop();
		scrollableList.DisposeList();
	}
	
	public override void OnReturn(UIScreen fromScreen)
	{
		CurrencyOverlayScreen.UpdateSocialDisplay(false, true);
		base.OnReturn(fromScreen);
	}
	
	/// <summary>
	/// Inactive event-world quests are ignored with no feedback. An unlocked quest stops the
	/// ambience loop, opens team selection with the quest as its payload, and announces the
	/// selection on the EventBus.
	/// </summary>
	public void OnEnterQuest(SimQuestDefinition eventData)
	{
		if(BlackcombQuestValidator.GetQuestType(eventData) == BlackcombQuestType.EventWorld && 
		   !BlackcombOnlineManager.Instance.Client.QuestClient.IsQuestActive(eventData))
		{
			return;
		}
		
		if(eventData.IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient))
		{
			Singleton<AudioManager>.Instance.StopPlayingBackgroundAudioSFXLoop();
			Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<TeamSelectionScreen>(new TeamSelectionScreenModelPayload(){screenSimDefinition = eventData}, false);
		
			Singleton<EventBus>.Instance.Send(new Lornetro.Events.OnQuestSelected(eventData));
		}
		else
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(Strings.SCREEN_QUEST_LOCKED_POPUP_TITLE, Strings.SCREEN_QUEST_LOCKED_POPUP_BODY, null);
		}
	}

	public void OnEnterStory(SimStoryDefinition eventData)
	{
		if(eventData.IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient))
		{
			Singleton<AudioManager>.Instance.StopPlayingBackgroundAudioSFXLoop();
			Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<StoryScreen>(new StoryScreenModelPayload(){screenSimDefinition = eventData}, true);
			
			Singleton<EventBus>.Instance.Send(new Lornetro.Events.OnStorySelected(eventData));
		}
		else
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(Strings.SCREEN_STORY_LOCKED_POPUP_TITLE, Strings.SCREEN_STORY_LOCKED_POPUP_BODY, null);
		}
	}

	[RagTagButton("DropInfo_Btn")]
	public void DropInfoButton()
	{
		if(locationDef != null)
		{
			ScreenManager.Instance.PushScreen<DropInfoPopup>().Configure(locationDef.DropInfo);
		}
	}

	[RagTagButton("Back_Btn")]
	public void OnBackButton()
	{
		if(onBackCalled) 
			return;
		onBackCalled = true;
		// The destination follows the world's quest type. Regular dungeons go to the dungeons home
		// section, event worlds and key dungeons go to live events, secret locations go to the
		// default home, and regular or story quests go back to the world screen for this location.
		BlackcombQuestType questType = locationDef.World.QuestType;
	
		switch (questType)
		{
			case BlackcombQuestType.RegularDungeon:
                Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(new HomeScreenModelPayload() { transitionTo = Strings.HOME_SECTION_DUNGEONS }, true);
				break;
				
			case BlackcombQuestType.EventWorld:
			case BlackcombQuestType.KeyDungeon:
				Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(new HomeScreenModelPayload() { transitionTo = Strings.HOME_SECTION_LIVEEVENTS }, true);
				break;
			
			case BlackcombQuestType.SecretLocation:
				Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(null, true);
				break;

			case BlackcombQuestType.Regular:
			case BlackcombQuestType.Story:
				Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<WorldScreen>(new WorldScreenModelPayload() { screenSimDefinition = locationDef.World, locDef = locationDef }, false);
				break;
		}
	}

	private DateTime ServerTime 
	{
		get { return (BlackcombOnlineManager.Instance.Client.HealthcheckClient as online.client.services.healthcheck.IServerDateTimeProvider).ProjectedServerTime.Value; }
	}

	/// <summary>
	/// Called by the countdown when the event's end time passes, and leaves for the home screen.
	/// </summary>
	private void OnQuestTimeout()
	{
		Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(null, true);
	}
	
	/// <summary>
	/// Polled every frame. The onBackCalled flag keeps a repeated back press from causing more than
	/// one transition.
	/// </summary>
	private void Update()
	{
		if(CheckBackButtonPress())
		{
			OnBackButton();
		}
	}

}

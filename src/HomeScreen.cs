using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using online.common.services.itemtx;
using Lornetro;
using Lornetro.Events;
using online.client.services.itemtx;
using blackcomb.client.services;
using blackcomb.common.services.quest;
using blackcomb.common.services.inventory;
using blackcomb.client.services.dailyChallenges;
using blackcomb.common.services.players;
using blackcomb.common.services.dailyChallenges;
using PathologicalGames;
#if !SPLIT_ASSEMBLIES
#endif
using TalviNia.Tags;
using TalviNia.Analytics;

public class HomeScreen : BlackcombScreen
{
	[RagTag("SpaceMapManager")]
	SpaceMapManager spaceMapManager = null;
	[RagTag("SpaceMapManager")]
	TweenPosition enterWorldTween = null;

	[RagTag("PlayerName_Lbl")]
	UILabel playerNameLabel;
	[RagTag("LevelName_Lbl")]
	UILabel levelLabel;
	[RagTag("LevelProgress")]
	UISlider levelProgress;

	[RagTag("CutSceneManager")]
	CutSceneManager csManager;
	[RagTag("GameObjectPool")]
	SpawnPool spawnPool;

	[RagTag("Avatar_Bg_Sprite")]
	UITexture avatar;

	[RagTag("Container_Widget")]
	protected UIWidget containerWidget;

	[RagTag("RemainingTimeContainer")]
    GameObject remainingTimeContainer;
    [RagTag("WorldRemainingTime")]
    private TimerView worldRemainingTime;
    [RagTag("WorldRemainingTimeLabel")]
    private UILabel worldRemainingTimeLabel;
    [RagTag("PlayModeSwitchLabel")]
	UILabel playModeSwitchLabel;
    [RagTag("WorldNameLabel")]
    protected UILabel worldName;
    [RagTag("WorldClassIconGrid")]
    UIGrid worldClassIconGrid;
    [RagTag("WorldClassIcon_0")]
    UISprite worldClassIcon0;
	[RagTag("WorldClassIcon_1")]
    UISprite worldClassIcon1;
	[RagTag("WorldNameLabel")]
	GameObject currencyBar;
	[RagTag("WorldLockedSprite")]
	protected GameObject worldLockSprite;

	[RagTag("MyEddieNotificationLabel")]
	NewItemNotificationWidget myEddieNotificationLabel;
	[RagTag("BookOfSoulsNotificationLabel")]
	NewSoulsNotificationWidget bookOfSoulsNotificationLabel;
	[RagTag("TrooperNotificationLabel")]
	NewRequestsNotificationWidget trooperNotificationLabel;
	[RagTag("Bottom_Btns")]
	GameObject bottomBar;
	[RagTag("UserInfo_Btn")]
	GameObject profileBar;
	[RagTag("Dungeons_Btn")]
	GameObject dungeonButton;
    [RagTag("DailyChallenges_Available")]
	GameObject dailyChallengeAvailabe;
	[RagTag("PVP_Btn")]
	GameObject pvpButton;
	[RagTag("PVP_Beta_Banner")]
	GameObject pvpBetaBanner;
	[RagTag("Event_Banner")]
	GameObject eventBanner;

	[RagTag("WidgetTable")]
	HomeScreenWidgetTable widgetTable;
	[RagTag("DungeonsButtonIcon")]
	GameObject dungeonsButtonIcon;
	[RagTag("CampaignButtonIcon")]
	GameObject campaignButtonIcon;
	[RagTag("DungeonPressVFX")]
	ParticleSystem dungeonPressVFX;
	[RagTag("CampaignPressVFX")]
	ParticleSystem campaignPressVFX;

    [SerializeField]
    WorldProgress worldProgress;

    private bool wasInputDisabled = false;
    private bool isAnimating = false;
	private bool didClickOnWorld = false;

	public int dialogWorldId;
	public bool forceDialogDisplay;

	private SimWorldDefinition selectedWorld;

	public bool ContinueLoadingWorlds { get; set; }
	public DailyChallenges DailyChallenges { get { return ServiceLocator.Get<DailyChallenges>(); } }
    public SpaceMapManager SpaceMapManager { get { return spaceMapManager; } }
	public HomeScreenModelPayload Payload { get; private set; }
	public bool IsSpaceMapInitialized { get { return this.spaceMapManager.IsInitialized; } }

    public Texture2D defaultProfilePic;

    public PlayAudioSource onUnlockedWorldClick;
    public PlayAudioSource onLockedWorldClick;
    public PlayAudioSource removeLockWorldAudio;

	public PlayAudioSource onDungeonsButtonClick;
	
	public PlayAudioSource onNewsButtonClick;

	public PlayAudioSource onLockedDungeonButtonClick;

	IEnumerator OnEnterScreen(SpaceMapType mapType)
	{
		ScreenManager.Instance.DisableInput();
		this.wasInputDisabled = true;
		this.didClickOnWorld = false;
		this.worldClassIconGrid.gameObject.SetActive(false);

		while (!GameLoader.isComplete)
			yield return null;

		if (this.enterWorldTween)
			this.enterWorldTween.ResetToBeginning();

		this.isAnimating = false;
		bool movieExists = false;

		this.Payload = Singleton<ScreenTransitioner>.Instance.GetScreenModelPayload() as HomeScreenModelPayload;

		if (this.Payload != null)
		{
			this.isAnimating = this.Payload.animate;
			movieExists = !string.IsNullOrEmpty(this.Payload.movie);
		}
		
		if (!ServiceLocator.IsRegistered<HomeScreen>())
		{
			ServiceLocator.Register<HomeScreen>(this);
		}
		
		this.SetupPVPButton();
		this.SetupDailyChallengesButton();

		Singleton<BlackcombLoginFlow>.Instance.onPlayerStartSucceed += OnPlayerStart;

		AppState.ChangeAppState(BlackcombAppStateTrigger.HOME);

		// Because transition duration is 0 and we need the screen transitioner to finish 
		// before we can start SpaceMapTransition, let's disable input so they won't see our wait
		this.wasInputDisabled = false;

		yield return StartCoroutine(this.spaceMapManager.Initialize(SpaceMapDataManager.Instance));

		while (Singleton<ScreenTransitioner>.Instance.transitionInProgress)
			yield return null;

		if(this.Payload == null||string.IsNullOrEmpty(this.Payload.transitionTo)||this.Payload.transitionTo == "none")
		{
			this.spaceMapManager.ShowMap(mapType);
		}

		if(this.Payload != null && !string.IsNullOrEmpty(this.Payload.transitionTo))
		{
			switch (this.Payload.transitionTo)
			{
			case "timerift":
				this.OpenTimeRiftDungeon();
				break;
			case "bnwworld":
				this.OpenBraveNewWorldDungeon();
				break;
			case "secretlocation":
				this.OpenSecretLocationQuest(this.Payload.openQuestId);
				break;
			case "apvpdefense":
				if(!APVPMatchManager.IsPVPUnlocked())
				{
					string infoText = TalviNia.LocManager.Instance.GetSubstitutedLocString((BlackcombOnlineManager.Instance.Client.APVPClient.PlayerLegitimacy == APVPPlayerLegitimacy.Legitimate) ?(StringKeys.ML_APVP_1_LOCKED_POPUP):(StringKeys.ML_APVP_1_LOCKED_POPUP_LINK), new string[]{"LEVEL"}, new object[]{Lornetro.APVPVars.MinimumLevelForPVP},true);
					ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(infoText, TalviNia.LocManager.Instance.GetLocString(StringKeys.OK));
				} else {
					Singleton<APVPMatchManager>.Instance.LaunchAPVP(PvpScreen.Tabs.Defense);
				}
				break;
			case "apvpmatchup":
				this.OnPVP();
				break;
			default:
				break;
			}

			if(!ScreenManager.Instance.InputEnabled)
				ScreenManager.Instance.EnableInput();
			
			if(ScreenManager.Instance.GetScreenOverlay(ScreenKeys.LOADING_OVERLAY_SCREEN_KEY) != null)
				ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();

			yield break;
		}

		this.SetPlayModeSwitch();

		if (this.isAnimating)
		{
			SimWorldDefinition currentWorld = this.SpaceMapManager.GetCurrentWorldDef();
			SimWorldDefinition nextWorld = this.SpaceMapManager.GetNextWorldDef();
			if (!Singleton<NotificationService>.Instance.WasDifficultyNotified(currentWorld.Difficulties[(int)HomeDifficulty.HEROIC]))
			{
				// If the player couldn't see the "?" on this world, we do not want to play the full wobble and don't want to see the hard popup.
				ScreenManager.Instance.EnableInput();

                Singleton<ScreenTransitioner>.Instance.SetLastSelectedLocationDef(currentWorld);

                string currentWorldName = TalviNia.LocManager.Instance.GetLocString(currentWorld.name);
                yield return StartCoroutine(this.ShowPopup(StringKeys.ML_HERO_1, currentWorldName));

				Singleton<NotificationService>.Instance.MarkDifficultyAsNotified(currentWorld.Difficulties[(int)HomeDifficulty.HEROIC]);
				this.isAnimating = false;
			}
			else if (Singleton<NotificationService>.Instance.WasDifficultyNotified(currentWorld.Difficulties[(int)HomeDifficulty.HARD]))
			{
				if(ScreenManager.Instance.GetScreenOverlay(ScreenKeys.LOADING_OVERLAY_SCREEN_KEY) != null)
					ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();

				ScreenManager.Instance.EnableInput();
				this.isAnimating = false;
			}
			else
			{
				// if the user completed hard mode, we should play the animation
				if (this.Payload != null && movieExists)
				{
                    string movie = this.Payload.movie;
					movie = movie + ".mp4";
					FullScreenMovieControlMode controlType = FullScreenMovieControlMode.CancelOnInput;

					Handheld.PlayFullScreenMovie(movie, Color.black, controlType);

					string worldNameString = this.Payload.movie.Remove(0, 10);
					string wobbleText = TalviNia.LocManager.Instance.GetSubstitutedLocString(StringKeys.ML_WORLD_UNLOCK_HARD_1, new string[]{"WORLDNAME"}, new object[]{worldNameString}, true);
					bool isFinalWorld = (nextWorld == currentWorld || nextWorld.isComingSoon == 1);
					if (isFinalWorld)
					{
						wobbleText = wobbleText + " " + TalviNia.LocManager.Instance.GetLocString(StringKeys.FOLLOW_ON_TWITTER);
					}

					ScreenManager.Instance.EnableInput();

					yield return StartCoroutine(this.ShowPopupWithoutLoc(wobbleText));

					ScreenManager.Instance.DisableInput();
				}
				
				if (this.containerWidget)
				{
					this.worldLockSprite.transform.parent = this.transform;
					this.containerWidget.alpha = 0;
				}
	
				string worldName = TalviNia.LocManager.Instance.GetLocString(currentWorld.name);

				bool isUnlocking = (nextWorld != currentWorld && nextWorld.IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient));
				if (isUnlocking)
				{
					Singleton<EventBus>.Instance.Send<OnWorldUnlocked>(new OnWorldUnlocked(nextWorld));

					// Force OnFlip() call
					yield return new WaitForEndOfFrame();

					this.spaceMapManager.GetCorrectSpaceMap().GetNextWorld().SetLockedState(true);

					if(ScreenManager.Instance.GetScreenOverlay(ScreenKeys.CURRENCY_BAR) != null)
						ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();
					
					if(ScreenManager.Instance.GetScreenOverlay(ScreenKeys.LOADING_OVERLAY_SCREEN_KEY) != null)
						ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
					
					Singleton<ScreenTransitioner>.Instance.SetLastSelectedLocationDef(currentWorld);

					yield return StartCoroutine(this.SpaceMapManager.RotateToNextMap());
					
					//trigger the remove lock func
					yield return new WaitForSeconds(0.1f);
					this.worldLockSprite.SetActive(true);
					yield return StartCoroutine(this.SpaceMapManager.GetCorrectSpaceMap().GetCurrentWorld().AnimateUnlock());

					this.worldLockSprite.SetActive(false);
					if (this.removeLockWorldAudio != null) this.removeLockWorldAudio.TriggerAudio();
					
					yield return new WaitForSeconds(1f);

					ScreenManager.Instance.EnableInput();
					string newWorldName = TalviNia.LocManager.Instance.GetLocString(nextWorld.name);

					yield return StartCoroutine(this.ShowPopup(StringKeys.ML_WORLD_UNLOCK_HARD_2, newWorldName));
				}

				this.isAnimating = false;
				if (!ScreenManager.Instance.InputEnabled)
					ScreenManager.Instance.EnableInput();

				if (!Singleton<NotificationService>.Instance.WasDifficultyNotified(currentWorld.Difficulties[(int)HomeDifficulty.HARD]))
				{
					if (ScreenManager.Instance.GetScreenOverlay(ScreenKeys.LOADING_OVERLAY_SCREEN_KEY) != null)
						ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
					
					yield return StartCoroutine(this.ShowPopup(StringKeys.ML_HARD_1, worldName));

					Singleton<NotificationService>.Instance.MarkDifficultyAsNotified(currentWorld.Difficulties[(int)HomeDifficulty.HARD]);
				}

				if (isUnlocking)
				{
					this.dialogWorldId = nextWorld.id;
					yield return StartCoroutine(this.TriggerDialog());
				}

				if(ScreenManager.Instance.GetScreenOverlay(ScreenKeys.CURRENCY_BAR) == null)
					ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();

				CurrencyOverlayScreen.UpdateSocialDisplay(true, true);

				if (this.containerWidget)
				{
					this.containerWidget.alpha = 1;
					this.worldLockSprite.transform.parent = this.containerWidget.transform;
				}
			}
		}
		else
		{
			if(ScreenManager.Instance.GetScreenOverlay(ScreenKeys.LOADING_OVERLAY_SCREEN_KEY) != null)
				ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
			
			ScreenManager.Instance.EnableInput();
		}

		bool wasTutorialUnlockJustCompleted = false;
		if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
		{
			BlackcombTutorialManager blackcombTutorialManager = ServiceLocator.Get<BlackcombTutorialManager>();
			wasTutorialUnlockJustCompleted = blackcombTutorialManager.IsTutorialActive;
		}

		CurrencyOverlayScreen.UpdateSocialDisplay(true, true);
		
		yield return StartCoroutine(this.CheckSecretLocation());
		
		if(!wasTutorialUnlockJustCompleted)
			yield return StartCoroutine(this.CheckSacrificeUnlocked());

		yield return StartCoroutine(this.CheckAPVPUnlocked());

		yield return StartCoroutine(this.CheckLOLUnlockedScreen());

		yield return StartCoroutine(this.CheckBNWUnlockedScreen());

		while (Singleton<APVPMatchManager>.Instance.IsWaitingForPeriodRewardResponse)
			yield return null;

		Singleton<SacrificeManager>.Instance.CheckUnclaimedLoot();
		while (Singleton<SacrificeManager>.Instance.IsWaitingForLootCollection)
			yield return null;

		while (Singleton<SpecialOffersManager>.Instance.EventRewardManager.IsWaitingForServerResponse)
			yield return null;

		if (InventoryTools.IsOverflowed)
			PopupHelper.ShowOverflowPopup(this.OnOverflowPopupClick);
		else
		{
			bool hideRate = (Payload != null && Payload.animate);
			PopUpManager.Instance.popRateApp = hideRate;
		}
		
		this.widgetTable.SetUp();
		PopUpManager.Instance.widgetTable = this.widgetTable;
		PopUpManager.Instance.SetUp();
		BlackcombDeeplinkingManager.Instance.ProcessParameters();

		this.OnInitialized();
    }

	private void SetPlayModeSwitch()
	{
		this.dungeonButton.SetActive(false);

		switch (this.spaceMapManager.SpaceMapType)
		{
			case SpaceMapType.Campaign:
				this.playModeSwitchLabel.text = TalviNia.LocManager.Instance.GetLocString(StringKeys.PLAY_MODE_SWITCH_CAMPAIGN_MAP);
				this.campaignButtonIcon.SetActive(false);
				this.dungeonsButtonIcon.SetActive(true);
				this.dungeonPressVFX.Play();
				this.ShowBottomBar(true);
				break;

			case SpaceMapType.BNW_Dungeon:
				this.playModeSwitchLabel.text = TalviNia.LocManager.Instance.GetLocString(StringKeys.PLAY_MODE_SWITCH_BNW_MAP);
				this.campaignButtonIcon.SetActive(false);
				this.dungeonsButtonIcon.SetActive(true);
				this.ShowBottomBar(false);
				break;

			default:
				this.playModeSwitchLabel.text = TalviNia.LocManager.Instance.GetLocString(StringKeys.PLAY_MODE_SWITCH_DUNGEON_MAP);
				this.campaignButtonIcon.SetActive(true);
				this.dungeonsButtonIcon.SetActive(false);
				this.campaignPressVFX.Play();
				this.ShowBottomBar(true);
				break;
		}

		bool mandatoryTutorialsCompleted = ServiceLocator.Get<BlackcombTutorialManager>().AreMandatoryTutorialsCompleted();
		this.playModeSwitchLabel.gameObject.SetActive(mandatoryTutorialsCompleted);
		this.dungeonButton.SetActive(mandatoryTutorialsCompleted);
	}

	private IEnumerator RequestEventRewardData()
	{
		if (!Singleton<SpecialOffersManager>.Exists)
		{
			GARLETORDebug.LogError(StringKeys.SPECIAL_OFFERS_MANAGER_MISSING);
		}
		else if (Singleton<SpecialOffersManager>.Instance.EventRewardManager == null)
		{
			GARLETORDebug.LogError(StringKeys.EVENT_REWARD_MANAGER_MISSING);
		}
		else
		{
			Singleton<SpecialOffersManager>.Instance.EventRewardManager.RequestEventRewardData(this.OnRequestEventRewardDataFailure);
		}
		yield break;
	}

	private void OnRequestEventRewardDataFailure(string code)
	{
		ScreenManager.Instance.PushScreen<GenericPopupThree>().FillWithErrorCode(code, StringKeys.EVENT_REWARD_ERROR_TITLE, StringKeys.EVENT_REWARD_ERROR_TEXT, false, StringKeys.OK, null, false);
	}

	public override void OnPush()
	{
		this.ShowProfileBar(true);
		this.ShowBottomBar(true);
		this.ShowCurrencyBar(true);

		Singleton<NotificationService>.Instance.UpdateSecretLocations();
		Singleton<NotificationService>.Instance.UpdateFragments();
		this.SetupSelectedWorld(null);

		if (ServiceLocator.IsRegistered<MapController>())
		{
			MapController mapController = ServiceLocator.Get<MapController>();
			Destroy(mapController.gameObject);
		}

		this.SetPlayerDataWidget();
		Singleton<APVPMatchManager>.Instance.GetDefenseHistoryDeltaCount();
		this.SetNotificationLabels(true);

		base.OnPush();

		this.StartCoroutine(this.OnEnterScreen(this.spaceMapManager.SpaceMapType));

		if (Singleton<SpecialOffersManager>.Instance.EventRewardManager.IsEventRewardDataRequired())
		{
			this.StartCoroutine(RequestEventRewardData());
		}
	}

	public override void OnPop()
	{
		if (this.spaceMapManager.IsInitialized)
		{
			this.spaceMapManager.GetCorrectSpaceMap().OnHomeScreenLeft();
		}

		ServiceLocator.Unregister<HomeScreen>();
		this.SetupSelectedWorld(null);

		if (this.wasInputDisabled)
		{
			this.wasInputDisabled = false;
			ScreenManager.Instance.EnableInput();
		}

		base.OnPop();
	}

	public override void OnLeave(UIScreen toScreen)
	{
		base.OnLeave(toScreen);

		if (this.spaceMapManager.IsInitialized)
		{
			this.spaceMapManager.GetCorrectSpaceMap().OnHomeScreenLeft();
		}
	}

	public void SetupSelectedWorldTimer(SimWorldDefinition simWorld)
	{
		var questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
		SimQuestDefinition simQuest = simWorld != null ? simWorld.GetFirstQuest() : null;
		if (simWorld != null  &&  this.worldRemainingTime != null)
		{
            if (questClient.IsQuestActive(simQuest))
            {
				this.remainingTimeContainer.gameObject.SetActive(true);
				this.worldRemainingTimeLabel.text = TalviNia.LocManager.Instance.GetLocString(StringKeys.ENDS_IN);
				this.worldRemainingTime.StartTimer(questClient.GetScheduleForQuest(simQuest).endTime);
				this.worldLockSprite.SetActive(false);
			}
            else if (questClient.IsQuestNotYetReady(simQuest))
            {
				this.remainingTimeContainer.gameObject.SetActive(true);
				this.worldRemainingTimeLabel.text = TalviNia.LocManager.Instance.GetLocString(StringKeys.STARTS_IN);
				this.worldRemainingTime.StartTimer(questClient.GetScheduleForQuest(simQuest).startTime);
				this.worldLockSprite.SetActive(true);
			}
		}
	}

	void OnPlayerStart()
	{
		if (Singleton<SpecialOffersManager>.Instance.EventRewardManager.IsEventRewardDataRequired())
		{
			this.StartCoroutine(RequestEventRewardData());
		}

		this.SetPlayerDataWidget();
	}

	private void SetPlayerDataWidget()
	{
		var player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
		if (player != null)
		{
			string username = GameAccountManager.Instance.LoginUserName;
			if (string.IsNullOrEmpty(username))
			{
				username = TalviNia.LocManager.Instance.GetSubstitutedLocString(StringKeys.GUEST_ACCOUNT_NAME, new string[]{"accountNum"}, new object[]{GameAccountManager.Instance.LoginUserId}, true);
			}
			
			this.playerNameLabel.text = username;

			if (BentoSocial.instance.activeWrappers[BentoSocial.WrapperType.Facebook].accountData.profilePic != null)
			{
				this.avatar.mainTexture = BentoSocial.instance.activeWrappers[BentoSocial.WrapperType.Facebook].accountData.profilePic;
			}
			else if (this.defaultProfilePic != null && this.avatar.mainTexture != this.defaultProfilePic)
			{
				this.avatar.mainTexture = this.defaultProfilePic;
			}

			this.levelLabel.text = player.level.ToString();

			if(player.meta == null)
			{	
					var playerrankDefinitions = (SimGrowthCurveDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.PlayerRankData, 0);

					int currentLevel ;
					int Endex;
					int Edex;

					PlayerRankDataIndexes.GetProgressToNextLevel(playerrankDefinitions.Data, (int)player.level    ,   out Edex ,out currentLevel, out Endex);

					var percentToNextLevel = (float)(player.experience - Edex) / (float)(Endex - Edex);
					this.levelProgress.value = percentToNextLevel;
			}
			else
			{
				var metadata = blackcomb.common.services.inventory.MetaHelper.GetMetaMap(player.meta);
				float experience;
				if (float.TryParse(metadata["exp_percent"], out experience))
				{
					if (Single.IsInfinity(experience) || Single.IsNaN(experience))
					{
						experience = 0;
					}
				}
				else
				{
					experience = 0;
				}

				this.levelProgress.value = experience;
			}
			this.widgetTable.SetUp();
		}
	}

	private void SetNotificationLabels(bool isLocal)
	{
		if (this.myEddieNotificationLabel != null)
			this.myEddieNotificationLabel.UpdateLabel(isLocal);
		if (this.bookOfSoulsNotificationLabel != null)
			this.bookOfSoulsNotificationLabel.UpdateLabel(isLocal);
		if (this.trooperNotificationLabel != null)
			this.trooperNotificationLabel.UpdateLabel();
	}

	public void SetupSelectedWorld(SimWorldDefinition worldDef)
	{
		if (worldDef != null)
		{
			if (this.selectedWorld != worldDef)
			{
				string worldName = TalviNia.LocManager.Instance.GetLocString(worldDef.name);

				this.selectedWorld = worldDef;
				
				this.worldName.text = worldName;
				this.worldName.alpha = 0;

				worldProgress.SetWorld(worldDef);
				worldProgress.SetAlpha(0);

				worldClassIconGrid.gameObject.SetActive(true);
				worldClassIcon0.gameObject.SetActive(false);
				worldClassIcon1.gameObject.SetActive(false);
				if (!string.IsNullOrEmpty(worldDef.className))
				{
					worldClassIcon0.gameObject.SetActive(true);
					worldClassIcon0.spriteName = worldDef.className;
				}
				if (!string.IsNullOrEmpty(worldDef.className1))
				{
					worldClassIcon1.gameObject.SetActive(true);
					worldClassIcon1.spriteName = worldDef.className1;
				}
				worldClassIconGrid.Reposition();

				remainingTimeContainer.gameObject.SetActive(false);
				
				var questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
				switch (worldDef.QuestType)
				{
					case (BlackcombQuestType.Regular):
					case (BlackcombQuestType.RegularDungeon):
						worldRemainingTime.StopTimer();
						worldRemainingTime.label.text = string.Empty;
    	                worldRemainingTimeLabel.text = string.Empty;
						worldLockSprite.SetActive(!worldDef.IsUnlocked(questClient));
						break;

					case (BlackcombQuestType.EventWorld):
						worldRemainingTime.label.alpha = 0;
						worldRemainingTimeLabel.alpha = 0;
						worldLockSprite.SetActive(!questClient.IsQuestActive(worldDef.GetFirstQuest()));
						this.SetupSelectedWorldTimer(worldDef);
						break;
				}
				Singleton<NotificationService>.Instance.SetupWorld(worldDef);
			}
		}
		else
		{
			this.selectedWorld = null;
			
			this.worldName.text = string.Empty;
			this.worldName.alpha = 0;

			this.worldProgress.SetWorld(null);
			this.worldProgress.SetAlpha(0);

			this.worldRemainingTime.label.text = string.Empty;
			this.worldRemainingTime.label.alpha = 0;
			this.worldRemainingTimeLabel.text = string.Empty;
            this.worldRemainingTimeLabel.alpha = 0;
            this.worldClassIcon0.alpha = 0;
			this.worldClassIcon1.alpha = 0;
			this.worldLockSprite.SetActive(false);
			this.remainingTimeContainer.gameObject.SetActive(false);
		}
	}

	public void GoToWorld(SimWorldDefinition world)
	{
		if (this.isAnimating || this.didClickOnWorld)
			return;

        BlackcombQuestClient questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
        SimQuestDefinition simQuestDef = world.GetFirstQuest();

		if (world.isComingSoon == 1 && ScreenManager.Instance.GetTopScreen().GetType() != typeof(GenericPopupThree))
		{
			// Prevent button press if world coming soon
			ScreenManager.Instance.PushScreen<GenericPopupThree>().Fill(world.comingSoonPopupTitleLoc, world.comingSoonPopupLoc, false, StringKeys.OK);
			
			if (this.onLockedWorldClick != null)
				this.onLockedWorldClick.TriggerAudio();

			return;

		}

		if (world.nestedSpaceMapId != SimSpaceMapDefinition.INVALID_ID)
		{
			// We are about to go to a nested spacemap.
			this.OpenBraveNewWorldDungeon();
			return;
		}

        if (!world.IsUnlocked(questClient) || (BlackcombQuestValidator.IsEventWorld(simQuestDef) && !questClient.IsQuestActive(simQuestDef)))
        {
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(
				StringKeys.MORE_WORLDS_LOCKED_1, 
				StringKeys.MORE_WORLDS_LOCKED_2, 
				() =>
				{
					this.didClickOnWorld = false;
				},
				true,
				false);
			
			this.spaceMapManager.RotateToIndex(0);

			if (this.onLockedWorldClick != null)
				this.onLockedWorldClick.TriggerAudio();
		}
		else
		{
			switch (world.QuestType)
			{
				case (BlackcombQuestType.Regular):
					this.GoToCampaignWorld(world);
					break;
				case (BlackcombQuestType.RegularDungeon):
				case (BlackcombQuestType.EventWorld):
					this.GoToDungeonQuests(world);
					break;
			}
		}
	}
    
	private void PrepareWorldTransition()
	{
		if (this.enterWorldTween)
		{
			this.enterWorldTween.PlayForward();
		}
		if (this.onUnlockedWorldClick != null)
		{
			this.onUnlockedWorldClick.TriggerAudio();
		}
	}

	private void GoToCampaignWorld(SimWorldDefinition world)
	{
		didClickOnWorld = true;

        PrepareWorldTransition();

		WorldScreenModelPayload worldScreenPayload = new WorldScreenModelPayload();
		worldScreenPayload.screenSimDefinition = world;
		Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<WorldScreen>(worldScreenPayload, true);

		Singleton<EventBus>.Instance.Send<OnWorldSelected>(new OnWorldSelected(world));
	}

	private void GoToQuestList(SimLocationDefinition location, int? questId = null)
	{
		if (!questId.HasValue)
		{
			SimQuestDefinition defaultQuest = location.Events.FirstOrDefault() as SimQuestDefinition;

			questId = defaultQuest.id;
		}
		QuestScreenModelPayload questScreenPayload = new QuestScreenModelPayload();
		questScreenPayload.screenSimDefinition = location;
		questScreenPayload.questId = questId;
		Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<QuestScreen>(questScreenPayload, true);
	}

	private void GoToDungeonQuests(SimWorldDefinition world)
	{
		if (world.Locations.IsNullOrEmpty())
		{
			GARLETORDebug.LogError(StringKeys.YOUHAVENO);
			return;
		}

		SimQuestDefinition simQuest = world.GetFirstQuest();
		BlackcombQuestClient questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
		if (simQuest.IsUnlocked(questClient) || questClient.IsQuestActive(simQuest))
		{
			didClickOnWorld = true;

			SimLocationDefinition location = world.Locations.First();
			if (!location.IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient))
			{
				ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(StringKeys.LOCATION_LOCKED, StringKeys.LOCATION_LOCKED_DESCRIPTION, null, true, false);
                return;
			}
			int? questId = (Payload != null) ? Payload.openQuestId : null;

			switch (world.QuestType)
			{
				case BlackcombQuestType.SecretLocation:
					this.GoToQuestList(location, questId);
					break;

				case BlackcombQuestType.EventWorld:
				case BlackcombQuestType.KeyDungeon:
				case BlackcombQuestType.RegularDungeon:
				default:
					this.PrepareWorldTransition();

					QuestScreenModelPayload questScreenPayload = new QuestScreenModelPayload();
					questScreenPayload.screenSimDefinition = location;
					Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<QuestScreen>(questScreenPayload, true);

					Singleton<EventBus>.Instance.Send<OnLocationSelected>(new OnLocationSelected(location));
					break;
			}
		}
		else
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(StringKeys.NO_MORE_LOCATIONS_1, StringKeys.NO_MORE_LOCATIONS_2, null, false, false);
		}
	}

	public void DebugTriggerDialog()
	{
		this.StartCoroutine(this.TriggerDialog());
	}

	IEnumerator TriggerDialog()
	{
		if (this.dialogWorldId != 0)
		{
			SimWorldDefinition worldDef = GameLoader.DataManager
				.GetTunableObjectOfType(SimDataTypes.World, this.dialogWorldId) as SimWorldDefinition;

			if (worldDef != null || this.forceDialogDisplay)
			{
				var dialogs = DialogHelper.BuildDialogsForSpaceMap(worldDef);

				if (dialogs.Count > 0)
				{
					CutScene genericDialog = CutSceneFactory.GenericDialog(
						this.spawnPool, dialogs,
						this.csManager.transform);
					this.csManager.EnqueueCutSceneElement(genericDialog);
				}
				while (this.csManager.IsProcessing)
				{
					yield return null;
				}
			}
		}
	}

	[RagTagButton("UserInfo_Btn")]
	public void UserInfoClick()
	{
		var isUserLinked = GameAccountManager.Instance.IsLinkedWithWrapper();
		
		if (isUserLinked == false)
		{
			BentoSocialUI.PushScreen<SocialWrapperLoginScreen>();
		}
		else
		{
			BentoSocialUI.PushScreen<AccountScreen>();
		}
	}

    public void OnOverflowPopupClick()
    {
        var itemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
		var gachaItems = itemTxClient.GetItemInstancesByTag(BlackcombItemTag.Canister) ?? new List<ItemInstanceDTO>(0);

		if (gachaItems.Any(x => x.itemSlot_id == BlackcombItemSlots.BattleSlot ||
								x.itemSlot_id == BlackcombItemSlots.CharacterSlot))
        {
			BlackcombScreenManager.GoToGachaScreen(false);
        }
		else
        {
			BlackcombScreenManager.GoToCharactersScreen(false);
        }
    }

	[RagTagButton("Settings_Btn")]
	public void OnSettingsClick()
	{
		ScreenManager.Instance.PushScreen<SettingsScreen>();
	}

	[RagTagButton("My_Eddie_Btn")]
	public void OnEddieClick()
	{
		BlackcombScreenManager.GoToCharactersScreen(false);
	}

	[RagTagButton("Friends_Btn")]
	public void OnFriendsClick()
	{
		if (Singleton<BlackcombSocialFriendsManager>.Instance.IsBlackcombSocialAvailable)
		{
			BlackcombScreenManager.GoToSocialScreen(BlackcombFriendsListScreen.State.MyTrooper, string.Empty);
		}
		else
		{
			ScreenManager.Instance.PushScreen<GenericPopupThree>()
				.Fill(StringKeys.WANNA_START_ADVENTURE_WITH_FRICENDS_1, StringKeys.WANNA_START_ADVENTURE_WITH_FRICENDS_2, true, StringKeys.FRIENDS_LOCKED);
		}
	}

	[RagTagButton("Book_Btn")]
	public void OnGachaClick()
	{
	    if(InventoryTools.IsCharacterOverflowed)
    	    PopupHelper.ShowOverflowPopup(this.OnOverflowPopupClick);
        else
    		BlackcombScreenManager.GoToGachaScreen(false);
	}

    [RagTagButton("DailyChallenges_Btn")]
    public void OnDailyChallengesClick()
    {
		if (this.DailyChallenges.IsDailyChallengeEnabled)
        {
        	Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<DailyChallengesScreen>(null, true);
        }
		else
		{
			ScreenManager.Instance.PushScreen<GenericPopupThree>().Fill(StringKeys.DAILY_CHALLENGS_DISABLE, StringKeys.DAILY_CHALLENGS_DISABLE_TEXT, true, StringKeys.OK);
		}
    }

	[RagTagButton("Shop_Btn")]
    public void OnShop()
    {
        ScreenManager.Instance.PushScreen<RealMoneyStoreScreen2>().Setup(StoreHelper.GetStoreCatalogs(), StoreItemType.Booster);
        CurrencyOverlayScreen.UpdateSocialDisplay(true, true);
    }

    [RagTagButton("PVP_Btn")]
    public void OnPVP()
    {
		var player = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
		if (player != null)
		{
			// Lean plum shouldn't disappear once we set it... but just in case they find a way? only going to protect against it if we've never launched APVP
			if (!APVPMatchManager.IsPVPLeanplumEnabled())
			{
				ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(StringKeys.COMING_SOON, StringKeys.PVP_COMING_SOON, null, false, false);
			}
			else if (!APVPMatchManager.IsPVPUnlocked())
			{	
				string infoText = TalviNia.LocManager.Instance.GetSubstitutedLocString((BlackcombOnlineManager.Instance.Client.APVPClient.PlayerLegitimacy == APVPPlayerLegitimacy.Legitimate) ?(StringKeys.ML_APVP_1_LOCKED_POPUP):(StringKeys.ML_APVP_1_LOCKED_POPUP_LINK), new string[]{"LEVEL"}, new object[]{Lornetro.APVPVars.MinimumLevelForPVP},true);
				ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(infoText, TalviNia.LocManager.Instance.GetLocString(StringKeys.OK));
			}
			else
			{
				Singleton<APVPMatchManager>.Instance.LaunchAPVP(PvpScreen.Tabs.Matchup);
			}
		}
    }

	void OpenBraveNewWorldDungeon()
	{
		SimQuestDefinition skullSimQuest = null;

		if (!DungeonNotificationManager.Instance.IsBNWDungeonUnlocked(out skullSimQuest))
		{
			if(ScreenManager.Instance.GetTopScreen().GetType() != typeof(GenericPopupThree))
			{
				ScreenManager.Instance.PushScreen<GenericPopupThree>().FillTemp(
					TalviNia.LocManager.Instance.GetLocString(StringKeys.THE_BRAVE_NEW_WORLD),
					TalviNia.LocManager.Instance.GetSubstitutedLocString(StringKeys.BRAVE_NEW_WORLD_LOCKED, new string[]{"BossName", "LocationName"}, new object[]{skullSimQuest.name, skullSimQuest.World.name},true),
					false,
					StringKeys.OK);
			}
			return;
		}

		this.spaceMapManager.ShowMap(SpaceMapType.BNW_Dungeon);
		this.SetPlayModeSwitch();

		//Checking if we need to send BNW event
		if (DungeonNotificationManager.Instance.IsBNWDungeonUnlocked())
        {
            if(!DungeonNotificationManager.Instance.BNWNotificationSeen())
            {
		        DungeonNotificationManager.Instance.UpdateBNWNotificationStatus(StringKeys.DNM_BNW_SEEN);
            }
        }

		//Handling Deep Linking
        if(this.Payload != null && this.Payload.screenSimDefinition != null)
            {
			SimLocationDefinition locationDef = (SimLocationDefinition)this.Payload.screenSimDefinition;
					
			this.GoToDungeonQuests(locationDef.World);
		}
	}

	void OpenTimeRiftDungeon()
	{
		if (!DungeonNotificationManager.Instance.AreDungeonsUnlocked())
		{
			if(this.onLockedDungeonButtonClick != null)
				this.onLockedDungeonButtonClick.TriggerAudio();
			
            SimQuestDefinition skullSimQuest = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, GlobalVars.TimeRiftDungeonsQuestIdUnlock) as SimQuestDefinition;
			ScreenManager.Instance.PushScreen<GenericPopupThree>().FillTemp(
				TalviNia.LocManager.Instance.GetLocString(StringKeys.TIME_RIFT),
				TalviNia.LocManager.Instance.GetSubstitutedLocString(StringKeys.TIME_RIFT_LOCKED_POPUP, new string[]{"BossName", "LocationName"}, new object[]{skullSimQuest.name, skullSimQuest.World.name},true),
				false,
				TalviNia.LocManager.Instance.GetLocString(StringKeys.SEE_SKULL_MAP));
			return;
		}

		if(SpaceMapDataManager.Instance.SpaceMaps[0].GetActiveOrCooldownWorlds().IsNullOrEmpty())
		{
			if(this.onLockedDungeonButtonClick != null)
				this.onLockedDungeonButtonClick.TriggerAudio();
			
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(StringKeys.KEY_COMING_SOON_POPUP_1, StringKeys.KEY_COMING_SOON_POPUP_2, null, false, false);
			return;
		}
			
		if(this.onDungeonsButtonClick != null)
			this.onDungeonsButtonClick.TriggerAudio();

		this.spaceMapManager.ShowMap(SpaceMapType.TR_Dungeon);
		this.SetPlayModeSwitch();

		if (DungeonNotificationManager.Instance.IsBNWDungeonUnlocked() && !DungeonNotificationManager.Instance.BNWNotificationSeen())
			this.spaceMapManager.RotateToWorldWithId(GlobalVars.BNW_WorldId);

		if (ScreenManager.Instance.GetScreenOverlay(ScreenKeys.CURRENCY_BAR_TR) == null)
			ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();

		ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(BlackcombTutorialMandatoryInfo.DUNGEONS.ToString(),"");

		//Handling Deep Linking
		if(this.Payload != null && this.Payload.openWorldId.HasValue)
		{
			SimWorldDefinition worldDef = (SimWorldDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.World, this.Payload.openWorldId.Value);
			
			GoToWorld(worldDef);
		}

		// Clear the payload from deep linking, we will no longer look for it
		this.Payload = null;
	}

	/// <summary>
	/// Method that gets the dungeons unlocking Leanplum value.  If leanplum is disabled
	/// or did not specify a good value, it defaults to false.
	/// </summary>
	/// <returns></returns>
	bool GetDungeonsLeanplum()
	{
		if (Singleton<LeanplumManager>.Exists && Singleton<LeanplumManager>.Instance.initialized &&
		    LeanplumManager.variables.ContainsKey(StringKeys.DUNGEONS_UI))
		{
			bool value = false;
			bool.TryParse(LeanplumManager.variables[StringKeys.DUNGEONS_UI].valueString, out value);
			return value;
        }
		return false;
    }

    [RagTagButton("Dungeons_Btn")]
	public void OnDungeons()
	{
        if (IsTransitioning)
            return;
        
		if (!GetDungeonsLeanplum())
		{
			ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(StringKeys.DUNGEONS_LOCKED, StringKeys.DUNGEONS_LOCKED_TEXT, null, false, false);
			return;
		}

		this.didClickOnWorld = false;

		ServiceLocator.Get<SettingsService>().SaveWorldRotation(
			this.spaceMapManager.RotationIndex,
			this.spaceMapManager.SpaceMapType);

        if (this.spaceMapManager.SpaceMapType == global::SpaceMapType.Campaign ||
			this.spaceMapManager.SpaceMapType == global::SpaceMapType.BNW_Dungeon)
        {
			this.OpenTimeRiftDungeon();
        }
        else
        {
			if(this.onDungeonsButtonClick != null)
				this.onDungeonsButtonClick.TriggerAudio();

            this.spaceMapManager.ShowMap(global::SpaceMapType.Campaign);
			this.SetPlayModeSwitch();
			ServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(BlackcombTutorialMandatoryInfo.CAMPAIGN.ToString(),"");
		}
    }

	protected override void OnDestroy()
	{
		if (Singleton<BlackcombLoginFlow>.Exists)
		{
			Singleton<BlackcombLoginFlow>.Instance.onPlayerStartSucceed -= OnPlayerStart;
		}
		ServiceLocator.Unregister<HomeScreen>();
		base.OnDestroy();
	}

	private void OnQuit()
	{
		if (Singleton<NotificationService>.Instance != null)
		{
            Singleton<NotificationService>.Instance.PrepareLocalPushNotifications();
        }
        DordaLia.DordaLiaApp.ExitUnity();
	}
	
	public override void OnReturn(UIScreen fromScreen)
    {
		if (fromScreen is BentoBackgroundScreen)
		{
			if (ScreenManager.Instance.GetScreenOverlay(ScreenKeys.CURRENCY_BAR_HOME) == null)
				ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
		}

		if (fromScreen is RealMoneyStoreScreen2)
        {
        	this.widgetTable.SetUp();
        }

		CurrencyOverlayScreen.UpdateSocialDisplay(true, true);

		Singleton<NotificationService>.Instance.UpdateFragments();
		this.SetPlayerDataWidget();
		this.SetNotificationLabels(true);
        
        if (fromScreen.GetType() == typeof(WorldScreen))
        {
			Singleton<APVPMatchManager>.Instance.GetDefenseHistoryDeltaCount();
        }

		this.didClickOnWorld = false;
        base.OnReturn(fromScreen); 
    
        this.OnInitialized();
    }

	void Update()
	{
		if (this.containerWidget == null || this.containerWidget.alpha != 0)
		{
			if (CheckBackButtonPress())
			{
				ScreenManager.Instance.PushScreen<GenericPopupTwo>()
					.Fill(StringKeys.QUIT_TITLE_1, StringKeys.QUIT_TITLE_2, StringKeys.QUIT_MESSAGE, null, StringKeys.CANCEL, OnQuit);
			}
		}
		
		if (!this.enabled || this.IsTransitioning)
		{
			return;
		}

		this.worldName.alpha = Mathf.Lerp(this.worldName.alpha, 1, Time.deltaTime * 2.5f);
		this.worldRemainingTime.label.alpha = Mathf.Lerp(this.worldRemainingTime.label.alpha, 1, Time.deltaTime * 2.5f);
		this.worldRemainingTimeLabel.alpha = Mathf.Lerp(this.worldRemainingTimeLabel.alpha, 1, Time.deltaTime * 2.5f);
        this.worldClassIcon0.alpha = Mathf.Lerp(this.worldClassIcon0.alpha, 1, Time.deltaTime * 2.5f);
		this.worldClassIcon1.alpha = Mathf.Lerp(this.worldClassIcon1.alpha, 1, Time.deltaTime * 2.5f);
	}

	private IEnumerator CheckSecretLocation()
	{
		var questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
		List<long> initialQuests;
		int maxNotificationsShowPerLoop;

		if (Singleton<NotificationService>.Instance.CheckSecretLocationUnlocked(questClient, out initialQuests, out maxNotificationsShowPerLoop))
		{
			for (int i = 0; i < initialQuests.Count; i++)
			{
				SimQuestDefinition quest = (SimQuestDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, (int)initialQuests[i]);

				if (quest.IsSkullUnlocked(questClient, maxNotificationsShowPerLoop) ||
				    GameLoader.DebugPopupHelper.ShouldShowPopup(StringKeys.OMCOLLECTION))
				{
				    yield return StartCoroutine(this.ShowPopupWithoutLoc(TalviNia.LocManager.Instance.GetSubstitutedLocString(StringKeys.AMAZING_FIND_1, new string[]{"LocName"}, new object[]{quest.name}, true),
			                                                        () => Singleton<NotificationService>.Instance.MarkInitialSecretLocationNotificationAsShown(quest.id)));
				}
			}
		}
	}
    
    private IEnumerator CheckSacrificeUnlocked()
    {
        if (!Singleton<SacrificeManager>.Instance.IsSacrificeUnlockPopupSeen)
        {
            yield return StartCoroutine(this.ShowPopupWithoutLoc(TalviNia.LocManager.Instance.GetLocString(StringKeys.CHARACTER_SACRIFICE_UNLOCKED)));
        }
    }

	private IEnumerator CheckLOLUnlockedScreen()
	{
		// LOL ("Leaderboard of Leagues" / Streaks.prefab)
		if (!DungeonNotificationManager.Instance.IsLOLUnlockScreenSeen())
		{
			yield return StartCoroutine(ShowLOLUnlockScreen());
		}
	}

	private IEnumerator CheckBNWUnlockedScreen()
	{
		// BNW ("Brave New World" / Brave New World.prefab)
		if (!DungeonNotificationManager.Instance.IsBNWUnlockScreenSeen())
		{
			yield return StartCoroutine(ShowBMWUnlockScreen());
		}
	}

	private IEnumerator CheckAPVPUnlocked()
	{
		NotificationService notificationService = Singleton<NotificationService>.Instance;
		if (notificationService.SimpleNotificationPending(StringKeys.NOTSIMPLE_TT) &&
			APVPMatchManager.IsPVPUnlocked() &&
			APVPMatchManager.IsPVPLeanplumEnabled())
		{	
			yield return StartCoroutine(ShowAPVPUnlockScreen());
			
			notificationService.MarkSimpleNotificationAsNotified(StringKeys.NOT_TROOPER);
		}
		// Regenerate check to see if we need to claim APVP rewards or start a new period
		if (APVPMatchManager.IsPVPUnlocked() &&
			DateTime.UtcNow > Singleton<APVPMatchManager>.Instance.WeeklyRewardsEndDate)
		{
			Singleton<APVPMatchManager>.Instance.ClaimPeriodReward().Execute(120f);
		}
	}

	private void SetupPVPButton()
	{
		ColorStateButton pvpStateButton = this.pvpButton.GetComponent<ColorStateButton>();
		pvpStateButton.SetState((APVPMatchManager.IsPVPUnlocked() && APVPMatchManager.IsPVPLeanplumEnabled()) ? 0 : 1);

		ILeanplumVariable pvpBetaVariable = Singleton<LeanplumManager>.Instance.GetVariable(StringKeys.PVP_BETA_VARIABLE);
		this.pvpBetaBanner.SafeSetActive(pvpBetaVariable.valueString == StringKeys.PVP_BETA_ENABLED_VALUE);
		this.eventBanner.SafeSetActive(APVPMatchManager.IsPVPUnlocked() && APVPMatchManager.IsPVPLeanplumEnabled() && APVPMatchManager.IsPVPEventEnabled());
	}

	private void SetupDailyChallengesButton()
	{
		var dailyChallengesClient = BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient;
		bool hasOpenChallenges = this.DailyChallenges.IsDailyChallengeEnabled && dailyChallengesClient.OpenChallenges.Count > 0;
		this.dailyChallengeAvailabe.SetActive(hasOpenChallenges);
	}

	private IEnumerator ShowPopup(string localizationID, string worldName)
	{
		string popupText = TalviNia.LocManager.Instance.GetSubstitutedLocString(localizationID, new string[]{"WORLDNAME"}, new object[]{worldName}, true);
		yield return StartCoroutine(this.ShowPopupWithoutLoc(popupText));
	}

	private IEnumerator ShowPopupWithHeader(string headerLocId, string bodyLocId, Action action = null)
	{
		bool waitForPopup = true;
		ScreenManager.Instance.PushScreen<GenericPopupThree>().Fill(headerLocId, bodyLocId, true, StringKeys.OK, () =>
		{
			if (action != null)
				action();
			waitForPopup = false;
		}, true);

		while (waitForPopup)
			yield return null;
	}

	private IEnumerator ShowLOLUnlockScreen()
	{
		bool waitForPopup = true;
		ScreenManager.Instance.PushScreen<LOLUnlockScreen>().Fill(() => waitForPopup = false);

		while (waitForPopup)
			yield return null;
	}

	private IEnumerator ShowBMWUnlockScreen()
	{
		bool waitForPopup = true;
		ScreenManager.Instance.PushScreen<BNWUnlockScreen>().Fill(() => waitForPopup = false);

		while (waitForPopup)
			yield return null;
	}

	private IEnumerator ShowAPVPUnlockScreen()
	{
		bool waitForPopup = true;
		ScreenManager.Instance.PushScreen<APVPUnlockScreen>().Fill(() => waitForPopup = false);

		while (waitForPopup)
			yield return null;
	}

	private IEnumerator ShowPopupWithoutLoc(string text, Action action)
	{
		bool waitForPopup = true;
		string okText = TalviNia.LocManager.Instance.GetLocString(StringKeys.OK);
		ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(text, okText, () =>
		{
			action();
			waitForPopup = false;
		}, true, true, null);

		while (waitForPopup)
			yield return null;
	}

	private IEnumerator ShowPopupWithoutLoc(string text)
	{
		bool waitForPopup = true;
		string okText = TalviNia.LocManager.Instance.GetLocString(StringKeys.OK);
		ScreenManager.Instance.PushScreen<GenericPopupOne>().FillTemp(text, okText, () => waitForPopup = false, true, true, null);

		while (waitForPopup)
			yield return null;
	}

	public void ShowBottomBar(bool show)
	{
		if (this.bottomBar != null && show != this.bottomBar.activeSelf)
		{
			this.bottomBar.SetActive(show);
		}
	}

	public void ShowProfileBar(bool show)
	{
		if (this.profileBar != null && show != this.profileBar.activeSelf)
		{
			this.profileBar.SetActive(show);
		}
	}

	public void ShowCurrencyBar(bool show)
	{
		if (show)
		{
			CurrencyOverlayScreen currencyScreen = ScreenManager.Instance.GetScreenInstance<CurrencyOverlayScreen>();
			if (currencyScreen == null || !currencyScreen.IsPushed)
			{
				ScreenManager.Instance.ShowScreenOverlay<CurrencyOverlayScreen>();
			}
			CurrencyOverlayScreen.UpdateSocialDisplay(true, true);
		}
		else
		{
			ScreenManager.Instance.HideScreenOverlay<CurrencyOverlayScreen>();
		}
	}

	[RagTagButton("SecretLocations")]
    public void OpenSecretLocationQuests()
    {
		OpenSecretLocationQuest();
    }

	private void OpenSecretLocationQuest(int? questId = null)
    {
		if (this.wasInputDisabled || this.isAnimating || this.didClickOnWorld)
			return;

		SimLocationDefinition location = (SimLocationDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Location, GlobalVars.GetSecretLocationId());
    	this.GoToQuestList(location, questId);
    }
}

using System;
using TalviNia.Tags;
using online.common.services;
using online.common.services.photon;
using UnityEngine;

public class BlackcombFriendsListScreen : RagTagScreen
{
	[RagTagAttribute("MyTroopers_Panel")]
	BlackcombTrooperPanel trooperPanel;
	[RagTagAttribute("Facebook_Panel")]
	BlackcombSocialPanel socialPanel;
	[RagTagAttribute("Recommended_Panel")]
	BlackcombRecommendedFriendPanel recommendedPanel;
	[RagTagAttribute("Requests_Panel")]
	BlackcombRequestPanel requestsPanel;
	[RagTagAttribute("Search_Panel")]
	BlackcombSearchPanel searchPanel;
	[RagTagAttribute("FindTroopers_Panel")]
	GameObject findTrooperPanel;
	[RagTagAttribute("MyTroopers_Btn")]
	UIToggle myTrooperToggle;
	[RagTagAttribute("FindTroopers_Btn")]
	UIToggle findTrooperToggle;
	[RagTagAttribute("Requests_Btn")]
	UIToggle requestsToggle;
	[RagTagAttribute("Recommended_Btn")]
	UIToggle recommendedToggle;
	[RagTagAttribute("Tabs")]
	UIWidget tabsWidget;
	[RagTagAttribute("FindTroopersNotification")]
	NewRequestsNotificationWidget findTrooperNotification;
	[RagTagAttribute("RequestsNotificationLabel")]
	NewRequestsNotificationWidget requestsNotification;

	BlackcombTrooperCounter[] trooperCounters;
	WidgetResizer[] widgetResizers;
    private static readonly DisplayedErrorCodes.DisplayedErrors _dErr = new DisplayedErrorCodes.DisplayedErrors("BLFR0");

	//To adjust the size of the widgets 
	public float PERCENTAGE_GAP = 1.0f;																	//Percentage off the tabsWidget's width. E.g. 0.3f = 30% off the tab's width

	//Return Location - indicates which screen the player came from, so we send back to that screen after the page is closed
	string returnLocation = string.Empty;
	
	public static System.Action<bool> onFriendsScreenPushPop;

	public static class State
    {
        public const int MyTrooper = 0;
        public const int Request = 1;
        public const int Recommended = 2;
        public const int Social = 3;
        public const int Search = 4;
    }
	public static int panelState { get; private set; }

	bool isInitialized;

	public static void ResetStaticVariables()
	{
		onFriendsScreenPushPop = delegate(bool obj) {};
		panelState = State.MyTrooper;
		UIScreen.ResetStaticVariables();
	}

	public override void Awake()
	{
		base.Awake();
		trooperCounters = GetComponentsInChildren<BlackcombTrooperCounter>();
		widgetResizers = GetComponentsInChildren<WidgetResizer>();
	}

	public override void OnPush()
	{
		base.OnPush();
		if (onFriendsScreenPushPop != null)
			onFriendsScreenPushPop(true);

		Singleton<BlackcombSocialFriendsManager>.Instance.onRemoveFriendSuccess += HandleRemoveFriendSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onAcceptInvitationSuccess += HandleAcceptInvitationSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onRejectInvitationSuccess += HandleRejectInvitationSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onInvitationSentSuccess += HandleInvitationSentSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onCancelInvitationSuccess += HandleCancelInvitationSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onSearchComplete += HandleSearchComplete;
		Singleton<BlackcombSocialFriendsManager>.Instance.onRefreshFriendsSuccess += HandleRefreshFriendsSuccess;
		GameAccountManager.Instance.onLinkSucceeded += socialPanel.HandleLinkSucceed;
		GameAccountManager.Instance.onLinkFailed += socialPanel.HandleLinkFail;
		Singleton<BlackcombSocialFriendsManager>.Instance.onUpdateRecommendedFriendsSuccess += recommendedPanel.OnRecommendedFriendsReady;
		Singleton<BlackcombSocialFriendsManager>.Instance.onGenericServerCallFailure += OnServerCallFailure;

		if(isInitialized == false)
		{
			SetWidgetAnchors();
			InitializePanels();
		}

		returnLocation = string.Empty;
		FriendsListScreenPayload payload = ScreenManager.Instance.GetScreenModelPayload() as FriendsListScreenPayload;
		
		if (payload != null)
		{			
			returnLocation = payload.source;
			
			switch(payload.state)
			{
				case State.Recommended:
					OnRecommendedButtonClick();
					break;
				case State.Request:
					OnRequestButtonClick();
					break;
				case State.Social:
					OnSocialButtonClick();
					break;
				case State.Search:
					OnSearchButtonClick();
					break;
				default: //Invalid state, show default MyTrooper Panel
					OnTrooperButtonClick();
					break;
			}
		}
		else
			OnTrooperButtonClick();
		
		SetTrooperCounters();
		(findTrooperPanel.activeSelf ? findTrooperToggle : myTrooperToggle).value = true;
		
		//Close LoadingScreen if its left open
		if(ScreenManager.Instance.GetScreenOverlay<LoadingScreen>() != null)
			ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();
	}

	public override void OnPop()
	{
		if (onFriendsScreenPushPop != null)
			onFriendsScreenPushPop(false);

		Singleton<BlackcombSocialFriendsManager>.Instance.onRemoveFriendSuccess -= HandleRemoveFriendSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onAcceptInvitationSuccess -= HandleAcceptInvitationSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onRejectInvitationSuccess -= HandleRejectInvitationSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onInvitationSentSuccess -= HandleInvitationSentSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onCancelInvitationSuccess -= HandleCancelInvitationSuccess;
		Singleton<BlackcombSocialFriendsManager>.Instance.onSearchComplete -= HandleSearchComplete;
		Singleton<BlackcombSocialFriendsManager>.Instance.onRefreshFriendsSuccess -= HandleRefreshFriendsSuccess;
		GameAccountManager.Instance.onLinkSucceeded -= socialPanel.HandleLinkSucceed;
		GameAccountManager.Instance.onLinkFailed -= socialPanel.HandleLinkFail;
		Singleton<BlackcombSocialFriendsManager>.Instance.onUpdateRecommendedFriendsSuccess -= recommendedPanel.OnRecommendedFriendsReady;
		Singleton<BlackcombSocialFriendsManager>.Instance.onGenericServerCallFailure -= OnServerCallFailure;
		
		base.OnPop();
	}
	
	public void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && IsOnTop == true)
			OnBackButtonClick();
	}
	
	void InitializePanels()
	{
		trooperPanel.Refresh();
		recommendedPanel.Initialize();
		socialPanel.Refresh();
		requestsPanel.Refresh();

		isInitialized = true;
	}
	
	void SetTrooperCounters()
	{
		foreach (BlackcombTrooperCounter counter in trooperCounters)
			counter.Refresh();
	}

	/// <summary>
	/// Sets the pivot and anchors of the few widgets.
	/// </summary>
	private void SetWidgetAnchors ()
	{
		float newOffset = tabsWidget.width * PERCENTAGE_GAP;

		foreach(WidgetResizer widget in widgetResizers)
		{
			widget.leftOffset = (int)newOffset;
			widget.rightOffset = -(int)newOffset;
			widget.Resize();
		}
	}
	
	void HandleRemoveFriendSuccess()
	{
		trooperPanel.Refresh();
		socialPanel.SetTileStates();
		searchPanel.SetTileStates();
		SetTrooperCounters();
		OnPanelRefresh();
	}
	
	void HandleAcceptInvitationSuccess()
	{
		trooperPanel.Refresh();
		requestsPanel.SetTileStates();
		socialPanel.SetTileStates();
		searchPanel.SetTileStates();
		SetTrooperCounters();
		OnPanelRefresh();
	}
	
	void HandleRejectInvitationSuccess()
	{
		requestsPanel.SetTileStates();
		socialPanel.SetTileStates();
		searchPanel.SetTileStates();
		OnPanelRefresh();
	}
	
	void HandleInvitationSentSuccess()
	{
		trooperPanel.Refresh();
		recommendedPanel.SetTileStates();
		searchPanel.SetTileStates();
		socialPanel.SetTileStates();
		SetTrooperCounters();
		OnPanelRefresh();
	}

	void HandleCancelInvitationSuccess()
	{
		trooperPanel.Refresh();
		recommendedPanel.SetTileStates();
		socialPanel.Refresh();
		searchPanel.SetTileStates();
		SetTrooperCounters();		
		OnPanelRefresh();
	}
	
	void HandleSearchComplete()
	{
		searchPanel.OnSearchComplete();
		OnPanelRefresh();
	}
	
	void HandleRefreshFriendsSuccess()
	{
		socialPanel.Refresh();
		OnPanelRefresh();
	}
	
	public void OpenDefaultFindTrooper()
	{
		trooperPanel.gameObject.SetActive(false);
		findTrooperPanel.SetActive(true);
		findTrooperToggle.value = true;
		
		if (Singleton<BlackcombSocialFriendsManager>.Instance.invitationsReceived.Count > 0)
		{
			requestsToggle.value = true;
			OnRequestButtonClick();
		}
		else
		{
			recommendedToggle.value = true;
			OnRecommendedButtonClick();
		}
	}
	
	#region OnButtonClicks
	[RagTagButtonAttribute("Back_Btn")]
	public void OnBackButtonClick()
	{
		// Go back to the pvp ranking tab if that is where we came from
		if (returnLocation == typeof(PvpScreen).Name)
		{
			Singleton<APVPMatchManager>.Instance.LaunchAPVP(PvpScreen.Tabs.Ranking);
		}
		else
		{
			Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>();
		}
	}
	
	[RagTagButtonAttribute("MyTroopers_Btn")]
	public void OnTrooperButtonClick()
	{
		trooperPanel.gameObject.SetActive(true);
		findTrooperPanel.gameObject.SetActive(false);
		trooperPanel.Reset();
		trooperPanel.OnDoneClick();
		findTrooperNotification.gameObject.SetActive(true);
		findTrooperNotification.UpdateLabel();
	}

	[RagTagButtonAttribute("FindTroopers_Btn")]
	public void OnFindTrooperButtonClick()
	{
		#if UNITY_EDITOR
		if (Application.isLoadingLevel)
		{
			Debug.LogWarning("Currently in the middle of loading a new level!");
			return;
		}
		#endif
		
		if (NetworkManager.isConnected == true)
		{
			OpenDefaultFindTrooper();
			SetNotification(false);
		}
		else
			SetNotification(true);
	}
		
	[RagTagButtonAttribute("Recommended_Btn")]
	public void OnRecommendedButtonClick()
	{
		#if UNITY_EDITOR
		if (Application.isLoadingLevel)
		{
			Debug.LogWarning("Currently in the middle of loading a new level!");
			return;
		}
		#endif

		SetAllFindTrooperPanelsFalse();
		findTrooperPanel.gameObject.SetActive(true);
		recommendedPanel.gameObject.SetActive(true);
		recommendedPanel.Reset();
		SetNotification(true);
	}
	
	[RagTagButtonAttribute("Requests_Btn")]
	public void OnRequestButtonClick()
	{
		#if UNITY_EDITOR
		if (Application.isLoadingLevel)
		{
			Debug.LogWarning("Currently in the middle of loading a new level!");
			return;
		}
		#endif
		
		SetAllFindTrooperPanelsFalse();
		findTrooperPanel.gameObject.SetActive(true);
		requestsPanel.gameObject.SetActive(true);
		requestsPanel.Reset();
		requestsPanel.OnDoneClick();
		SetNotification(false);
		Singleton<NotificationService>.Instance.UpdateRequestNumber();
	}
	
	[RagTagButtonAttribute("Search_Btn")]
	public void OnSearchButtonClick()
	{
		#if UNITY_EDITOR
		if (Application.isLoadingLevel)
		{
			Debug.LogWarning("Currently in the middle of loading a new level!");
			return;
		}
		#endif
		
		SetAllFindTrooperPanelsFalse();
		findTrooperPanel.gameObject.SetActive(true);
		searchPanel.gameObject.SetActive(true);
		SetNotification(true);
		searchPanel.OnSearchCancelClick();
	}
	
	[RagTagButtonAttribute("Facebook_Btn")]
	public void OnSocialButtonClick()
	{
		#if UNITY_EDITOR
		if (Application.isLoadingLevel)
		{
			Debug.LogWarning("Currently in the middle of loading a new level!");
			return;
		}
		#endif
		
		SetAllFindTrooperPanelsFalse();
		findTrooperPanel.gameObject.SetActive(true);
		socialPanel.gameObject.SetActive(true);
		SetNotification(true);
	}
	#endregion
	
	void SetAllFindTrooperPanelsFalse()
	{
		trooperPanel.gameObject.SetActive(false);
		recommendedPanel.gameObject.SetActive(false);
		requestsPanel.gameObject.SetActive(false);
		searchPanel.gameObject.SetActive(false);
		socialPanel.gameObject.SetActive(false);
	}
	
	void SetNotification(bool isVisible)
	{
		if (isVisible)
		{
			if (findTrooperNotification != null)
				findTrooperNotification.UpdateLabel();

			if (requestsNotification != null)
				requestsNotification.UpdateLabel();
		}
		else
		{
			findTrooperNotification.gameObject.SetActive(false);
			requestsNotification.gameObject.SetActive(false);
		}
	}
	
	public static void SetPanelState(int state)
	{
		panelState = state;
	}

	void OnPanelRefresh()
	{
		if (ScreenManager.Instance.GetTopScreen() is BentoLoadingScreen)
			ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
	}

	void OnServerCallFailure()
	{
		OnPanelRefresh();
		BentoSocialUI.PopupOneButtonWithTitle().FillWithErrorCode(_dErr.GetString(DisplayedErrorCodes.DEC.BLFR0), "BLFR0", true);
	}
}

public class RecommendedList : DordaLia.ICustomSerializer<RecommendedList>
{
	public int index {get; set;}
	public UserInfo[] recommendedFriends {get; set;}

    public virtual void Serialize(System.IO.BinaryWriter s)
	{	
		s.Write(this.index);
		if (this.recommendedFriends == null)
		{
			s.Write((byte)0);
		}
		else
		{
			s.Write((byte)1);
			int index = this.recommendedFriends.Length;
			s.Write(index);
			for (int i = 0; i < index; i++)
			{
				if (this.recommendedFriends[i] == null)
				{
					s.Write((byte)0);
				}
				else
				{
					s.Write((byte)1);
					recommendedFriends[i].Serialize(s);
				}
			}
		}
	}

    public virtual void Deserialize(System.IO.BinaryReader s)
	{
		this.index = s.ReadInt32();
		if (s.ReadByte() == 1)
		{
			int index = s.ReadInt32();
			this.recommendedFriends = new UserInfo[index];
			for (int i = 0; i < index; i++)
			{
				if (s.ReadByte() == 1)
				{
					this.recommendedFriends[i] = new UserInfo();
					recommendedFriends[i].Deserialize(s);
				}
				else
				{
					this.recommendedFriends[i] = null;
				}
			}
		}
		else
		{
			this.recommendedFriends = null;
		}
	}
}

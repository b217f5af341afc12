using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using UnityEngine;

using Lornetro;

using online.common.services.photon;

//*****************************************************************************
public partial class BlackcombTutorialManager : TutorialManager {
	/// <summary>
	/// Name of the layer that tutorial objects are rendered on.
	/// </summary>
	public const string TUT_LAYER = "Tutorial";

	/// <summary>
	/// Name of the switch that enables the tutorials.
	/// </summary>
	public const string TUT_DISABLE = "TutorialEnable";

	public const string PLAYER_PREFS_UNSENT = "UnsentTutorials";

	/// <summary>
	/// Path of the behaviour tree data.
	/// </summary>
	private const string BTREE_DATA_PATH = "Data/CSV_AssetBundle/";

	public static bool isVerbose = false;

	/// <summary>
	/// Master disable switch.
	/// </summary>
	[Tooltip("Master Disable switch. Will override Player Pref settings.")]
	public bool DisableTutorials;
	
	/// <summary>
	/// Gets or sets a value indicating whether the hardware back button, close, or login should be allowed during active tutorial.
	/// </summary>
	public bool AllowBackButton {get; set;}

	public bool TerminateOnAppStateChange { get; set; }

	public bool DontEnableInputAfterComletition { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether this manager's is handling navigation.
	/// </summary>
	/// <remarks>
	/// "Hey, I am handling it do not also handle it!".
	/// </remarks>
	public bool IsHandlingNavigation {get; set;}

	/// <summary>
	/// Gets the progress.
	/// </summary>
	/// <value>The progress.</value>
	public TutorialProgress Progress {get; private set;}

	private List<int> unsentCompletedTutorialIds = new List<int>();

	/// <summary>
	/// Flag to guard against the continuous need to use the first frame update to check a tutorial.
	/// </summary>
	private bool hasCheckedUncompleted;

	/// <summary>
	/// Store Tutorial Behaviour Trees.
	/// </summary>
	private BehaviourTreeCollection treeCollection;

	/// <summary>
	/// To prevent duplicates of error Pops.
	/// </summary>
	private bool isPoping;

	/// <summary>
	/// Screen that draws the arrows and stuff on top of the actual game UI.
	/// </summary>
	public TutorialScreen tutorialScreen {get;set;}

	/// <summary>
	/// The camera with which tutorial windows should be rendered.
	/// </summary>
	public Camera tutorialCamera {get;set;}
	
	/// <summary>
	/// Want to make sure we can disable the same input in the same state that we enabled it.
	/// </summary>
	private GameObject[] tutCameras;
	
	/// <summary>
	/// Like input these need to be recreated for the same screen so we set on/off them.
	/// </summary>
	private bool wasTutorialScreenVisible;
	
	/// <summary>
	/// Also going to need to be stored if the screen highlights are needed again.
	/// </summary>
	private Vector3 highlightOffset;

	/// <summary>
	/// Also going to need to be stored if the screen highlights are needed again.
	/// </summary>
	private GameObject highlightGO;

	/// <summary>
	/// The battle camera that is rendered above the other cameras.
	/// </summary>
	public Camera tutorialBattleCamera {get;set;}

	public BlackcombDailyRewardsManager DailyRewardsManager { get; set; }

	/// <summary>
	/// Completed and resumable tutorials of the player.
	/// </summary>
	public class TutorialProgress {
		public int[] completedTutorialIds;
		public int uncompletedTutorialId;
	}
	
	private struct HiglightedObjectDefault {
		public GameObject gameObject;
		public int layer;
		public bool hadPanel;
	}
	
	private Dictionary<int, HiglightedObjectDefault> gameObjectToDefaultMap = new Dictionary<int, HiglightedObjectDefault>();
	private Dictionary<int, List<Collider>> gameObjectToColliderMap = new Dictionary<int, List<Collider>>();

	/// <summary>
	/// Resets the static variables.
	/// </summary>
	public static void ResetStaticVariables()
	{
		isVerbose = false;
		TutorialManager.ResetStaticVariables();
	}

	public void Initialize(Lornetro.SimDataManager simDataManager) {

		var tutorials = simDataManager.GetAllTunableObjectsOfType(SimDataTypes.Tutorial, 1);

		ITutorialData[] allSpecialPacks = new ITutorialData[tutorials.Count];
		int j = 0;
		foreach(var item in tutorials.Values)
			allSpecialPacks[j++] = item as ITutorialData;

		// Setup behaviour tree instance and tree collection.
		this.treeCollection = BehaviourTreeCollection.Instance;
		this.treeCollection.SetTreeLoader( new BehaviourTreeLoaderBundles( this ) );

		LoadTutorialProgress(simDataManager);

		Init (allSpecialPacks);

		GameObject[] cameraObjects = GameObject.FindGameObjectsWithTag( "TutorialCamera" );
		if( cameraObjects.Count() > 0 ) {
			tutorialCamera = cameraObjects[0].GetComponent<Camera>();
		}

		TriggerMatchingTutorialsFilter = (List<Tutorial> matchingTutorials) => {
			matchingTutorials.Sort( (Tutorial a, Tutorial b ) => {
				int aPriority = 0;
				int bPriority = 0;
				string priotyStr = "";

				(a.Data as SimTutorialDefinition).Meta.TryGetValue( "TriggerPriority", out priotyStr );
				int.TryParse(priotyStr, out aPriority );

				priotyStr = "0";
				(b.Data as SimTutorialDefinition).Meta.TryGetValue( "TriggerPriority", out priotyStr );
				int.TryParse(priotyStr, out bPriority );
				return bPriority.CompareTo( aPriority );
			});
		};

		IsEnabled = !DisableTutorials;
	}

	/// <summary>
	/// Enables the tutorials - Called as part of startup sequence.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public void EnableTutorials(bool isEnabled)
	{
		IsEnabled = isEnabled;

		if (!isEnabled)
		{
			if (tutorialScreen == null || tutorialScreen.IsPushed)
			{
				ScreenManager.Instance.HideScreenOverlay<TutorialScreen>();
			}
		}
	}

	/// <summary>
	/// Inherited - Virtual method to create specialized BlackcombTutorial instance.
	/// </summary>
	/// <returns>Specialized BlackcombTutorial instance.</returns>
	/// <param name="data">Simulation data for the Tutorial instance</param>
	protected override Tutorial CreateTutorialObject(ITutorialData data)
	{
		// Setup behaviour tree instance and tree collection.
		BlackcombTutorial tutorialInstance = new BlackcombTutorial();

		// create Behaviour Tree instance, init with tutorial data, and store in tutorial.
		tutorialInstance.BtreeDataPath = BTREE_DATA_PATH;
		tutorialInstance.behaviourCollection = this.treeCollection;

		return tutorialInstance;
	}

	/// <summary>
	/// Inherited - Virtual method to handle calling base class' HandleTrigger.
	/// Creates a specialized BlackcombTutorialTrigger instance.
	/// </summary>
	/// <param name="triggerName">Name of the trigger type being handled.</param>
	protected override void HandleTrigger(string triggerName)
	{
		var trigger = new BlackcombTutorialTrigger {
			triggerName = triggerName,
			questId = ( ((BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId != null)) ? ((int?)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId) : ((int?)null) ),
		};

		this.SetTrigger(trigger);
	}

	/// <summary>
	/// Inherited - Handles the trigger condition where the application
	/// has switched to a new AppState.
	/// </summary>
	/// <param name="newAppState">AppState value.</param>
	protected override void HandleAppStateChanged(string newAppState)
	{
		if(this.TerminateOnAppStateChange)
		{
			this.TerminateOnAppStateChange = false;
			StopCurrentTutorial( false );
		}
		base.HandleAppStateChanged( newAppState );
	}

	/// <summary>
	/// Determines whether the TutorialScreen is showing a dialog.
	/// </summary>
	/// <returns><c>true</c> if this instance is showing dialog; otherwise, <c>false</c>.</returns>
	public bool IsShowingDialog()
	{
		return ( ( this.tutorialScreen != null ) && this.tutorialScreen.gameObject.activeInHierarchy && this.tutorialScreen.IsShowingDialog() );
	}

	public void ShowTutorialScreen(bool isShown, bool showDialog = true)
	{
		if(isShown)
		{
			if(tutorialScreen == null || !tutorialScreen.IsPushed)
			{
				tutorialScreen = ScreenManager.Instance.ShowScreenOverlay<TutorialScreen>();
				tutorialScreen.tutorialManager = this;
			}

			if(!showDialog)
				tutorialScreen.ShowDialog(false);
		}
		else
		{
			ScreenManager.Instance.HideScreenOverlay<TutorialScreen>();
		}
	}

	public void EnableTapButton(bool isEnabled = true, bool showDialog = true)
	{
		if(isEnabled)
			ShowTutorialScreen(true, showDialog);

		if(tutorialScreen != null)
			tutorialScreen.EnableTapButton(isEnabled);
	}

	/// <summary>
	/// Blocks the input.
	/// </summary>
	/// <param name="isBlocked">If set to <c>true</c> input is disabled.</param>
	/// <param name="showOverlay">If set to <c>true</c> show original overlay view that other buttons will not work.</param>
	public void BlockInput(bool isBlocked, bool showOverlay = true)
	{
		BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(!isBlocked, true);
	}

	/// <summary>
	/// Changes the layer to overlay any other ui pasent with different depth.
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="isHighlighed">If set to <c>true</c> is highlighed.</param>
	/// <param name="panelDepth">Panel depth.</param>
	/// <param name="hideHighlighEffect">If set to <c>true</c> hide highlight effect.</param>
	public void HighlighObject(GameObject go, bool isHighlighed, int panelDepth = 0, int offsetX = 0, int offsetY = 0, bool hideHighlighEffect = false, bool isUIObject = true, bool ignoreHighlighEffectSettings = false)
	{
		if(isHighlighed)
		{
			if(gameObjectToDefaultMap.ContainsKey(go.GetInstanceID()))
				return;

			UIPanel panel = go.GetComponent<UIPanel>();

			HiglightedObjectDefault obj;
			obj = new HiglightedObjectDefault();

			obj.hadPanel = panel != null;

			var battleChar = go.GetComponentInChildren<SkinnedMeshRenderer>();

			if(battleChar != null)
			{
				obj.layer = battleChar.gameObject.layer;
			}
			else
			{
				obj.layer = go.layer;
			}

			obj.gameObject = go;
			gameObjectToDefaultMap[go.GetInstanceID()] = obj;

			if(isUIObject)
			{
				if(panel == null)
					panel = go.AddComponent<UIPanel>();
				
				panel.depth = panelDepth;
			}
			else
			{
				if(this.CurrentAppState == AppStateName.BATTLE || this.CurrentAppState == AppStateName.BATTLE_TUTORIAL)
				{
					if(tutorialBattleCamera == null)
					{
						CreateTutorialCamera(TutorialCameraTypes.TutorialCameraBattle, Lornetro.CameraManager.Instance.mainBattleCam);
					}
					else if(!tutorialBattleCamera.gameObject.activeInHierarchy)
					{
						ReParentTutorialBattleCamera();
					}
				}
			}

			if(!ignoreHighlighEffectSettings)
			{
				if(hideHighlighEffect)
				{
					tutorialScreen.Unhighlight();
				}
				else
				{
					tutorialScreen.CenterHighlight(go, offsetX, offsetY);
				}
			}


			ChangeLayer(go, LayerMask.NameToLayer(TutorialManager.TUTORIAL_LAYER));

			UIScreen[] screens = ScreenManager.Instance.GetComponentsInChildren<UIScreen>();
			int maxDepth = 0;
			foreach(UIScreen screen in screens)
			{
				if(screen != tutorialScreen && screen.MaxPanelDepth > maxDepth)
				{
					maxDepth = screen.MaxPanelDepth;
				}
			}

			tutorialScreen.BasePanelDepth = maxDepth + 10;
			
			if( !tutorialScreen.gameObject.activeSelf ) {
				tutorialScreen.gameObject.SetActive(true);
			}
		}
		else
		{
			HiglightedObjectDefault panelDef;
			panelDef = new HiglightedObjectDefault();
			if(gameObjectToDefaultMap.TryGetValue(go.GetInstanceID(), out panelDef))
			{
				ChangeLayer(go, panelDef.layer);

				if(!panelDef.hadPanel)
				{
					UIPanel panel = go.GetComponent<UIPanel>();

					if(panel != null)
						GameObject.DestroyImmediate(panel);
				}

				gameObjectToDefaultMap.Remove(go.GetInstanceID());
				tutorialScreen.Unhighlight();
			}

		}

        if (isUIObject)
        {
            if (go.activeSelf)
            {
                go.SetActive(false);
                go.SetActive(true);
            }
        }
        
		RefreshTutorialCameras();
        
	}

	public void UnhighlightAll() {
		var gameObjectMapInstanceIdList = gameObjectToDefaultMap.Keys.ToList<int>();
		for(int i=0; i<gameObjectMapInstanceIdList.Count; ++i) {
			var default3dObj = gameObjectToDefaultMap[ gameObjectMapInstanceIdList[ i ] ];

			if( default3dObj.gameObject != null ) {
				HighlighObject( default3dObj.gameObject, false, 0, 0, 0, false, true, false );
			}
			else {
				gameObjectToDefaultMap.Remove( gameObjectMapInstanceIdList[ i ] );
			}
		}
	}

	
	/// <summary>
	/// Changes the layer.
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="nLayer">N layer.</param>
	private void ChangeLayer(GameObject go, int nLayer)
	{
		var square = go.GetComponentInChildren<SkinnedMeshRenderer>();
		if(square != null)
		{
			square.gameObject.layer = nLayer;
			square.gameObject.SetLayersInChildren(nLayer);
		}
		else
		{
			go.layer = nLayer;
			go.SetLayersInChildren(nLayer);
		}
	}


	/// <summary>
	/// Disable all colliders in this object (including children) so that the object can not be pressed via NGUI for the duration of this tutorial only.
	/// </summary>
	/// <param name="gameObject">Go.</param>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public void EnableColliders(GameObject gameObject, bool isEnabled)
	{
		if(isEnabled)
		{
			List<Collider> eligibleColliders;
			if(!gameObjectToColliderMap.TryGetValue(gameObject.GetHashCode(), out eligibleColliders))
				return; //This object doesn't have any colliders that were disabled so we're done.

			for(int i = 0; i < eligibleColliders.Count; i++)
			{
				if(eligibleColliders[i] != null)
				{
					eligibleColliders[i].enabled = true;
				}
			}

			gameObjectToColliderMap.Remove(gameObject.GetHashCode());
		}
		else
		{
			if(gameObjectToColliderMap.ContainsKey(gameObject.GetHashCode()))
				return;

			Collider[] allColliders = gameObject.GetComponentsInChildren<Collider>(true);
			List<Collider> enabledColliders = new List<Collider>();

			for(int i = 0; i < allColliders.Length; i++)
			{
				if(allColliders[i].enabled)
				{
					allColliders[i].enabled = false;
					enabledColliders.Add(allColliders[i]);
				}
			}

			gameObjectToColliderMap[gameObject.GetHashCode()] = enabledColliders;
		}
	}

	public void OnBlockerClick()
	{
		if(this.ActiveTutorial != null)
		{
			this.ActiveTutorial.PushEventToBlackboard( "ClickBlocked", null );
		}
	}

	/// <summary>
	/// Called when Virtual Tutorial Sequence begins.
	/// </summary>
	protected override void OnTutorialStart()
	{
		this.AllowBackButton = false;
		this.TerminateOnAppStateChange = false;
		this.DontEnableInputAfterComletition = false;
	}

	/// <summary>
	/// Called when Virtual Tutorial Sequence ends.
	/// </summary>
	protected override void OnTutorialEnd()
	{
		UnhighlightAll();

		if(!DontEnableInputAfterComletition)
		{
			this.ShowTutorialScreen(false);
			BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(true);
		}

		if(AreMandatoryTutorialsCompleted())
		{
			DailyRewardsManager.TryStartDailyRewards();
		}
	}

	/// <summary>
	/// Updates the user tutorial progress.
	/// </summary>
	protected override void UpdateUserTutorialProgress()
	{
		if (this.ActiveTutorial == null)
		{
			return;
		}

		var nextId = ((SimTutorialDefinition)this.ActiveTutorial.Data).nextId;
		this.Progress.uncompletedTutorialId = nextId;
		UpdateTutorialProgress(this.ActiveTutorial.Data.Id);
	}

	private void UpdateTutorialProgress(int tutorialId)
	{
		if(this.Progress.completedTutorialIds.Contains(tutorialId))
		{
			return;
		}

		List<int> completedIds = new List<int>(this.Progress.completedTutorialIds);

		completedIds.Add(tutorialId);
		this.Progress.completedTutorialIds = completedIds.ToArray();

		if(!unsentCompletedTutorialIds.Contains(tutorialId))
			unsentCompletedTutorialIds.Add(tutorialId);

		PlayerPrefs.SetString(PLAYER_PREFS_UNSENT, string.Join(",", unsentCompletedTutorialIds.Select(n => n.ToString()).ToArray()));

		BlackcombOnlineManager.Instance.Client.PlayerClient.Player.progress = EncodeTutorialProgress(this.Progress);
	}

	/// <summary>
	/// Loads the tutorial progress.
	/// </summary>
	public void LoadTutorialProgress(SimDataManager simDataManager) {

		string userProgresses = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.progress;
		string unsentProgresses = PlayerPrefs.GetString(PLAYER_PREFS_UNSENT, string.Empty);

		if(!string.IsNullOrEmpty(unsentProgresses))
		{
			string[] arrayOfUnsent = unsentProgresses.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

			if(arrayOfUnsent.Length > 0)
			{
				string[] userIds = userProgresses.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				
				arrayOfUnsent = arrayOfUnsent.Except(userIds).ToArray();
				
				string resultIds = string.Join(",", arrayOfUnsent);

				if(userIds.Length > 0)
				{
					string userProgressesStr = string.Join(",", userIds);
					userProgresses = string.Format("{0},{1}", userProgressesStr, resultIds);
				}
				else
				{
					userProgresses = resultIds;
				}
				
				unsentCompletedTutorialIds = arrayOfUnsent.Select(int.Parse).ToList();
			}
		}

		this.Progress = DecodeTutorialProgress(userProgresses, simDataManager);		
	}


	/// <summary>
	/// Gets the tutorial progress.
	/// </summary>
	protected override List<string> GetTutorialProgress()
	{
		string[] temp = Array.ConvertAll(this.Progress.completedTutorialIds, element => element.ToString() );

		List<string> result = new List<string>(temp);
		return result;
	}

	public int[] GetUnsentCompletedTutorials(bool includeActive = true)
	{
		if( includeActive && this.ActiveTutorial != null && !unsentCompletedTutorialIds.Contains(this.ActiveTutorial.Data.Id) )
		{
			unsentCompletedTutorialIds.Add(this.ActiveTutorial.Data.Id);
		}

		return unsentCompletedTutorialIds.ToArray();
	}

	public void ClearUnsentCompletedTutorials()
	{
		unsentCompletedTutorialIds.Clear();

		PlayerPrefs.DeleteKey(PLAYER_PREFS_UNSENT);
	}

	public void ClearTutorialProgress()
	{
		this.Progress.completedTutorialIds = null;
	}

	/// <summary>
	/// Gets a value indicating whether this instance is initializing tutorial.
	/// </summary>
	/// <value><c>true</c> if this instance is initializing tutorial; otherwise, <c>false</c>.</value>
	public bool IsInitializingTutorial
	{
		get 
		{
			return (IsEnabled && (IsTutorialActive && ActiveTutorial.TickCount < 1));
		}
	}

	/// <summary>
	/// Starts the tutorials.
	/// </summary>
	/// <returns>The tutorials.</returns>
	public IEnumerator StartTutorials()
	{
		AppState.ChangeAppState(AppStateName.TUTORIAL);
		CheckUncompletedTutorial();

		float staticTime = Time.time;

		// Allow a tutorial to initialize before we continue, or we'll skip through the rest of the tutorials instantly (could create an infinite loop).	
		while (IsInitializingTutorial) 
		{
			if (Time.time - staticTime >= 20f) 
			{
				GARLETORDebug.LogError("Tutorial Stuck at Start... Maybe a prefab is missing or not on the right LAYER!!\n" + ActiveTutorial);
				yield break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Checks the uncompleted tutorial.
	/// </summary>
	public void CheckUncompletedTutorial()
	{
		if( !IsEnabled || this.hasCheckedUncompleted ) return;
		this.hasCheckedUncompleted = true;

		if( Progress.uncompletedTutorialId > 0 )
		{			
			AddTutorialToQueue( Progress.uncompletedTutorialId );
			StartNextQueuedTutorial( true );
		}
	}

	/// <summary>
	/// Sends the tutorial event.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	/// <param name="parameter">Parameter.</param>
	public void SendTutorialEvent(TutorialEvents eventType, string parameter = "")
	{
		if (!IsTutorialActive)
			return;

		SendTutorialEvent( eventType.ToString(), parameter );
	}

	/// <summary>
	/// Determines whether the specified tutorialId is completed.
	/// </summary>
	/// <returns><c>true</c> if is completed the specified tutorialId; otherwise, <c>false</c>.</returns>
	/// <param name="tutorialId">Tutorial identifier.</param>
	public override bool IsTutorialCompleted(int tutorialId)
	{
		if (Progress == null || Progress.completedTutorialIds == null)
		{
			return false;
		}

		return this.Progress.completedTutorialIds.Contains( tutorialId );
	}

	/// <summary>
	/// Marks the tutorial complete.
	/// </summary>
	/// <param name="tutorialId">Tutorial identifier.</param>
	public void MarkTutorialComplete(int tutorialId)
	{
		if (Progress == null || Progress.completedTutorialIds == null)
			return;
		
		UpdateTutorialProgress(tutorialId);

		tutorialMap.Remove( tutorialId );
	}

	/// <summary>
	/// Determines whether this instance is mandatory tutorials completed.
	/// </summary>
	/// <returns><c>true</c> if this instance is mandatory tutorials completed; otherwise, <c>false</c>.</returns>
	public bool AreMandatoryTutorialsCompleted()
	{
		int mandatoryTutorialId = GlobalVars.MandatoryTutorialIndex;
		if(mandatoryTutorialId == 0)
		{
			mandatoryTutorialId = 13;
		}

		return IsTutorialCompleted(mandatoryTutorialId);
	}

	/// <summary>
	/// Decodes the tutorial progress.
	/// </summary>
	/// <returns>The tutorial progress.</returns>
	/// <param name="progressString">Progress string.</param>
	/// <param name="simDataManager">Sim data manager.</param>
	public static TutorialProgress DecodeTutorialProgress( string progressString, SimDataManager simDataManager )
	{
		TutorialProgress progress = new TutorialProgress();

		progress.completedTutorialIds = Array.ConvertAll(progressString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries), int.Parse);
		Array.Sort(progress.completedTutorialIds);

		// Figure out where to resume.
		if( progress.completedTutorialIds.Length > 0 ) {
			int completedTutId = progress.completedTutorialIds[ progress.completedTutorialIds.Length - 1 ];
			SimTutorialDefinition completedTut = simDataManager.GetTunableObjectOfType( SimDataTypes.Tutorial, completedTutId, 1 ) as SimTutorialDefinition;

			if( completedTut != null ) {
				progress.uncompletedTutorialId = completedTut.nextId;
			}
		}

		return progress;
	}

	/// <summary>
	/// Encodes the tutorial progress.
	/// </summary>
	/// <returns>The tutorial progress.</returns>
	/// <param name="progress">Progress.</param>
	public static  string EncodeTutorialProgress( TutorialProgress progress )
	{
		return string.Join(",", Array.ConvertAll(progress.completedTutorialIds, item => item.ToString()));
	}

	/// <summary>
	/// Creates the tutorial camera.
	/// </summary>
	/// <param name="camType">Cam type.</param>
	/// <param name="camToClone">Camera to clone.</param>
	public void CreateTutorialCamera(TutorialCameraTypes camType, Camera camToClone)
	{
		if(camType == TutorialCameraTypes.TutorialCameraUI && tutorialCamera != null ||
		   camType == TutorialCameraTypes.TutorialCameraBattle && tutorialBattleCamera != null)
		{
			return;
		}

		if(camToClone == null)
		{
			GARLETORDebug.LogError("Camera is NULL!");
		}

		switch(camType)
		{
		case TutorialCameraTypes.TutorialCameraUI:
			CreateTutorialUICamera(camToClone);
			break;

		case TutorialCameraTypes.TutorialCameraBattle:
			CreateTutorialBattleCamera(camToClone);
			break;
		}
	}
	
	/// <summary>
	/// Reparents the tutorial battle camera.
	/// </summary>
	private void ReParentTutorialBattleCamera()
	{
		tutorialBattleCamera.enabled = false;
		
		CameraManager mgr = Lornetro.CameraManager.Instance;
		
		if (mgr.mainBattleCam != null)
		{
			tutorialBattleCamera.transform.parent = mgr.mainBattleCam.transform;
			tutorialBattleCamera.fieldOfView = mgr.mainBattleCam.fieldOfView;
			tutorialBattleCamera.farClipPlane = mgr.mainBattleCam.farClipPlane;
			tutorialBattleCamera.transform.localPosition = Vector3.zero;
			tutorialBattleCamera.transform.localEulerAngles = Vector3.zero;
		}
		
		tutorialBattleCamera.enabled = true;
	}
	
	/// <summary>
	/// Creates the tutorial battle camera.
	/// </summary>
	/// <param name="camToClone">Camera to clone.</param>
	private void CreateTutorialBattleCamera(Camera camToClone)
	{
		GameObject go = GameObject.Instantiate(new GameObject(), camToClone.transform.position, camToClone.transform.rotation);
		tutorialBattleCamera = go.AddComponent<Camera>();

		tutorialBattleCamera.enabled = false; // if not eventually we'll get these messages in the console, happens in editor on reload/recompile
		//"Screen position out of view frustum (screen pos 0, 0, -4.247399) (Camera rect 0 0 1 1)"
		//and  "unloading  a scene which is not loaded"
		
		CameraManager mgr = Lornetro.CameraManager.Instance;
		
		if (mgr.mainBattleCam != null)
		{
			tutorialBattleCamera.transform.parent = mgr.mainBattleCam.transform;
			tutorialBattleCamera.fieldOfView = mgr.mainBattleCam.fieldOfView;
			tutorialBattleCamera.farClipPlane = mgr.mainBattleCam.farClipPlane;
		}
		
		tutorialBattleCamera.tag = BlackcombTutorial.CAMERA_BATTLE_TAG;	   
		tutorialBattleCamera.name = "TutorialBattleCamera";	
		tutorialBattleCamera.clearFlags = CameraClearFlags.Nothing;
		tutorialBattleCamera.cullingMask = 1 << LayerMask.NameToLayer(TUT_LAYER);// Limit to tutorial object only.
		tutorialBattleCamera.depth = 99;
		
		tutorialBattleCamera.enabled = true;
	}


	/// <summary>
	/// Creates the tutorial camera.
	/// </summary>
	/// <param name="camToClone">Camera to clone.</param>
	private void CreateTutorialUICamera(Camera camToClone)
	{
		//Check double initializing
		if(tutorialCamera != null || camToClone == null)
			return;

		GameObject go = GameObject.Instantiate(camToClone.gameObject, camToClone.transform.position, camToClone.transform.rotation);
		tutorialCamera = go.GetComponent<Camera>();
		tutorialCamera.transform.parent = camToClone.transform.parent;
		tutorialCamera.tag = BlackcombTutorial.CAMERA_UI_TAG;
		tutorialCamera.name = "TutorialUICamera";	
		tutorialCamera.clearFlags = CameraClearFlags.Nothing;
		tutorialCamera.cullingMask = 1 << LayerMask.NameToLayer(TUT_LAYER);// Limit to tutorial object only.
		tutorialCamera.depth = 100;

		tutorialCamera.GetComponent<UICamera>().eventReceiverMask = 1<<LayerMask.NameToLayer("UI");
			
		// Something gets reattached when download tutorial!
		MapCamera mainMapCamera = tutorialCamera.GetComponent<MapCamera>();
		if(mainMapCamera != null)
			GameObject.DestroyImmediate(mainMapCamera);
	}

	public void RefreshTutorialCameras()
	{
		if(tutorialCamera != null)
		{
			tutorialCamera.gameObject.SetActive(false);
			tutorialCamera.gameObject.SetActive(true);
		}
		
		if(tutorialBattleCamera != null)
		{
			tutorialBattleCamera.gameObject.SetActive(false);
			tutorialBattleCamera.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Tries the handle error.
	/// </summary>
	/// <returns><c>true</c>, if handle error was tryed, <c>false</c> otherwise.</returns>
	/// <param name="errorTitle">Error title.</param>
	public bool TryHandleError(string errorTitle)
	{
		if(IsTutorialActive)
		{
			if(!isPoping)
			{
				isPoping = true;

				EnableTutorialView(false);

				GenericPopupOne popup = ScreenManager.Instance.PushScreen<GenericPopupOne>();

				popup.Fill(errorTitle, BBLocalize.Get("KEY_POPUP_OK"), () => { 
					Utility.GameFlowHelpers.ResetApp( );
				}, false, false);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Tries the handle back button.
	/// </summary>
	/// <returns><c>true</c>, if back button was triesd and allowed, <c>false</c> otherwise.</returns>
	public bool TryHandleBackButton()
	{
		if(IsTutorialActive && !AllowBackButton)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Enables the tutorial view.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public void EnableTutorialView(bool isEnabled)
	{
		if(!IsTutorialActive)
			return;

		if(!isEnabled)
		{
			tutCameras = GameObject.FindGameObjectsWithTag(BlackcombTutorial.TAG_TO_HIDE);
		}

		if(tutCameras != null)
		{
			foreach(GameObject go in tutCameras)
			{
				go.SetActive(isEnabled);
			}
		}

		if(!isEnabled)
		{
			var screen = ScreenManager.Instance.GetScreenOverlay(TutorialScreen.SCREEN_NAME) as TutorialScreen;
			if(screen != null && screen.isActiveAndEnabled)
			{
				wasTutorialScreenVisible = true;
				highlightGO = screen.highlightedGameObject;
				highlightOffset = screen.highlightOffset;
				ScreenManager.Instance.HideScreenOverlay<TutorialScreen>();
			}
			else
			{
				highlightGO = null;
				wasTutorialScreenVisible = false;
			}
		}
		else
		{
			if(wasTutorialScreenVisible)
			{
				var screen = ScreenManager.Instance.ShowScreenOverlay<TutorialScreen>();
				if(highlightGO != null && highlightGO.activeInHierarchy)
				{
					screen.CenterHighlight(highlightGO, (int)highlightOffset.x, (int)highlightOffset.y);
				}
			}
		}
	}
	
	public void KillTutorial() {
		this.UnhighlightAll();
		this.ShowTutorialScreen(false);
		BlackcombServiceLocator.Get<BlackcombInputManager>().EnableInput(true);
		this.ActiveTutorial = null;
	}

}

/*
 * Controls the world map: it registers itself with the service locator, sets up the main, tutorial
 * and cut-scene cameras, and picks the map difficulty, which decides the time period the map
 * shows. Initialize takes a world definition and applies its stored difficulty, or else the
 * difficulty of the last unlocked location. It then creates the tutorial camera and sets up
 * time-period visibility. Later SetDifficulty calls write the choice back into the world
 * definition and start a time transition.
 */
using Lornetro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MapController : MonoBehaviour
{
	public SimWorldDefinition worldDef;
	
	[HideInInspector]
	public MapCamera mapCamera;

	private Camera mainCamera;
	private SetVisibleByTimePeriod visibleByTimePeriod;
	private Camera tutorialCamera;
	
	private Animator camAnimator;
	
	[SerializeField]
	private Camera cutSceneCam;
	
	[SerializeField]
	private MultipleAudioSource introAudio;
	
	#region Public Accessors
	
	/// <summary>
	/// True while layer 0 of the map camera's animator is in a state tagged Intro; false if
	/// OnEnable found no animator.
	/// </summary>
	public bool IsPlayingIntro
	{
		get
		{
			if(null != camAnimator)
			{
				return camAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Intro");
			}
			
			return false;
		}
	}
	
	#endregion Public Accessors
	
	private void Awake()
	{
		mapCamera = gameObject.GetComponentInChildren<MapCamera>();
		BlackcombServiceLocator.Register(this);
	}
	
	private void OnEnable()
	{
	    gameObject.UpdateShaders();
	    mainCamera = mapCamera.gameObject.GetComponent<Camera>();
	    mainCamera.gameObject.AddMissingComponent<CameraInputHandler>();
		camAnimator = mapCamera.GetComponent<Animator>();
		if(null != cutSceneCam)
		{
			cutSceneCam.gameObject.SetActive(false);
		}
	}
	
	private void OnDisable()
	{
		// Cleared so that a later Initialize builds a new tutorial camera reference and redoes the
		// time-period setup.
		visibleByTimePeriod = null;
		tutorialCamera = null;
	}
	
	public static SimLocationDefinition GetLastUnlockedLocation(SimWorldDefinition worldDef)
	{
		// Scans every difficulty and location in order and keeps the last unlocked one, so later
		// entries win; returns null if none is unlocked.
		SimLocationDefinition lastUnlockLocation = null;
		
		foreach(SimWorldDifficultyDefinition worldDiffDef in worldDef.Difficulties)
		{
			foreach(SimLocationDefinition locationDef in worldDiffDef.Locations)
			{
				if(locationDef.IsUnlocked(BlackcombOnlineManager.Instance.Client.QuestClient))
				{
					lastUnlockLocation = locationDef;
				}
			}
		}
		
		return lastUnlockLocation;
	}
	
	public void Initialize(SimWorldDefinition worldDef)
	{
		this.worldDef = worldDef;

		// A stored difficulty takes precedence. Otherwise the last unlocked location's difficulty
		// is used, and if none is unlocked the difficulty is left unchanged.
		if(worldDef.difficulty != null)
		{
			SetDifficulty((MapDifficultyType)worldDef.difficulty.Value);
		}
		else
		{
			SimLocationDefinition lastLocation = GetLastUnlockedLocation(worldDef);
			if(null != lastLocation)
			{
				SetDifficultyFromDef(lastLocation.Difficulty);
			}
		}
		
		CreateTutorialCamera();
		
		// Runs after the difficulty is chosen. On a first call visibleByTimePeriod is still null,
		// so UpdateVisuals inside SetDifficulty does nothing, and the period is applied here
		// instead.
		InitializeTimePeriod();
	}
	
	private void InitializeTimePeriod()
	{
		visibleByTimePeriod = gameObject.GetComponentInChildren<SetVisibleByTimePeriod>();
		visibleByTimePeriod.Initialize(GetTimePeriodFromDiff());
		visibleByTimePeriod.AddAffected(gameObject);
	}
	
	void OnDestroy()
	{
		BlackcombServiceLocator.Unregister<MapController>();
	}
	
	public void CreateTutorialCamera()
	{
		// Only one tutorial camera is made until OnDisable clears the reference.
		if(null != tutorialCamera)
		{
			return;
		}
		
	    // make a copy of the map camera
	    GameObject mapCameraClone = GameObject.Instantiate(
			mapCamera.gameObject,
			mapCamera.transform.position,
			mapCamera.transform.rotation);
	
	    tutorialCamera = mapCameraClone.GetComponent<Camera>();
	    tutorialCamera.transform.parent = mapCamera.transform.parent;
	    // Untagged so that lookups by tag find only the original map camera.
	    tutorialCamera.tag = "Untagged";
	    tutorialCamera.name = "TutorialCam";

	    // make it clear nothing before drawing.
	    tutorialCamera.clearFlags = CameraClearFlags.Nothing;

	    // assign all geometry in the tutorial layer to this camera.
		tutorialCamera.cullingMask = 1 << LayerMask.NameToLayer("MapTutorial");

	    // make it draw after everything else.
	    tutorialCamera.depth = 100f;
	    
	    tutorialCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("MapTutorialUI");
	    
	    CameraInputHandler tutorialCamHandler = mapCameraClone.GetComponent<CameraInputHandler>();
	    if(null == tutorialCamHandler)
	    {
	    	tutorialCamHandler = mapCameraClone.AddComponent<CameraInputHandler>();
	    }
	    else
	    {
	    	tutorialCamHandler.SaveDefaultEventMask();
	    }
	    
	    // remove map camera script
	    MapCamera mapCam = mapCameraClone.GetComponent<MapCamera>();
	    if(null != mapCam)
	    {
	    	// Removed so the clone does not also run map camera behaviour; DestroyImmediate
	    	// removes it at once rather than at the end of the frame.
	    	GameObject.DestroyImmediate(mapCam);
	    }
	}
	
	public void RefreshTutorialCamera()
	{
		if(null != tutorialCamera)
		{
			// Turning the object off and on makes the camera's components run OnDisable and
			// OnEnable again.
			tutorialCamera.gameObject.SetActive(false);
			tutorialCamera.gameObject.SetActive(true);
		}
	}
	
	public void MapControllerLoseFocus()
	{
		if(null != mapCamera)
		{
			mapCamera.ResetCameraRotationState();
		}
	}
	
	public void CameraLookAt(Vector3 position)
	{
		if(null != mapCamera)
		{
			mapCamera.CameraLookAt(position);
		}
	}
	
	public void EnableMapCameraControls()
	{
		if(null != mapCamera)
		{
			mapCamera.controlsEnabled = true;
		}
	}
	
	public void DisableMapCameraControls()
	{
		if(null != mapCamera)
		{
			mapCamera.controlsEnabled = false;
		}
	}
	
	public void SetDifficultyFromDef(SimWorldDifficultyDefinition worldDiffDef)
	{
		Singleton<NotificationService>.Instance.MarkDifficultyAsNotNew(worldDiffDef);
		// Matches by enum name; any string other than Easy or Medium falls through to Hard.
		if(worldDiffDef.difficulty == MapDifficultyType.Easy.ToString())
		{
			SetDifficulty(MapDifficultyType.Easy);
		}
		else if(worldDiffDef.difficulty == MapDifficultyType.Medium.ToString())
		{
			SetDifficulty(MapDifficultyType.Medium);
		}
		else
		{
			SetDifficulty(MapDifficultyType.Hard);
		}
	}

	public void SetDifficulty(MapDifficultyType state)
	{
		difficultyState = state;
		// Stored as an int in the world definition, so a later Initialize takes the difficulty
		// from it.
		worldDef.difficulty = (int)state;
		UpdateVisuals();

		// Waits one frame before centering on location 0, so by then LocationManager must be
		// registered and must have that location.
		StartCoroutine(Coroutines.DelayOneFrame(() => 
		{
			CameraLookAt(BlackcombServiceLocator.Get<LocationManager>().GetLocation(0).transform.position);
		}));
	}
	
	public void TriggerIntroCamera()
	{
		camAnimator = mapCamera.GetComponent<Animator>();
		if(camAnimator && camAnimator.isInitialized)
		{
			camAnimator.SetTrigger("TriggerIntro");
			if(null != introAudio)
			{
				Singleton<AudioManager>.Instance.PlaySound(introAudio);
			}
		}
	}
	
	public IEnumerator TriggerCutSceneCamera(bool intro)
	{
		if(null != cutSceneCam)
		{
			if(null != visibleByTimePeriod)
			{
				// Waits for the time-period capture to finish before swapping cameras.
				yield return StartCoroutine(visibleByTimePeriod.CaptureCamera(false));
			}
			
			if(null != mainCamera)
			{
				// An intro value of true hands the view to the cut-scene camera, and false returns
				// it to the main camera; without a main camera, nothing is switched.
				if(intro)
				{
					mainCamera.enabled = false;
					cutSceneCam.gameObject.SetActive(true);
				}
				else
				{
					cutSceneCam.gameObject.SetActive(false);
					mainCamera.enabled = true;
				}
			}
		}
		
		yield return null;
	}
	
	private SetVisibleByTimePeriod.TimePeriod GetTimePeriodFromDiff()
	{
		// Easy maps to Past, Hard to Future, and any other difficulty, such as Medium, to Present.
		if(difficultyState == MapDifficultyType.Easy)
		{
			return SetVisibleByTimePeriod.TimePeriod.Past;	
		}
		else if(difficultyState == MapDifficultyType.Hard)
		{
			return SetVisibleByTimePeriod.TimePeriod.Future;
		}
		
		return SetVisibleByTimePeriod.TimePeriod.Present;
	}
	
	private void UpdateVisuals() {
		// Does nothing until InitializeTimePeriod has found the component.
		if(visibleByTimePeriod != null)
		{
			var timePeriod = SetVisibleByTimePeriod.TimePeriod.Present;

			timePeriod = GetTimePeriodFromDiff();

			visibleByTimePeriod.StartTimeTransition(timePeriod);
		}
	}
}

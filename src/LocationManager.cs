/*
 * Computes each map node's visual state from the world definition and the player's quest progress,
 * then pushes it into the Location animators. Awake collects the child Locations. Initialize must
 * run first, because it caches the MapController and builds the per-difficulty locator lookup that
 * GetAnimStateForLocation reads for ShowNodes and SetForTransitionAnimation. For unlock
 * animations, SetForTransitionAnimation shows each changing node one step behind and stores its
 * target state in locationAnimState. The PlayTransitionAnimation coroutine then replays those
 * targets index by index, with delays, while input is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using blackcomb.client.services;
using UnityEngine;
using online.common.services;

public class LocationManager : MonoBehaviour
{
	private void Awake()
	{
		// Inactive children are included, so the array covers every node under this object. All
		// later loops depend on this array's order.
		this.locations = base.GetComponentsInChildren<Location>(true);
	}

	private void OnEnable()
	{
        // Reachable through BlackcombServiceLocator only while enabled. Every node is reset to
        // hidden with no snap.
        BlackcombServiceLocator.Register<LocationManager>(this);

		LocationAnimationState locationAnimationState = new LocationAnimationState();
		locationAnimationState.previousState = Location.State.HIDDEN;
		locationAnimationState.currentState = Location.State.HIDDEN;
		locationAnimationState.playTransition = false;
		locationAnimationState.laserTransition = false;
		locationAnimationState.laser = Location.LaserState.HIDDEN;
		for (int i = this.locations.Length - 1; i >= 0; i--)
		{
			this.locations[i].SetAnimatorState(locationAnimationState);
		}
	}

	private void OnDisable()
	{
		BlackcombServiceLocator.Unregister<LocationManager>();
	}

	private void LoadLocationInfoForWorldDifficulties(SimWorldDefinition worldDef)
	{
		// The lookup is rebuilt from scratch on each call. Dictionary.Add throws if a difficulty
		// repeats, or if two locations in one difficulty share a locator number.
		this.simLocationByDifficulty.Clear();
		List<SimWorldDifficultyDefinition> difficulties = worldDef.Difficulties;
		for (int i = 0; i < difficulties.Count; i++)
		{
			Dictionary<int, SimLocationDefinition> dictionary = new Dictionary<int, SimLocationDefinition>();
			List<SimLocationDefinition> locations = difficulties[i].Locations;
			for (int j = 0; j < locations.Count; j++)
			{
				SimLocationDefinition simLocationDefinition = locations[j];
				dictionary.Add(simLocationDefinition.locator, simLocationDefinition);
			}
			// Keyed by the definition's difficulty string. Later lookups pass
			// mapController.difficultyState.ToString(), so only difficulties whose names match
			// these keys find any location.
			this.simLocationByDifficulty.Add(difficulties[i].difficulty, dictionary);
		}
	}

	public void HideNodes()
	{
		LocationAnimationState locationAnimationState = new LocationAnimationState();
		locationAnimationState.previousState = Location.State.HIDDEN;
		locationAnimationState.currentState = Location.State.HIDDEN;
		locationAnimationState.playTransition = false;
		locationAnimationState.laserTransition = false;
		locationAnimationState.laser = Location.LaserState.HIDDEN;
		for (int i = this.locations.Length - 1; i >= 0; i--)
		{
			this.locations[i].SetAnimatorState(locationAnimationState);
		}
	}

	public void ShowNodes()
	{
		for (int i = this.locations.Length - 1; i >= 0; i--)
		{
			// Computed without animation, so nodes jump straight to their states. Unlocked nodes
			// still call PlayBackgroundSfx, and because the loop runs downward, the lowest-index
			// unlocked node makes the final call.
			LocationAnimationState animStateForLocation = this.GetAnimStateForLocation(this.locations[i], this.mapController.difficultyState.ToString(), false);
			this.locations[i].SetAnimatorState(animStateForLocation);
		}
	}

	public void Initialize(SimWorldDefinition worldDef)
	{
		// Cached here and used by every later state query, so ShowNodes and
		// SetForTransitionAnimation need Initialize to have run first.
		this.mapController = BlackcombServiceLocator.Get<MapController>();
		this.LoadLocationInfoForWorldDifficulties(worldDef);
		// All colliders start disabled, and only nodes that end up not hidden get theirs back, so
		// hidden nodes cannot be clicked.
		for (int i = 0; i < this.locations.Length; i++)
		{
			Collider component = this.locations[i].GetComponent<Collider>();
			if (component)
			{
				component.enabled = false;
			}
		}
		Location previousLocation = null;
		// Walks from the last node down, so previousLocation is always the nearest higher-index
		// node that is not hidden, and each link is aimed at it. For example, with nodes 0 to 3
		// and node 3 hidden, node 2 gets null and keeps its link unchanged, while node 1 aims at
		// node 2.
		for (int j = this.locations.Length - 1; j >= 0; j--)
		{
			LocationAnimationState animStateForLocation = this.GetAnimStateForLocation(this.locations[j], this.mapController.difficultyState.ToString(), false);
			this.locations[j].SetAnimatorState(animStateForLocation);
			this.locations[j].OrientToNext(previousLocation);
			if (animStateForLocation.currentState != Location.State.HIDDEN)
			{
				previousLocation = this.locations[j];
				Collider locationCollider = this.locations[j].GetComponent<Collider>();
				if (locationCollider)
				{
					locationCollider.enabled = true;
				}
			}
		}
	}

	public void SetForInteraction(WorldScreen wScreen)
	{
		for (int i = 0; i < this.locations.Length; i++)
		{
			// Each node reports its locator number and transform to the screen's LocationClick.
			this.locations[i].SetClickCallback(new Action<int, Transform>(wScreen.LocationClick));
		}
	}

	public void ClearInteraction()
	{
		for (int i = 0; i < this.locations.Length; i++)
		{
			this.locations[i].SetClickCallback(null);
		}
	}

	public void SetForTransitionAnimation()
	{
		// States are gathered from last to first and then reversed, so locationAnimState[j] lines
		// up with locations[j]; PlayTransitionAnimation relies on this alignment.
		this.locationAnimState.Clear();
		for (int i = this.locations.Length - 1; i >= 0; i--)
		{
			LocationAnimationState animStateForLocation = this.GetAnimStateForLocation(this.locations[i], this.mapController.difficultyState.ToString(), true);
			this.locations[i].SetAnimatorState(animStateForLocation);
			this.locationAnimState.Add(animStateForLocation);
		}
		this.locationAnimState.Reverse();
		for (int j = 0; j < this.locations.Length; j++)
		{
			// A node about to snap into UNLOCKED or higher is first shown, without a snap, in the
			// state one below it; COMPLETE (3), for example, shows UNLOCKED (2). The stored entry
			// keeps previousState at that lower value and currentState at the target, so the two
			// differ and PlayTransitionAnimation plays the change later.
			if (this.locationAnimState[j].playTransition && (this.locationAnimState[j].currentState == Location.State.UNLOCKED || this.locationAnimState[j].currentState == Location.State.COMPLETE || this.locationAnimState[j].currentState == Location.State.FULL_COMPLETE))
			{
				Location.State currentState = this.locationAnimState[j].currentState;
				LocationAnimationState locationAnimationState = this.locationAnimState[j];
				LocationAnimationState locationAnimationState2 = this.locationAnimState[j];
				Location.State state = currentState - 1;
				Location.State previousState = state;
				locationAnimationState2.previousState = state;
				locationAnimationState.currentState = previousState;
				this.locationAnimState[j].playTransition = false;
				this.locations[j].SetAnimatorLocationState(this.locationAnimState[j]);
				this.locationAnimState[j].currentState = currentState;
				this.locationAnimState[j].playTransition = true;
			}
			if (this.locationAnimState[j].laserTransition)
			{
				// The laser is likewise shown HIDDEN without a snap for now, while the stored
				// entry keeps its target laser and laserTransition for the coroutine.
				this.locationAnimState[j].laserTransition = false;
				Location.LaserState laser = this.locationAnimState[j].laser;
				this.locationAnimState[j].laser = Location.LaserState.HIDDEN;
				this.locations[j].SetAnimatorLaserState(this.locationAnimState[j]);
				this.locationAnimState[j].laserTransition = true;
				this.locationAnimState[j].laser = laser;
			}
		}
	}

	/// <summary>
	/// Returns all HIDDEN when the locator has no definition for this difficulty, and previousState
	/// always equals currentState on return. With animate set it can flag transitions and move the
	/// camera. An unlocked node also starts its background loop.
	/// </summary>
	private LocationAnimationState GetAnimStateForLocation(Location location, string difficulty, bool animate = false)
	{
		bool playTransition = false;
		Location.State state = Location.State.HIDDEN;
		Location.State previousState = state;
		bool laserTransition = false;
		Location.LaserState laser = Location.LaserState.HIDDEN;
		BlackcombQuestClient questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
		SimLocationDefinition locationDefinitionForLocator = this.GetLocationDefinitionForLocator(difficulty, location.LocatorNumber);
		if (locationDefinitionForLocator != null)
		{
			bool hasNextLocation = false;
			bool nextLocationOpen = false;
			// A nextLocator of zero or less, or one pointing at the node itself, means there is no
			// link. The next node counts as open only when it is unlocked but neither cleared nor
			// complete.
			if (locationDefinitionForLocator.nextLocator != location.LocatorNumber && locationDefinitionForLocator.nextLocator > 0)
			{
				hasNextLocation = true;
				SimLocationDefinition nextLocationDefinition = this.GetLocationDefinitionForLocator(difficulty, locationDefinitionForLocator.nextLocator);
				if (nextLocationDefinition != null && nextLocationDefinition.IsUnlocked(questClient, null) && !nextLocationDefinition.IsCleared(questClient) && !nextLocationDefinition.IsComplete(questClient))
				{
					nextLocationOpen = true;
				}
			}
			BlackcombTutorialManager blackcombTutorialManager = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
			// The hidden-locked path is taken only when there is no tutorial manager, the manager
			// is disabled, or mandatory tutorials are done. Otherwise the node falls through to
			// the normal visibility checks.
			if (locationDefinitionForLocator.defaultState == SimLockState.HiddenLocked && (blackcombTutorialManager == null || !blackcombTutorialManager.IsEnabled || blackcombTutorialManager.AreMandatoryTutorialsCompleted()))
			{
				bool eventQuestActive = false;
				SimQuestDefinition simQuestDefinition = locationDefinitionForLocator.Events.FirstOrDefault<SimTunableObject>() as SimQuestDefinition;
				// When the first event is a redirect quest, the redirected quest decides, and it
				// gives UNLOCKED only if it is both unlocked and active. Otherwise, on an unlocked
				// location, any active event quest gives UNLOCKED. Every remaining case shows
				// FULL_COMPLETE.
				if (simQuestDefinition != null && blackcomb.common.services.quest.BlackcombQuestValidator.IsRedirectQuest(simQuestDefinition))
				{
					simQuestDefinition = questClient.GetSecretLocationRedirectQuest(simQuestDefinition.id);
					if (simQuestDefinition.IsUnlocked(questClient, null) && questClient.IsQuestActive(simQuestDefinition))
					{
						eventQuestActive = true;
					}
				}
				else if (locationDefinitionForLocator.IsUnlocked(questClient, null))
				{
					foreach (SimTunableObject simTunableObject in locationDefinitionForLocator.Events)
					{
						SimQuestDefinition eventQuest = simTunableObject as SimQuestDefinition;
						if (eventQuest != null && questClient.IsQuestActive(eventQuest))
						{
							eventQuestActive = true;
							break;
						}
					}
				}
				if (!eventQuestActive)
				{
					previousState = (state = Location.State.FULL_COMPLETE);
				}
				else
				{
					previousState = (state = Location.State.UNLOCKED);
				}
			}
			else if (locationDefinitionForLocator.IsVisible(questClient))
			{
				// Complete is tested before cleared, so a node that meets both shows
				// FULL_COMPLETE. The laser is NEXT when the next node is not open and UNLOCKED
				// when it is; only NEXT triggers transitions while animating.
				if (locationDefinitionForLocator.IsComplete(questClient))
				{
					previousState = (state = Location.State.FULL_COMPLETE);
					if (hasNextLocation)
					{
						laser = ((!nextLocationOpen) ? Location.LaserState.NEXT : Location.LaserState.UNLOCKED);
						if (animate && laser == Location.LaserState.NEXT)
						{
							playTransition = true;
							laserTransition = true;
							this.mapController.CameraLookAt(location.transform.position);
						}
					}
				}
				else if (locationDefinitionForLocator.IsCleared(questClient))
				{
					previousState = (state = Location.State.COMPLETE);
					if (hasNextLocation)
					{
						laser = ((!nextLocationOpen) ? Location.LaserState.NEXT : Location.LaserState.UNLOCKED);
						if (animate && laser == Location.LaserState.NEXT)
						{
							playTransition = true;
							laserTransition = true;
							this.mapController.CameraLookAt(location.transform.position);
						}
					}
				}
				else if (locationDefinitionForLocator.IsUnlocked(questClient, null))
				{
					previousState = (state = Location.State.UNLOCKED);
					// Snaps only when animating, but always starts this locator's background loop.
					playTransition = animate;
					laser = Location.LaserState.HIDDEN;
					this.PlayBackgroundSfx(location.LocatorNumber);
				}
				else
				{
					previousState = (state = Location.State.LOCKED);
					laser = Location.LaserState.HIDDEN;
				}
			}
		}
		return new LocationAnimationState
		{
			previousState = previousState,
			currentState = state,
			playTransition = playTransition,
			laserTransition = laserTransition,
			laser = laser
		};
	}

	public SimLocationDefinition GetLocationDefinitionForLocator(string difficulty, int locatorNumber)
	{
		// Returns null for an unknown difficulty or locator, and callers then treat the node as
		// hidden.
		if (this.simLocationByDifficulty.ContainsKey(difficulty) && this.simLocationByDifficulty[difficulty].ContainsKey(locatorNumber))
		{
			return this.simLocationByDifficulty[difficulty][locatorNumber];
		}
		return null;
	}

	public IEnumerator PlayTransitionAnimation()
	{
		// Needs SetForTransitionAnimation to have run first, because it indexes locationAnimState
		// by node position. The waits are 1 s after the unlock sound, 1 s per changed node, then 1
		// s before the lasers, 1 s before the camera move and 1 s more; two changed nodes give 6 s
		// before input returns.
		ScreenManager.Instance.DisableInput();
		if (this.locationUnlockedAudio != null)
		{
			this.locationUnlockedAudio.TriggerAudio();
		}
		yield return new WaitForSeconds(1f);
		Location trackThisLocation = null;
        for (int i = 0; i < this.locations.Length; i++)
		{
			// Only entries whose previousState differs from currentState are played. Nodes tagged
			// VFX are skipped and left unchanged. The last UNLOCKED node in index order becomes
			// the camera target.
			if (this.locationAnimState[i].previousState != this.locationAnimState[i].currentState)
			{
				if (this.locations[i].tag == "VFX")
				{
                    continue;
				}
                if (this.locationAnimState[i].currentState == Location.State.UNLOCKED)
				{
					trackThisLocation = this.locations[i];
				}
				// Matching previousState marks the entry as played. playTransition stays true, so
				// the animator snaps.
				this.locationAnimState[i].previousState = this.locationAnimState[i].currentState;
				this.locations[i].SetAnimatorLocationState(this.locationAnimState[i]);
				yield return new WaitForSeconds(1f);
			}
		}
		yield return new WaitForSeconds(1f);
		for (int j = 0; j < this.locations.Length; j++)
		{
			// All pending lasers are set in the same frame, and each one triggers the laser sound.
			if (this.locationAnimState[j].laserTransition)
			{
				if (this.animatedLaserAudio != null)
				{
					this.animatedLaserAudio.TriggerAudio();
				}				
				this.locations[j].SetAnimatorLaserState(this.locationAnimState[j]);
			}
		}
		yield return new WaitForSeconds(1f);
		if (trackThisLocation != null)
		{
			this.mapController.CameraLookAt(trackThisLocation.transform.position);
		}
		yield return new WaitForSeconds(1f);
		ScreenManager.Instance.EnableInput();
		yield break;
	}
    
	public Location GetLocation(int index)
	{
		// Indexes outside the array, negative ones included, return null instead of throwing.
		if (index >= this.locations.Length || index < 0)
		{
			return null;
		}
		return this.locations[index];
	}

	public Location GetLocationByLocator(int locatorNumber)
	{
		for (int i = 0; i < this.locations.Length; i++)
		{
			Location location = this.locations[i];
			// Matches by LocatorNumber rather than by array position, and the first match wins.
			if (location != null && location.LocatorNumber == locatorNumber)
			{
				return location;
			}
		}
		return null;
	}

	public void PlayBackgroundSfx(int locatorId)
	{
		if (this.backgroundSfx.Count > 0)
		{
			// The raw locator is stored, so PlayLatestBackgroundSfx repeats the same choice.
			// Locators beyond the list reuse the last entry: with three sources, locator 5 plays
			// index 2. An empty list stops the loop instead.
			this.currentBackgroundSfxIndex = locatorId;
			MultipleAudioSource multipleAudioSource = null;
			if (locatorId >= this.backgroundSfx.Count)
			{
				multipleAudioSource = this.backgroundSfx[this.backgroundSfx.Count - 1];
			}
			else
			{
				multipleAudioSource = this.backgroundSfx[locatorId];
			}
			Singleton<AudioManager>.Instance.StartPlayingBackgroundAudioSFXLoop(multipleAudioSource);
		}
		else
		{
			Singleton<AudioManager>.Instance.StopPlayingBackgroundAudioSFXLoop();
		}
	}

	public void PlayLatestBackgroundSfx()
	{
		// The initial value of -1 means nothing has played yet, so nothing restarts.
		if (this.currentBackgroundSfxIndex >= 0)
		{
			this.PlayBackgroundSfx(this.currentBackgroundSfxIndex);
		}
	}
    
	[SerializeField]
	private Location[] locations;

	private MapController mapController;

	private List<LocationAnimationState> locationAnimState = new List<LocationAnimationState>();

	/// <summary>
	/// Maps a difficulty string to locator numbers and then to definitions; filled by
	/// LoadLocationInfoForWorldDifficulties.
	/// </summary>
	private Dictionary<string, Dictionary<int, SimLocationDefinition>> simLocationByDifficulty = new Dictionary<string, Dictionary<int, SimLocationDefinition>>();

	public PlayAudioSource locationUnlockedAudio;

	public PlayAudioSource animatedLaserAudio;

	private int currentBackgroundSfxIndex = -1;

	public List<MultipleAudioSource> backgroundSfx = new List<MultipleAudioSource>();
}

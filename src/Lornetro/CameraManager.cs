/*
 * Switches the battle view between arena cameras stored by camera type, and each frame drives the
 * active camera's anchor, field of view and animator. Cameras come from the arena and from
 * optional custom prefabs, and all of them stay inactive until SetActiveCamera or SwitchToCamera
 * picks one. SetCurrentCamera then shuts down the previous camera and applies per-type tweaks in
 * SetCameraSpecifics, followed by per-definition anchoring in SetCDSpecifics. Update moves the
 * anchor according to targetType and counts down non-main cameras. When a countdown ends it chains
 * to a secondary camera or returns to the main camera through triggerMainCamTransition.
 * ApplyMainCameraCustomOffsets sets the main camera's offset and field of view from enemy sizes
 * and the battle mode.
 */
#pragma warning disable 0168

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LornetroServiceLocator = BlackcombServiceLocator;

namespace Lornetro
{
	public partial class CameraManager : MonoBehaviour
	{
		/// <summary>
		/// Screen width divided by height, sampled once in Start.
		/// </summary>
		private float deviceAspectRatio;
		/// <summary>
		/// The 4:3 and 3:2 ratios are only used as a pair: Start compares the device ratio against
		/// their midpoint.
		/// </summary>
		private readonly float kAspect_4_3;
		private readonly float kAspect_3_2;
		public Camera currentCamera;
		private Camera _mainBattleCam;
		/// <summary>
		/// Base anchor position, rotation and field of view for the active camera. Update adds
		/// additive.position to current.position when it places the anchor.
		/// </summary>
		public ControlParameters current;
		/// <summary>
		/// Offset added on top of current. Start resets its position and rotation to identity
		/// values.
		/// </summary>
		public ControlParameters additive;
		[HideInInspector]
		public Transform defaultCameraPosition;
		[HideInInspector]
		public Quaternion defaultCameraRotation;
		public float cameraBoundaryWidth;
		public float cameraBoundaryHeight;
		public bool debugDisable;
		public Transform BattleResultText;
		/// <summary>
		/// Seconds left before a non-main camera counts as finished. SetCDSpecifics loads it from
		/// the definition and Update decreases it.
		/// </summary>
		private float countdownTimer;
		private VisualPlayerAgent caster;
		private VisualPlayerAgent target;
		/// <summary>
		/// Target slot id that triggerMainCamTransition hands to the main camera animator. It is
		/// consumed and zeroed on every transition.
		/// </summary>
		public int mainCamTargetId;
		/// <summary>
		/// Followed every frame while targetType is RelativeDynamic. SetCurrentCamera clears it on
		/// each switch.
		/// </summary>
		private VisualPlayerAgent cameraTarget;
		/// <summary>
		/// Head joint of the tracked agent. Update reads its y coordinate every frame while
		/// targetType is RelativeDynamic_Yonly.
		/// </summary>
		private Transform storedTargetJoint;
		[HideInInspector]
		public float minX;
		[HideInInspector]
		public float minZ;
		[HideInInspector]
		public float maxX;
		[HideInInspector]
		public float maxZ;
		[Range(-10f, 10f)]
		public float fovAdjust_4x3;
		/// <summary>
		/// Stays 0 unless Start detects a narrow screen, in which case it holds fovAdjust_4x3.
		/// </summary>
		private float fovAdditiveByAspectRatio;
		private CameraShake shakeManager;
		/// <summary>
		/// Definition of the camera registered as Main. ApplyMainCameraCustomOffsets and the
		/// Special_Main branch read its field of view and pose.
		/// </summary>
		private CameraDefinition mainCamDef;
		private CameraDefinition mainSpecialCamDef;
		/// <summary>
		/// Offset helpers found among the parents of the Main and Special_Main cameras.
		/// ApplyMainCameraCustomOffsets enables or resets both.
		/// </summary>
		private CameraBossOffsetHelper mainCamLargeOffsetHelper;
		private CameraBossOffsetHelper mainCamSpclLargeOffsetHelper;
		/// <summary>
		/// Flags about enemy sizes and battle mode, rebuilt by PopulateMainCameraOffsetRequirements
		/// every time the main offsets are applied.
		/// </summary>
		private CustomOffsetRequirements customOffsetRequirements;
		/// <summary>
		/// Set when the active camera should hand back to Main. Update acts on it during the next
		/// frame and then clears it.
		/// </summary>
		private bool returnToMainCamera;
		private int returnToMainTransition;
		/// <summary>
		/// True while a touch can skip the intro. Any path that unsubscribes On_TouchDown clears
		/// it.
		/// </summary>
		public bool introActive;
		private VisualManager visualManager;
		private CutSceneManager cutsceneManager;
		[HideInInspector]
		public BattleArena battleArena;
		/// <summary>
		/// Instances spawned by AddCustomCams, kept so RemoveCustomCams can unregister and destroy
		/// them.
		/// </summary>
		private List<GameObject> customCamerasAdded;
		/// <summary>
		/// Screen and letterbox toggling in SetActiveCamera happens only while this is true.
		/// </summary>
		public bool isSpecialActive;
		/// <summary>
		/// When true, the main camera uses the Default offset type whatever enemy sizes or battle
		/// mode are detected.
		/// </summary>
		public bool offsetOverride;

		/// <summary>
		/// Sets the defaults: start on the Main camera with no follow-up camera, and static world
		/// targeting.
		/// </summary>
		public CameraManager()
		{
			kAspect_4_3 = 1.3333f;
			kAspect_3_2 = 3.0f / 2.0f;
			currentCameraType = CameraTypes.Main;
			secondCameraType = CameraTypes.NONE;
			secondCamera = CameraTypes.NONE;
			current = new ControlParameters();
			additive = new ControlParameters();
			cameraBoundaryWidth = 3.0f;
			cameraBoundaryHeight = 2.0f;
			// The comparer supplies hashing and equality for the enum key, so dictionary lookups
			// work without the default enum comparer.
			cameraTypes = new Dictionary<CameraTypes, Camera>(CameraTypeEnumComparer.Instance);
			customOffsetRequirements = new CustomOffsetRequirements();
			targetType = TargetTypes.WorldStatic;
		}

		public static CameraManager Instance { get; private set; }

		/// <summary>
		/// Clears the singleton reference so a stale instance is not reached after a reload.
		/// </summary>
		public static void ResetStaticVariables()
		{
			Instance = null;
		}

		public Camera mainBattleCam
		{
			get
			{
				return _mainBattleCam;
			}
		}

		/// <summary>
		/// Publishes the instance and creates the custom camera list. SetupArenaCameras clears that
		/// list, so it relies on Awake having run first.
		/// </summary>
		private void Awake()
		{
			Instance = this;

			customCamerasAdded = new List<GameObject>();
		}

		/// <summary>
		/// Removes the intro-skip touch handler so the input system does not call back into a
		/// destroyed object.
		/// </summary>
		private void OnDestroy()
		{
			EasyTouch.On_TouchDown -= On_TouchDown;
			
			Instance = null;
		}

		/// <summary>
		/// Rebuilds the camera map from the current battleArena and caches the shake and cutscene
		/// services. battleArena and currentCamera must be set before this is called.
		/// </summary>
		public void SetupArenaCameras()
		{
			cameraTypes = new Dictionary<CameraTypes, Camera>(CameraTypeEnumComparer.Instance);
			shakeManager = this.gameObject.GetComponent<CameraShake>();
            cutsceneManager = LornetroServiceLocator.Get<CutSceneManager>();
            customCamerasAdded.Clear();
			RegisterCameras();
		}

		/// <summary>
		/// Registering every camera leaves all of them inactive, so the camera already marked
		/// current is switched back on afterwards. This throws if currentCamera is null.
		/// </summary>
		public void RegisterCameras()
		{
			cameraTypes.Clear();
			
			Camera[] cams = battleArena.GetGameplayCameras();

			for (int ii = 0; ii < cams.Length; ++ii)
			{
				RegisterCamera(cams[ii]);
			}
			
			currentCamera.gameObject.SetActive(true);
		}

		/// <summary>
		/// Removes whatever camera is mapped to this camera's type, so the camera must have a
		/// CameraDefinition.
		/// </summary>
		private void UnregisterCamera(Camera camera)
		{
			CameraDefinition cd = camera.GetComponent<CameraDefinition>();
			cameraTypes.Remove(cd.cameraType);
		}

		/// <summary>
		/// Maps a camera to its definition's type, with a later camera of the same type replacing
		/// the earlier one. Main also becomes the only touch camera for EasyTouch and supplies
		/// mainCamDef and its offset helper, while Special_Main supplies its own helper and
		/// definition. A camera without a definition is logged and left out of the map, but like
		/// every other camera it is still deactivated.
		/// </summary>
		private void RegisterCamera(Camera camera)
		{
			camera.tag = Language.Get("MAIN_CAMERA_TAG");

			string longName = camera.name;
			CameraDefinition cd = camera.GetComponent<CameraDefinition>();

			if (cd != null)
			{
				cameraTypes[cd.cameraType] = camera;
				
				if (cd.cameraType == CameraTypes.Main)
				{
					EasyTouch.instance.touchCameras = new List<ECamera>();
					EasyTouch.SetCamera(camera, false);

					mainCamDef = cd;
					mainCamLargeOffsetHelper = cd.gameObject.GetComponentInParents<CameraBossOffsetHelper>();
					_mainBattleCam = camera;
				}
				else if(cd.cameraType == CameraTypes.Special_Main)
				{
					mainCamSpclLargeOffsetHelper = cd.gameObject.GetComponentInParents<CameraBossOffsetHelper>();
					mainSpecialCamDef = cd;
				}
			}
			else
			{
				GARLETORDebug.LogError("Camera being registered does not have a Camera Definition script on it, so it will not be registered. Clearly we cannot have a camera that isn't defined." +  camera.name);
			}
			
			camera.gameObject.SetActive(false);
		}

		/// <summary>
		/// Adds the Main camera's parent animator to the arena's time-period animators, at most
		/// once. The Main camera must already be registered, otherwise the dictionary lookup
		/// throws.
		/// </summary>
		public void SetupTimeshiftCamera()
		{
			SetVisibleByTimePeriod timePer = battleArena.GetComponentInChildren<SetVisibleByTimePeriod>();
            
			if (timePer != null)
			{
				Animator cameraParentAnimator = cameraTypes[CameraTypes.Main].gameObject.transform.parent.GetComponent<Animator>();
                
				if (cameraParentAnimator != null && !timePer.timeAnimators.Contains(cameraParentAnimator))
				{
					timePer.timeAnimators.Add(cameraParentAnimator);
				}
			}
		}

		/// <summary>
		/// Each prefab is placed under the gameplay camera parent at a zero local pose, and its
		/// first Camera (inactive ones included) is registered.
		/// </summary>
		public void AddCustomCams(List<GameObject> customCameras)
		{
			foreach (GameObject camPrefab in customCameras)
			{
				GameObject cam = Instantiate(camPrefab, Vector3.zero, Quaternion.identity);
				cam.transform.parent = battleArena.gameplayCameraParent.transform;
				cam.transform.localPosition = Vector3.zero;
				cam.transform.localEulerAngles = Vector3.zero;
				
				customCamerasAdded.Add(cam);
				RegisterCamera(cam.GetComponentInChildren<Camera>(true));
			}
		}

		/// <summary>
		/// Clears currentCamera when it belongs to a removed prefab, so the next SetCurrentCamera
		/// does not try to shut down a destroyed camera.
		/// </summary>
		public void RemoveCustomCams()
		{
			if (customCamerasAdded.Count > 0)
			{
				foreach (GameObject cam in customCamerasAdded)
				{
					Camera c = cam.GetComponentInChildren<Camera>(true);

					if (c != null)
					{
						if (currentCamera == c)
						{
							currentCamera = null;
						}
						
						UnregisterCamera(c);
						Destroy(cam);
					}
				}

				customCamerasAdded.Clear();
			}
		}

		/// <summary>
		/// This also overwrites currentCameraType with ct, even when no camera is registered for
		/// it, so calling it changes Update's and FinishedAnimating's view of the active type.
		/// </summary>
		public CameraDefinition GetCameraDefinitionFromType(CameraTypes ct)
		{
			currentCameraType = ct;
			Camera cam = null;

			if (cameraTypes.TryGetValue(currentCameraType, out cam))
			{
				CameraDefinition def = cam.GetComponent<CameraDefinition>();
				return def;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Records the requested camera, follow-up type, caster and target, then switches only when
		/// the resolved camera differs from the current one. forceToUpdate clears currentCamera
		/// first, so even the same camera goes through SetCurrentCamera again. An unregistered type
		/// leaves the current camera in place while the stored type still changes.
		/// </summary>
		public void SetActiveCamera(CameraTypes ct, CameraTypes sc, VisualPlayerAgent caster, VisualPlayerAgent target, bool forceToUpdate=false)
		{
			if (forceToUpdate)
			{
				currentCamera = null;
			}

			currentCameraType = ct;
			secondCameraType = sc;
			this.caster = caster;
			this.target = target;

			// An extra-large target cannot use the melee framing, so the request falls back to the
			// main camera.
			if (IsXLargeSize(target) && ct == CameraTypes.Melee)
			{
				currentCameraType = CameraTypes.Main;
			}

			Camera camera = null;

			if (cameraTypes.TryGetValue(currentCameraType, out camera))
			{
				if (currentCamera != camera)
				{
					GameplayScreen screen = GameplayServiceLocatorHelper.Get<GameplayScreen>(); 

					if(screen != null && isSpecialActive)
					{
						// The switch is on the requested type ct, not the possibly substituted
						// currentCameraType. Cinematic types hide the gameplay screen, reset the
						// shake and add a letterbox. Main restores the screen and removes the
						// letterbox. Any other type just restores the screen.
						switch(ct)
						{
							case CameraTypes.ActivationSpecial:
							case CameraTypes.Custom01:
							case CameraTypes.Custom02:
							case CameraTypes.Custom03:
							case CameraTypes.Custom04:
							case CameraTypes.Custom05:
							case CameraTypes.Intro_allies_01:
							case CameraTypes.Intro_allies_02:
							case CameraTypes.APVP_Intro_01:
							case CameraTypes.APVP_Intro_02:
								screen.ToggleScreenGamePlay(false);
								shakeManager.Reset();

								if(!screen.IsLetterBoxActive())
								{
									screen.EnableLetterBox(LetterBoxEffect.Trigger.GAMEPLAYSCREEN);
								}
								break;
							case CameraTypes.Main:
								if(currentCameraType != CameraTypes.ActivationSpecial)
								{
									screen.ToggleScreenGamePlay(true);

									if(screen.IsLetterBoxActive())
									{
										screen.DisableLetterBox(LetterBoxEffect.Trigger.GAMEPLAYSCREEN);
									}
								}
								break;
							default:
								screen.ToggleScreenGamePlay(true);
								break;
						}
					}

					// The main camera's field of view is reset to the definition value plus the
					// aspect adjustment before the switch.
					CameraDefinition cd = camera.GetComponent<CameraDefinition>();
					if (cd != null && cd.cameraType == CameraTypes.Main)
					{
						camera.fieldOfView = cd.fieldOfView + fovAdditiveByAspectRatio;
					}

					SetCurrentCamera(camera, caster, target);
				}
			}
		}

		/// <summary>
		/// Walks up from the current camera's parent to the first ancestor tagged CameraTarget.
		/// That ancestor is the anchor moved by the targeting methods and by Update, and the result
		/// is null when no ancestor carries the tag.
		/// </summary>
		private Transform FindCameraTarget(Camera c)
		{
			Transform temp = currentCamera.transform.parent;

			while (temp != null && !temp.CompareTag("CameraTarget"))
			{
				temp = temp.transform.parent;
			}

			return temp;
		}

		/// <summary>
		/// Turns the anchor to face the target. CasterRespectTarget calls this after
		/// SetStaticTarget has placed the anchor on the caster.
		/// </summary>
		private void SetPositionTargetRelative(VisualPlayerAgent target)
		{
			Transform animParent = FindCameraTarget(currentCamera);


			if(target != null && animParent != null)
			{
				animParent.LookAt(target.transform);
			}
		}

		private void SetPositionCasterRelative(VisualPlayerAgent caster)
		{
			Transform animParent = FindCameraTarget(currentCamera);

			if(caster != null && animParent != null)
			{
				animParent.LookAt(caster.transform);
			}
		}

		/// <summary>
		/// Anchors the camera on the agent and switches Update to following that agent each frame.
		/// With no agent, it keeps the camera's present position as the static base.
		/// </summary>
		private void SetDynamicTarget(VisualPlayerAgent target)
		{
			if (target != null)
			{
				Transform animParent = FindCameraTarget(currentCamera);

				if (animParent != null)
				{
					cameraTarget = target;
					animParent.transform.position = target.transform.position;
					targetType = TargetTypes.RelativeDynamic;
				}
			}
			else
			{
				current.position = currentCamera.transform.position;
			}
		}

		/// <summary>
		/// Moves the anchor once to the agent's position, optionally copying its rotation too.
		/// Update then holds the anchor at current.position plus additive.position.
		/// </summary>
		private void SetStaticTarget(VisualPlayerAgent target, bool useRotation)
		{
			if (target != null)
			{
				Transform animParent = FindCameraTarget(currentCamera);
				
				if(animParent != null)
				{
					current.position = target.transform.position;
					animParent.transform.position = current.position;

					if (useRotation)
					{
						animParent.transform.rotation = target.transform.rotation;
					}

					targetType = TargetTypes.RelativeStatic;
				}
			}
			else
			{
				current.position = currentCamera.transform.position;
			}
		}

		/// <summary>
		/// Places the anchor at the agent's head joint once. The stored joint is not tracked
		/// afterwards because targetType becomes RelativeStatic.
		/// </summary>
		private void SetStaticHead(VisualPlayerAgent target)
		{
			if (target != null)
			{
				Transform animParent = FindCameraTarget(currentCamera);
				
				if(animParent != null)
				{
					storedTargetJoint = target.GetJoint(AgentJoint.HEAD);
					current.position = storedTargetJoint.position;
					animParent.transform.position = current.position;
					targetType = TargetTypes.RelativeStatic;
				}
			}
		}

		/// <summary>
		/// Places the anchor at the agent's head joint. From then on Update follows only the
		/// joint's height and keeps the anchor's x and z.
		/// </summary>
		private void SetDynamicHead(VisualPlayerAgent target)
		{
			if (target != null)
			{
				Transform animParent = FindCameraTarget(currentCamera);
				
				if(animParent != null)
				{
					storedTargetJoint = target.GetJoint(AgentJoint.HEAD);
					current.position = storedTargetJoint.position;
					animParent.transform.position = current.position;
					targetType = TargetTypes.RelativeDynamic_Yonly;
				}
			}
		}

		/// <summary>
		/// A null agent counts as not large. IsXLargeSize below works the same way for the XLarge
		/// size.
		/// </summary>
		private bool IsLargeSize(VisualPlayerAgent vpa)
		{
			if (vpa != null && vpa.characterScriptableObject.characterSize == CharacterScriptableObject.Size.Large)
			{
				return true;
			}

			return false;
		}

		private bool IsXLargeSize(VisualPlayerAgent vpa)
		{
			if (vpa != null && vpa.characterScriptableObject.characterSize == CharacterScriptableObject.Size.XLarge)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Performs the actual switch: reset the targeting state, shut down the old camera,
		/// activate the new one, then set up visibility, offsets, animator parameters and
		/// anchoring. Choosing the camera that is already current only refreshes its field of view.
		/// SetActiveCamera has already stored caster, target and currentCameraType by this point,
		/// and the helpers called at the end read those fields.
		/// </summary>
		private void SetCurrentCamera(Camera activeCamera, VisualPlayerAgent caster, VisualPlayerAgent target)
		{
            cameraTarget = null;
			targetType = TargetTypes.WorldStatic;
			returnToMainCamera = false;

			if (activeCamera != null && activeCamera != currentCamera)
			{
				// turn off the other camera, reset the tags
				if (currentCamera != null)
				{
					// The old camera's parent animator gets its end trigger, and the camera's
					// field of view is put back to the definition value. Main gets the aspect
					// adjustment added; every other type gets the plain value.
					Animator anim = currentCamera.transform.parent.GetComponent<Animator>();

					if(anim != null && anim.isActiveAndEnabled)
					{
						anim.SetTrigger(Language.Get("END_CAM_TRIGGER"));
					}

					currentCamera.gameObject.SetActive(false);
					currentCamera.tag = Language.Get("INACTIVE_CAMERA_TAG");

					CameraDefinition cd = currentCamera.GetComponent<CameraDefinition>();
					if (cd != null)
					{
						if (currentCameraType == CameraTypes.Main)
						{
							currentCamera.fieldOfView = cd.fieldOfView + fovAdditiveByAspectRatio;
						}
						else
						{
							currentCamera.fieldOfView = cd.fieldOfView;
						}
					}
				}


				// turn on the new camera, set up the reading camera and receiving cam. 
				currentCamera = activeCamera;
				currentCamera.tag = Language.Get("ACTIVE_CAMERA_TAG");

				CameraDefinition definition = currentCamera.GetComponent<CameraDefinition>();
				if(visualManager == null)
				{
					visualManager = GameplayServiceLocatorHelper.Get<VisualManager>();
				}
				if(cutsceneManager == null)
				{
                    cutsceneManager = LornetroServiceLocator.Get<CutSceneManager>();
				}

				// Main and the first intro shots always pass false, so they show agents under the
				// default rule. Every other type passes whether the definition names agents to
				// show, and may also hide the health bars.
				if (currentCameraType != CameraTypes.Main && currentCameraType != CameraTypes.Intro_allies_01 && currentCameraType != CameraTypes.Intro_enemies_01)
				{
					if (definition != null)
					{
						if (definition.showVisualAgents != ShowVisualAgent.None)
						{
							visualManager.ShowOnlyTheseAgents (definition.showVisualAgents, caster, target, true);
						}
						else
						{
							visualManager.ShowOnlyTheseAgents (definition.showVisualAgents, caster, target, false);
						}

						if(definition.hideHealthBars)
						{
							visualManager.ToggleAllInfoBars(false);
						}
					}
				}
				else
				{
					visualManager.ShowOnlyTheseAgents (definition.showVisualAgents, caster, target, false);
				}

				// all large size camera offset is here.
				if (currentCameraType != CameraTypes.Main && currentCameraType != CameraTypes.Special_Main)
				{
					// When the caster is on Team2, the PVP offset's local pose is copied onto the
					// regular offset, so the shot is mirrored for the other side. Every such
					// offset (it is not restored here) persists for later uses of that camera.
					if (definition.offsetRegular != null && definition.offsetPVP != null && caster != null)
					{
						BlackSimObject sim = caster.GetSimObject();
						FactionType faction = sim.faction;
						
						if (faction == FactionType.Team2) // countering PVP as player is on team 0
						{
							definition.offsetRegular.transform.localPosition = definition.offsetPVP.transform.localPosition;
							definition.offsetRegular.transform.localRotation = definition.offsetPVP.transform.localRotation;
						}
					}
				}

				currentCamera.gameObject.SetActive(true);

				if (currentCamera.transform.parent != null)
				{
					Animator anim = currentCamera.transform.parent.GetComponent<Animator>();
					// Non-main cameras only: the loop sets just the parameters that the controller
					// declares. Z receives the target slot and Y the caster slot, W is triggered,
					// and X receives a float made from the caster slot. For example, slot 3 gives
					// 3*.33 = 0.99, while slot 13 gives (13-11)/4 = 0.5.
					if (anim != null && target != null && currentCameraType != CameraTypes.Main)
					{
						anim.ResetTrigger(Language.Get("ANIM_X_PARAM"));

						for (int ii = 0; ii < anim.parameters.Length; ++ii)
						{
							string param = anim.parameters[ii].name;

							if (param != null)
							{
								if (param.Equals(Language.Get("ANIM_Z_PARAM")))
								{
									anim.SetInteger(Language.Get("ANIM_Z_PARAM"), target.slotId);
								}
								else if (param.Equals(Language.Get("ANIM_Y_PARAM")))
								{
									if (caster != null)
									{
										anim.SetInteger(Language.Get("ANIM_Y_PARAM"), caster.slotId);
									}
									else
									{
										GARLETORDebug.LogError("Caster is null when trying to set up the custom animation variables for a camera in SetCurrentCamera");
									}
								}
								else if (param.Equals(Language.Get("ANIM_W_PARAM")))
								{
									anim.SetTrigger(Language.Get("ANIM_W_PARAM"));
								}
								else if (param.Equals(Language.Get("ANIM_X_PARAM")))
								{
									if (caster != null)
									{
										if (caster.slotId < 9)
										{
											anim.SetFloat(Language.Get("ANIM_X_PARAM"), caster.slotId * .33f);
										}
										else
										{
											anim.SetFloat(Language.Get("ANIM_X_PARAM"), (caster.slotId-11) / 4f);
										}
									}
									else
									{
										GARLETORDebug.LogError("Caster is null when trying to set up the custom animation variables for a camera in SetCurrentCamera");
									}
								}
							}
						}
					}
				}
				
				// The new camera's rotation and field of view become the base values that Update
				// and ApplyMainCameraCustomOffsets work from.
				current.rotation = currentCamera.transform.rotation;
				current.fieldOfView = currentCamera.fieldOfView + fovAdditiveByAspectRatio;

				// SetCameraSpecifics must run first: for Victory_enemies it can replace caster
				// with a boss target, and SetCDSpecifics then anchors on that caster.
				SetCameraSpecifics();
				SetCDSpecifics(definition);

				AnimateTransform animTransform = currentCamera.GetComponent<AnimateTransform>();
				if (animTransform != null)
				{
					animTransform.enabled = true;
				}
			}
			else if (currentCamera != null)
			{
				CameraDefinition cd = currentCamera.GetComponent<CameraDefinition>();
				if (cd != null)
				{
					currentCamera.fieldOfView = cd.fieldOfView + fovAdditiveByAspectRatio;
				}
			}
		}

		/// <summary>
		/// Per-type adjustments made right after a switch. Types without a case get none.
		/// </summary>
		private void SetCameraSpecifics()
		{
			Animator anim = currentCamera.transform.GetComponent<Animator>();

			switch (currentCameraType)
			{
				case CameraTypes.Victory_enemies:
				{
					if(target != null && target.GetSimObject().agentType == SimAgentTypes.Boss)
					{
						caster = target;
					}

					break;
				}
				case CameraTypes.ActivationSpecial:
				{
					// For a Team1 caster, the camera's parent is put back at its local origin with
					// zero rotation. This case assumes caster is set.
					BlackSimObject enemy = caster.GetSimObject();
					FactionType faction = enemy.faction;
					
					if(faction == FactionType.Team1)
					{
						currentCamera.transform.parent.transform.localPosition = Vector3.zero;
                        currentCamera.transform.parent.transform.localEulerAngles = Vector3.zero;
					}
					
					break;
				}
				case CameraTypes.Main:
				{
					// Main and Special_Main both reapply the size and mode offsets, end any
					// pending intro skip, and clear the animator's X and Z values and Y trigger.
					// These cases require the camera to carry an Animator.
					ApplyMainCameraCustomOffsets();

					if (introActive)
					{
						EasyTouch.On_TouchDown -= On_TouchDown;
						introActive = false;
					}

					anim.SetInteger(Language.Get("ANIM_X_PARAM"), 0);
					anim.SetInteger(Language.Get("ANIM_Z_PARAM"), 0);
					anim.ResetTrigger(Language.Get("ANIM_Y_PARAM"));
				}
				break;
				case CameraTypes.Special_Main:
				{
					ApplyMainCameraCustomOffsets();

					if (introActive)
					{
						EasyTouch.On_TouchDown -= On_TouchDown;
						introActive = false;
					}

					anim.SetInteger(Language.Get("ANIM_X_PARAM"), 0);
					anim.SetInteger(Language.Get("ANIM_Z_PARAM"), 0);
					anim.ResetTrigger(Language.Get("ANIM_Y_PARAM"));

					// Special_Main starts from the main camera definition's world pose.
					currentCamera.transform.position = mainCamDef.transform.position;
					currentCamera.transform.rotation = mainCamDef.transform.rotation;
					break;
				}
				case CameraTypes.Range:
				{
					if (caster != null)
					{
						// The caster's x scale drives the field of view within the range 1 to 2;
						// for example, scale 1.5 gives 35 + 0.5*20 = 45. Any scale outside that
						// range keeps the current field of view.
						float fov = caster.transform.localScale.x;
						
						if (fov >= 1 && fov <= 2)
						{
							currentCamera.fieldOfView = 35 + ((fov - 1) * 20);
						}
					}
					else
					{
						GARLETORDebug.LogError("Caster in set camera specifics is null. Why would that happen?");
					}
					break;
				}
				case CameraTypes.Melee:
				{
					// Same idea for melee, using the target's scale from a base of 50: scale 2
					// gives 70. This case assumes target is set.
					float fov = target.transform.localScale.x;

					if (fov >= 1 && fov <= 2)
					{
						currentCamera.fieldOfView = 50 + ((fov - 1) * 20);
					}
					break;
				}
				case CameraTypes.Custom05:
				{
					// Only for the controller named by the BOSS_INTRO_CONTROLLER key: the camera's
					// grandparent takes the caster's x scale uniformly and the camera's local
					// position is zeroed.
					if (anim != null && anim.runtimeAnimatorController.name == Language.Get("BOSS_INTRO_CONTROLLER"))
					{
                        if (caster != null)
						{
                           
							float scale = caster.transform.localScale.x;
							currentCamera.transform.parent.parent.localScale = new Vector3(scale,scale,scale);
							currentCamera.transform.localPosition = Vector3.zero; 

						}
						else
						{
							GARLETORDebug.LogError("Caster in set camera specifics is null. Why would that happen?");
						}
						
					}
					break;
				}
			}
		}

		/// <summary>
		/// Loads the countdown, clamping negative values to 0 so a negative definition ends on the
		/// first Update. It then anchors the camera on the caster or target as the definition's
		/// position type selects. Types without a case leave the anchor wherever SetCurrentCamera's
		/// reset put it.
		/// </summary>
		private void SetCDSpecifics(CameraDefinition cd)
		{
			if (cd != null)
			{
				countdownTimer = cd.countdownTime;

				if (countdownTimer < 0)
				{
					countdownTimer = 0.0f;
				}

				switch (cd.cameraPositionType)
				{
					case CameraPositionType.CasterDynamic:
						SetDynamicTarget(caster);
						break;
						
					case CameraPositionType.TargetDynamic:
						SetDynamicTarget(target);
						break;
						
					case CameraPositionType.CasterStatic:
						SetStaticTarget(caster, false);
						break;
						
					case CameraPositionType.CasterRespectTarget:
						SetStaticTarget(caster, false);
						SetPositionTargetRelative(target);
						break;
						
					case CameraPositionType.TargetStatic:
						SetStaticTarget(target, false);
						break;
						
					case CameraPositionType.TargetRespectCaster:
						SetStaticTarget(target, false);
						SetPositionCasterRelative(caster);
						break;
						
					case CameraPositionType.WorldStatic:
						// A world-static shot puts the base position at the world origin, so
						// Update places the anchor at additive.position.
						current.position = Vector3.zero;
						break;
						
					case CameraPositionType.CasterStaticHead:
						SetStaticHead(caster);
						break;
						
					case CameraPositionType.TargetStaticHead:
						SetStaticHead(target);
						break;
						
					case CameraPositionType.CasterDynamicHead:
						SetDynamicHead(caster);
						break;
						
					case CameraPositionType.TargetDynamicHead:
						SetDynamicHead(target);
						break;

					case CameraPositionType.CasterStaticWithRotation:
						SetStaticTarget(caster, true);
						break;
				}
			}
			else
			{
				current.position = currentCamera.transform.position;
			}

			// if we want to scale camera relative instead of animation .... 

			if (caster != null && cd.prefabScaleIsTargetScale && cd.prefabRoot != null)
			{
				Vector3 scale = caster.transform.localScale;
				cd.prefabRoot.localScale = scale;
			}
		}

		/// <summary>
		/// Only these intro types can be skipped. Touch input is subscribed until the touch handler
		/// or a switch to Main removes it.
		/// </summary>
		public void AllowSkipIntro()
		{
			if (currentCameraType == CameraTypes.Intro_allies_02 || currentCameraType == CameraTypes.APVP_Intro_01 || currentCameraType == CameraTypes.APVP_Intro_Mayan_01)
			{
				introActive = true;
				EasyTouch.On_TouchDown += On_TouchDown;
			}
		}

		/// <summary>
		/// The first touch during a skippable intro jumps to Main using transition 2. The handler
		/// unsubscribes itself either way, so it fires only once.
		/// </summary>
		public void On_TouchDown(Gesture gesture)
		{
			if (currentCameraType != CameraTypes.Main)
			{
				SetActiveCamera(CameraTypes.Main, CameraTypes.NONE, null, null);

				// hardcoding to 2 here because it was the existing value. 
				triggerMainCamTransition(null, 2);
			}

			EasyTouch.On_TouchDown -= On_TouchDown;
			introActive = false;
		}

		/// <summary>
		/// Moves on to the follow-up camera recorded by SetActiveCamera, provided the current
		/// camera has a definition and a follow-up was given.
		/// </summary>
		public void OnInteractionFinished()
		{
			CameraDefinition cd = currentCamera.GetComponent<CameraDefinition>();

			if (cd != null && secondCameraType != CameraTypes.NONE)
			{
				SwitchToCamera(secondCameraType, CameraTypes.NONE);
			}
		}

		public void OnAgentMove()
		{
		}

		public void SetBlend(float blendValue)
		{
			Animator anim = currentCamera.transform.GetComponent<Animator>();

			if(anim != null)
			{
				anim.SetFloat(Language.Get("ANIM_CAM"), blendValue);
			}
		}

		/// <summary>
		/// Ends the current shot's animation and asks Update to return to Main on the next frame
		/// with the given transition. Victory cameras ignore this call. The target's slot is kept
		/// for triggerMainCamTransition.
		/// </summary>
		public void OnMainCameraReturn(int transition)
		{
			Animator camAnimator = currentCamera.transform.GetComponent<Animator>();
			Animator parentAnimator = currentCamera.transform.parent.GetComponent<Animator>();

			if (currentCameraType != CameraTypes.Victory_allies && currentCameraType != CameraTypes.Victory_enemies && currentCameraType != CameraTypes.Victory_tie)
			{
				if (currentCameraType != CameraTypes.Main)
				{
					if (parentAnimator != null)
					{
						parentAnimator.SetTrigger(Language.Get("END_CAM_TRIGGER"));
					}
				}

				if (currentCameraType == CameraTypes.Main)
				{
					if (camAnimator != null)
					{
						camAnimator.SetTrigger(Language.Get("MAIN_ANIM_TRIGGER"));
					}
				}

				returnToMainTransition = transition;
				returnToMainCamera = true;

				if (target)
				{
					mainCamTargetId = target.slotId;
				}
			}
		}

		public void OnSecondCamera(int transition)
		{
			SwitchToCamera(secondCameraType, CameraTypes.NONE);
		}

		/// <summary>
		/// Starts the push-in animation on the camera's parent, except during a replay. When a
		/// large or extra-large enemy is present, the main camera is also set to its alternate
		/// state.
		/// </summary>
		public void OnPushIn()
		{
			Animator parentAnimator = currentCamera.transform.parent.GetComponent<Animator>();

			if (parentAnimator != null && !customOffsetRequirements.IsAPVPReplayActive)
			{
				if (customOffsetRequirements.HasLargerThanNormalEnemy && currentCameraType == CameraTypes.Main)
				{
					parentAnimator.SetBool(Language.Get("MAIN_CAM_STATE"), true);
				}

				if (target != null)
				{
					parentAnimator.SetInteger(Language.Get("EVENT_TARGET_ID_NAME"), target.slotId);
				}

				parentAnimator.SetTrigger(Language.Get("PUSH_IN_TRIGGER"));
			}
		}

		/// <summary>
		/// Sets or clears one bit in every registered camera's culling mask. For example, layer 8
		/// is the bit 1&lt;&lt;8 = 256.
		/// </summary>
		public void SetAllCameraCullingLayers(int layer, bool enable)
		{
			foreach (KeyValuePair<CameraTypes, Camera> kvp in cameraTypes)
			{
				if (enable)
				{
					kvp.Value.cullingMask |= (1 << layer);
				}
				else
				{
					kvp.Value.cullingMask &= ~(1 << layer);
				}
			}
		}

		/// <summary>
		/// The device ratio is compared with the midpoint of 4:3 and 3:2, which is (1.3333+1.5)/2 ≈
		/// 1.4167. A 1024x768 screen (1.333) falls below it and gets fovAdjust_4x3, while 1920x1080
		/// (1.778) does not.
		/// </summary>
		private void Start()
		{
			// check aspectratio on scale; 
			deviceAspectRatio = ((float)Screen.width/(float)Screen.height);

			if (deviceAspectRatio < (kAspect_4_3 + kAspect_3_2) / 2f)
			{
				fovAdditiveByAspectRatio = fovAdjust_4x3;
			}

			if (currentCamera != null)
			{
				current.position = currentCamera.transform.position;
				current.rotation = currentCamera.transform.rotation;
				current.fieldOfView = currentCamera.fieldOfView + fovAdditiveByAspectRatio;
			}

			additive.position = Vector3.zero;
			additive.rotation = Quaternion.identity;
		}

		/// <summary>
		/// Checks the cases in a fixed priority: replay first, then extra slots, then enemy size.
		/// Large is checked before XLarge, so a non-replay battle with extra slots and both sizes
		/// gives LargeCharacterAndExtraSlots. Returns None when no case applies.
		/// </summary>
		private CameraBossOffsetHelper.OffsetTypes FindMainCameraOffsetType(CustomOffsetRequirements offsetRequirements)
		{
			CameraBossOffsetHelper.OffsetTypes result = CameraBossOffsetHelper.OffsetTypes.None;

			if (offsetRequirements.IsAPVPReplayActive)
			{
				// changing replay camera based on slider cases in CameraBossOffsetHelper
				if (offsetRequirements.HasLargerThanNormalEnemy)
				{
					result = CameraBossOffsetHelper.OffsetTypes.ReplayWithLargeCharacter;
				}
				else
				{
					result = CameraBossOffsetHelper.OffsetTypes.Replay;
				}
			}
			else if (offsetRequirements.HasExtraSlot)
			{
				if (offsetRequirements.HasLargeEnemy)
				{
					result = CameraBossOffsetHelper.OffsetTypes.LargeCharacterAndExtraSlots;
				}
				else if (offsetRequirements.HasXLargeEnemy)
				{
					result = CameraBossOffsetHelper.OffsetTypes.XLargeCharacterAndExtraSlots;
				}
				else
				{
					result = CameraBossOffsetHelper.OffsetTypes.ExtraSlots;
				}
			}
			else if (offsetRequirements.HasLargeEnemy)
			{
				result = CameraBossOffsetHelper.OffsetTypes.LargeCharacter;
			}
			else if (offsetRequirements.HasXLargeEnemy)
			{
				result = CameraBossOffsetHelper.OffsetTypes.XLargeCharacter;
			}

			return result;
		}

		/// <summary>
		/// Refreshes the flags before every offset choice. Extra slots are assumed for any dungeon
		/// or for APVP.
		/// </summary>
		private void PopulateMainCameraOffsetRequirements()
		{
			PopulateLargeEnemyOffsetRequirements(customOffsetRequirements);
			customOffsetRequirements.HasExtraSlot = ExtraSlotCheck() || APVPCheck();
			customOffsetRequirements.IsAPVPReplayActive = APVPReplayCheck();
		}

		/// <summary>
		/// Picks an offset type and a battle class, then lets the main and special offset helpers
		/// move the cameras and adjust fovValue by reference. With type None, both helpers are
		/// reset instead. If both exist, the special definition's field of view wins because it is
		/// assigned last. Only while Main is active does the result become the base field of view.
		/// </summary>
		public void ApplyMainCameraCustomOffsets()
		{
			PopulateMainCameraOffsetRequirements();
			
			CameraBossOffsetHelper.OffsetTypes type;

			if(!offsetOverride)
			{
				type = FindMainCameraOffsetType(customOffsetRequirements);
			}
			else
			{
				type = CameraBossOffsetHelper.OffsetTypes.Default;
			}

			float fovValue = mainCamDef.fieldOfView;

			if (type != CameraBossOffsetHelper.OffsetTypes.None )
			{
				CameraBossOffsetHelper.OffsetClasses offsetClass;

				// APVP takes priority over the dungeon kinds when choosing the class of offset
				// values.
				if (APVPCheck())
				{
					offsetClass = CameraBossOffsetHelper.OffsetClasses.PvP;
				}
				else if (IsRegularDungeon)
				{
					offsetClass = CameraBossOffsetHelper.OffsetClasses.BNW;
				} 
				else if(IsEventDungeon)
				{
					offsetClass = CameraBossOffsetHelper.OffsetClasses.LoL;
				}
				else
				{
					offsetClass = CameraBossOffsetHelper.OffsetClasses.Default;
				}
				
				if (mainCamLargeOffsetHelper != null)
				{
					mainCamLargeOffsetHelper.EnableCustomOffset(offsetClass, type, ref fovValue);
				}

				if(mainCamSpclLargeOffsetHelper != null)
				{
					mainCamSpclLargeOffsetHelper.EnableCustomOffset(offsetClass, type, ref fovValue);
				}
			}
			else
			{
				if (mainCamLargeOffsetHelper != null)
				{
					mainCamLargeOffsetHelper.ResetOffset();
					fovValue = mainCamDef.fieldOfView; 
				}
				
				if(mainCamSpclLargeOffsetHelper != null)
				{
					mainCamSpclLargeOffsetHelper.ResetOffset();
					fovValue = mainSpecialCamDef.fieldOfView;
				}
			}

			if (currentCameraType == CameraTypes.Main)
			{
				current.fieldOfView = fovValue + fovAdditiveByAspectRatio;
			}
		}

		/// <summary>
		/// Enemy-size and battle-mode flags consumed by FindMainCameraOffsetType, OnPushIn and
		/// TapPerfectPresentation.
		/// </summary>
		private class CustomOffsetRequirements
		{
			internal bool HasLargeEnemy;
			internal bool HasXLargeEnemy;
			internal bool HasExtraSlot;
			internal bool IsAPVPReplayActive;

			internal bool HasLargerThanNormalEnemy
			{
				get
				{
					return HasLargeEnemy || HasXLargeEnemy;
				}
			}
		}

		/// <summary>
		/// Scans every VisualPlayerAgent in the visual manager and skips other visual objects. It
		/// sets the Large or XLarge flag when a matching character is found, whichever side the
		/// agent is on.
		/// </summary>
		private void PopulateLargeEnemyOffsetRequirements(CustomOffsetRequirements requirements)
		{
			if(visualManager == null)
			{
				visualManager = GameplayServiceLocatorHelper.Get<VisualManager>();
			}
			
			for (int ii = 0; ii < visualManager.visualObjectList.Count; ii++)
			{
				VisualPlayerAgent agent = visualManager.visualObjectList[ii] as VisualPlayerAgent;
				
				if (agent == null)
				{
					continue;
				}

				if (agent.characterScriptableObject.characterSize == CharacterScriptableObject.Size.Large)
				{
					requirements.HasLargeEnemy = true;
				}
				else if (agent.characterScriptableObject.characterSize == CharacterScriptableObject.Size.XLarge)
				{
					requirements.HasXLargeEnemy = true;
				}
			}
		}

		private bool IsEventDungeon
		{
			get
			{
				BlackUnitySim blackUnitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
				bool result = blackUnitySim.IsEventDungeon();
				return result;
			}
		}

		private bool IsRegularDungeon
		{
			get
			{
				BlackUnitySim blackUnitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
				bool result = blackUnitySim.IsRegularDungeon();
				return result;
			}
		}

		private bool ExtraSlotCheck()
		{
			BlackUnitySim blackUnitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
			bool hasExtraSlot = blackUnitySim.IsEventDungeon() || blackUnitySim.IsRegularDungeon() ;

			return hasExtraSlot;
		}

		private bool APVPCheck()
		{
			BlackUnitySim blackUnitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
			bool result = blackUnitySim.IsAPVPEnabled;
			return result;
		}

		private bool APVPReplayCheck()
		{
			BlackUnitySim blackUnitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
			bool result = blackUnitySim.IsReplayActive;
			return result;
		}

		/// <summary>
		/// The character named by the OPHELIA_CHARACTER key gets a fixed 2.2 scale. Every other
		/// boss scales the camera's grandparent by its own x scale.
		/// </summary>
		public void SetBossIntroCamera(VisualPlayerAgent visualBoss)
		{
			if (visualBoss.characterScriptableObject.name == Language.Get("OPHELIA_CHARACTER"))
			{
				currentCamera.transform.parent.parent.localScale = new Vector3(2.2f, 2.2f, 2.2f);
			}
			else
			{
				float scale = visualBoss.transform.localScale.x;
				currentCamera.transform.parent.parent.localScale = new Vector3(scale, scale, scale);
			}
		}

		/// <summary>
		/// Main never counts down, so it always reports finished. Other cameras finish once their
		/// countdown reaches 0.
		/// </summary>
		public bool FinishedAnimating()
		{
			if (currentCameraType == CameraTypes.Main)
			{
				return true;
			}
			else
			{
				return countdownTimer <= 0;
			}
		}

		/// <summary>
		/// The extra-large variant is used when the target needs it and one was given. Only the
		/// regular path returns true; the extra-large path and a NONE type return false.
		/// </summary>
		public bool SwitchToCamera(CameraTypes cameraType, CameraTypes xlCameraType = CameraTypes.NONE)
		{
			if(target != null && target.RequiresXLAnimCamera && xlCameraType != CameraTypes.NONE)
			{
				SetActiveCamera(xlCameraType, CameraTypes.NONE, caster, target);
			}
			else if(cameraType != CameraTypes.NONE)
			{
				SetActiveCamera(cameraType, CameraTypes.NONE, caster, target);
				
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// With no animator given, it falls back to the Main camera's animator and returns quietly
		/// if there is none. The target slot is passed only when it is above 10, and it is cleared
		/// every time, so it applies to one transition only. Transitions of 10 and above also start
		/// the health-bar coroutine.
		/// </summary>
		public void triggerMainCamTransition(Animator animator, int transition = 0)
		{
			if (animator == null)
			{
				animator = cameraTypes[CameraTypes.Main].GetComponent<Animator>();
				
				if(animator == null) // no working on interaction camera
					return;
			}

			animator.SetInteger(Language.Get("WAVE_ANIM"), transition);

			animator.SetTrigger(Language.Get("TRANSITION_TRIGGER"));

			if (mainCamTargetId > 10)
			{
				animator.SetInteger(Language.Get("TRANSITION_ARG_NAME"), mainCamTargetId);
			}

			mainCamTargetId = 0;

			if (transition >= 10)
			{
				StartCoroutine(ToggleHealthBarsOnWaveTransitions(transition));
			}
		}

		/// <summary>
		/// Transition 10 hides the info bars and then waits one frame, and 11 hides them at once.
		/// Any other value, such as 20 from MainCamChestZoom, only waits a frame.
		/// </summary>
		public IEnumerator ToggleHealthBarsOnWaveTransitions(int transition)
		{
			if (visualManager == null)
			{
				visualManager = GameplayServiceLocatorHelper.Get<VisualManager>();
			}
			
			if (transition == 10)
			{
				visualManager.ToggleAllInfoBars(false);

				yield return null;
			}
			else if(transition == 11)
			{
				visualManager.ToggleAllInfoBars(false);
			}
			else
			{
				yield return null;
			}
		}

		/// <summary>
		/// Flashes the screen and sets the camera animator's return or idle state from whether the
		/// caster has moved from its origin. Outside replays it also fires the attack trigger and
		/// cancels a pending transition. The shake runs whenever an animator is present.
		/// </summary>
		public void TapPerfectPresentation()
		{
			GameplayScreen screen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
			
			if(screen != null)
			{
				screen.FlashScreen(true);
			}

			Animator anim = currentCamera.transform.GetComponent<Animator>();

			if (anim != null)
			{
				if (caster != null && caster.characterAnimator != null && caster.characterAnimator.movedFromOrigin)
				{
					anim.SetBool(Language.Get("RETURN_STATE_START"), true);
				}
				else
				{
					anim.SetBool(Language.Get("START_IDLE_STATE"), false);
				}

				if (!customOffsetRequirements.IsAPVPReplayActive)
				{
					anim.SetTrigger(Language.Get("ATTACK_CAM_TRIGGER"));
					anim.ResetTrigger(Language.Get("TRANSITION_TRIGGER"));
				}

				if(CameraShake.Instance != null)
					CameraShake.Instance.Activate(0.2f, 0.7f, Vector3.one, Vector3.zero, 8);
			}
		}

		/// <summary>
		/// Chest zoom is the main transition 20. The Main camera must be registered, otherwise the
		/// lookup throws.
		/// </summary>
		public void MainCamChestZoom()
		{
			Animator anim = cameraTypes[CameraTypes.Main].GetComponent<Animator>();
			triggerMainCamTransition(anim, 20);
		}

		/// <summary>
		/// Nothing runs until some cameras are registered and one is current. The anchor is
		/// positioned first, so a chain or return later in the same frame starts from an up-to-date
		/// pose.
		/// </summary>
		private void Update()
		{
			if (currentCamera != null && cameraTypes.Count > 0)
			{
				switch (targetType)
				{
                    case TargetTypes.WorldStatic:
                        Transform worldTarget = FindCameraTarget(currentCamera);

                        // Without a tagged anchor, the camera itself takes the base position.
                        if (worldTarget != null)
                        {
                            worldTarget.transform.position = current.position + additive.position;
                        }
                        else
                        {
                            currentCamera.transform.position = current.position + additive.position;
                        }
                        break;
						
                    case TargetTypes.RelativeStatic:
                        Transform staticTarget = FindCameraTarget(currentCamera);
                        // The relative modes assume an anchor exists and that the tracked agent or
                        // joint is still set.
                        staticTarget.transform.position = current.position + additive.position;
                        break;
						
				
					case TargetTypes.RelativeDynamic:
						Transform dynamicTarget = FindCameraTarget(currentCamera);
						dynamicTarget.transform.position = cameraTarget.transform.position + additive.position;
						break;

					case TargetTypes.RelativeDynamic_Yonly:
						Transform yOnlyTarget = FindCameraTarget(currentCamera);
						yOnlyTarget.transform.position = new Vector3(yOnlyTarget.transform.position.x, storedTargetJoint.position.y, yOnlyTarget.transform.position.z);
						break;
				}

				if (currentCameraType != CameraTypes.Main)
				{
					// Non-main cameras count down on the camera time keeper.
					countdownTimer -= GARLETOR.TimeKeeper.Camera.deltaTime;
					
					if (FinishedAnimating())
					{
						CameraDefinition cd = currentCamera.GetComponent<CameraDefinition>();

						// When the countdown ends there are three outcomes. A secondary camera
						// chains on, and its transition goes to that camera's own animator when
						// the value is non-zero. Failing that, a non-zero transition schedules a
						// return to Main. Otherwise the default case returns with transition 0.
						// The listed types stay on screen until something else switches them.
						if (cd != null && cd.secondaryCamera != null)
						{
							CameraDefinition nextCameraDefinition = cd.secondaryCamera.GetComponent<CameraDefinition>();

							if (nextCameraDefinition != null && nextCameraDefinition.cameraType != CameraTypes.NONE)
							{
								SetActiveCamera(nextCameraDefinition.cameraType, CameraTypes.NONE, caster, target);
								Animator a = nextCameraDefinition.GetComponent<Animator>();

								if (cd.secondaryCameraTransition != 0)
								{
									triggerMainCamTransition(a, cd.secondaryCameraTransition);
								}
							}
						}
						else if (cd != null && cd.secondaryCameraTransition != 0)
						{
							returnToMainCamera = true;
							returnToMainTransition = cd.secondaryCameraTransition;
						}
						else
						{
							switch (currentCameraType)
							{
							case CameraTypes.ActivationSpecial:
							case CameraTypes.Custom01:
							case CameraTypes.Custom02:
							case CameraTypes.Custom03:
							case CameraTypes.Custom04:
							case CameraTypes.Custom05:
							case CameraTypes.Custom06:
							case CameraTypes.Special_Buff_01:
							case CameraTypes.Special_Buff_02_Boss:
							case CameraTypes.Boss_Death_01:
							case CameraTypes.Special_Main:
								break;
							default:
								returnToMainCamera = true;
								returnToMainTransition = 0;
								break;
							}
						}
					}
					
					// The return switches to Main with no caster or target and then plays the
					// pending transition on the Main animator.
					if (returnToMainCamera)
					{
						returnToMainCamera = false;

						SetActiveCamera(CameraTypes.Main, CameraTypes.NONE, null, null);
						Animator a = cameraTypes[CameraTypes.Main].GetComponent<Animator>();
						triggerMainCamTransition(a, returnToMainTransition);
					}
				}
				else
				{
					// While Main is active, no agent is followed.
					cameraTarget = null;
				}
			}
		}


		/// <summary>
		/// Pose values handled as a unit: the base values (current) and the added offset
		/// (additive).
		/// </summary>
		public class ControlParameters
		{
			public Vector3 position;
			public Quaternion rotation;
			public float fieldOfView;
		}
	}
}

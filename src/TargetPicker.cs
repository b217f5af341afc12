/*
 * Tracks which ally and enemy agent each of two challenger slots has selected in battle, and
 * drives the selector, arrow and status visuals from touch input. Awake builds two selection
 * records, clones three selector prefabs under their holders, maps each enemy selector's affinity
 * switches and subscribes to touch down and up, while Enable and Disable add or remove the
 * long-tap and NGUI click handlers. A touch down stores a clickCandidate resolved from the touched
 * object, and the next touch up either leaves second-target mode or passes that candidate to
 * PickObject, which records the selection, inserts a sim command and moves the matching selector.
 * Every selection property reads and writes the record at CurrentChallengerId, so
 * SetCurrentPlayerChallenger decides whose selection is changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Lornetro;
using SlotType = Lornetro.SlotTypes;

using online.common.services.photon;
using common.x.tinyjson;

using UnityEngine;

public partial class TargetPicker: MonoBehaviour
{
    /// <summary>
    /// Parent for the ally selector, target arrows and selection-status indicators; outside
    /// autoplay its active state is copied onto targetEnemyHolder.
    /// </summary>
    public GameObject holder;
    public GameObject targetEnemyHolder;

    /// <summary>
    /// Index into selectedAgents, which Awake sizes to two, so only 0 and 1 are valid.
    /// </summary>
    private int _currentChallengerId = 0;

    /// <summary>
    /// Holds one challenger's ally, enemy and previous ally selection.
    /// </summary>
    public class SelectedAgents 
    {
        public VisualPlayerAgent SelectedAllyAgent { get; set; }
        public VisualPlayerAgent SelectedEnemyAgent { get; set; }
        /// <summary>
        /// Reset moves the ally selection here before clearing it.
        /// </summary>
        public VisualPlayerAgent previouslySelectedAgent { get; set; }
    }
    
    /// <summary>
    /// Indexed by CurrentChallengerId; the properties below throw a NullReferenceException if used
    /// before Awake creates it.
    /// </summary>
    public SelectedAgents[] selectedAgents;

    public GameplayInputManager InputManager { get; set; }
    public GameplayScreen GameplayScrn { get; set; }
    public BlackUnitySim unitySim { get; set; }

    public int CurrentChallengerId { get { return _currentChallengerId; } }
    
    public VisualPlayerAgent SelectedAllyAgent
    {
        get { return selectedAgents[CurrentChallengerId].SelectedAllyAgent; }
        set { selectedAgents[CurrentChallengerId].SelectedAllyAgent = value; }
    }

    public VisualPlayerAgent SelectedEnemyAgent
    {
        get { return selectedAgents[CurrentChallengerId].SelectedEnemyAgent; }
        set { selectedAgents[CurrentChallengerId].SelectedEnemyAgent = value; }
    }

    public VisualPlayerAgent previouslySelectedAgent
    {
        get { return selectedAgents[CurrentChallengerId].previouslySelectedAgent; }
        set { selectedAgents[CurrentChallengerId].previouslySelectedAgent = value; }
    }
    /// <summary>
    /// Changed only by Enable and Disable; touch down and up are ignored while false unless the sim
    /// is in autoplay.
    /// </summary>
    private bool isEnabled;

    /// <summary>
    /// When false, only showing is blocked: ShowTargetPickers(true) and ToggleSelectors(true, ...)
    /// return early, but hiding still works.
    /// </summary>
    public bool IsEnabledOverride { get; set; }

    /// <summary>
    /// While true, the next touch up either picks a second target or, if it is rejected, leaves the
    /// mode and restores the HUD.
    /// </summary>
    public bool secondTargetMode;
    
    /// <summary>
    /// After Awake these three fields hold the scene clones rather than the assigned prefabs.
    /// </summary>
    public GameObject selectedTargetAllyPrefab;
    public GameObject selectedTargetEnemyPrefab;
    public GameObject selectedXLTargetEnemyPrefab;

    public GameObject selectTargetArrowPrefab;

    public GameObject selectionStatusIndicatorOnPrefab;
    public GameObject selectionStatusIndicatorOffPrefab;
    
    private SelectorIndicator allyIndicator;
    private SelectorIndicator enemyIndicator;
    private SelectorIndicator xLEnemyIndicator;

    /// <summary>
    /// Filled by MakeTargetArrow and emptied, with each arrow destroyed, by ClearTargetArrows.
    /// </summary>
    private List <GameObject> targetArrowList;

    /// <summary>
    /// One on and one off indicator per agent, created lazily by PlaceSelectionIndicator and kept
    /// until ClearTargetSelectableList.
    /// </summary>
    private Dictionary<VisualPlayerAgent, GameObject> targetSelectionStatusOnByAgent;
    private Dictionary<VisualPlayerAgent, GameObject> targetSelectionStatusOffByAgent;

    /// <summary>
    /// Passed to EasyTouch.SetlongTapTime each time AddTouchEvent runs.
    /// </summary>
    [UnityEngine.SerializeField]
    private float longTapTime = 0.1f;

    public void Awake ()
    {
        // Two records, one for each challenger id 0 and 1.
        selectedAgents = new SelectedAgents[2];

        selectedAgents[0] = new SelectedAgents();
        selectedAgents[1] = new SelectedAgents();

        IsEnabledOverride = true;

        // The field is overwritten with the clone, so every later SetActive acts on the scene
        // instance.
        selectedTargetAllyPrefab = SetupTargetPrefabClone(selectedTargetAllyPrefab, holder);
        allyIndicator = selectedTargetAllyPrefab.GetComponent<SelectorIndicator>();

        selectedTargetEnemyPrefab = SetupTargetPrefabClone(selectedTargetEnemyPrefab, targetEnemyHolder);
        enemyIndicator = selectedTargetEnemyPrefab.GetComponent<SelectorIndicator>();

        selectedXLTargetEnemyPrefab = SetupTargetPrefabClone(selectedXLTargetEnemyPrefab, targetEnemyHolder);
        xLEnemyIndicator = selectedXLTargetEnemyPrefab.GetComponent<SelectorIndicator>();

        secondTargetMode = false;
        targetArrowList = new List<GameObject> ();

        targetSelectionStatusOnByAgent = new Dictionary<VisualPlayerAgent, GameObject>();
        targetSelectionStatusOffByAgent = new Dictionary<VisualPlayerAgent, GameObject>();

        // Built after cloning so the switches found are children of the scene instances.
        selectedEnemyAffinity = SetupEnemyAffinities(selectedTargetEnemyPrefab);
        selectedXLEnemyAffinity = SetupEnemyAffinities(selectedXLTargetEnemyPrefab);

        // Touch down and up stay subscribed for the component's whole life, unlike the long-tap
        // handlers, which depend on Enable.
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;

        // The enemy holder starts hidden until ShowTargetPickers configures it.
        targetEnemyHolder.SetActive(false);
    }

    /// <summary>
    /// Instantiates the prefab, parents it to holder and resets its local scale to one so it takes
    /// the holder's scale.
    /// </summary>
    private GameObject SetupTargetPrefabClone(GameObject targetPrefab, GameObject holder)
    {
        targetPrefab = (GameObject)GameObject.Instantiate(targetPrefab);
        targetPrefab.transform.parent = holder.transform;
        targetPrefab.transform.localScale = Vector3.one;
        return targetPrefab;
    }

    /// <summary>
    /// Scans all ObjectSwitch children, inactive ones included, and keys each by affinity according
    /// to which of three name fragments its name contains; the first matching test wins and
    /// unmatched switches are skipped, while two switches for the same affinity make Add throw
    /// ArgumentException.
    /// </summary>
    private Dictionary<SimAffinityStrength, ObjectSwitch> SetupEnemyAffinities(GameObject enemyTargetPrefab)
    {
        Dictionary<SimAffinityStrength, ObjectSwitch> dictionary = new Dictionary<SimAffinityStrength, ObjectSwitch>();

        ObjectSwitch[] swtches = enemyTargetPrefab.GetComponentsInChildren<ObjectSwitch>(true);
        for (int i = 0; i < swtches.Length; i++)
        {
            if (swtches[i].name.Contains(AuthenticatePhotonClientResponse.StopAllConnections("ἏἸἹ", 8029)))
            {
                dictionary.Add(SimAffinityStrength.Negative, swtches[i]);
            }
            else if (swtches[i].name.Contains(AuthenticatePhotonClientResponse.StopAllConnections("ᗮᗒᗛᗛᗘᗀ", 5559)))
            {
                dictionary.Add(SimAffinityStrength.Neutral, swtches[i]);
            }
            else if (swtches[i].name.Contains(AuthenticatePhotonClientResponse.StopAllConnections("ṨṝṊṊṁ", 7727)))
            {
                dictionary.Add(SimAffinityStrength.Positive, swtches[i]);
            }
        }

        return dictionary;
    }

    public void OnDestroy()
    {
        // Removing delegates that were never added is a no-op, so this is fine even if Enable
        // never ran.
        this.RemoveTouchEvent();
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    public void Enable()
    {
        // Prevents adding the long-tap and click handlers twice, which would fire them twice per
        // event.
        if (isEnabled)
            return;

        AddTouchEvent();

        isEnabled = true;
    }

    public void Disable()
    {
        // Unguarded, since removing the handlers again has no effect.
        RemoveTouchEvent();
        isEnabled = false;
    }

    public void SetCurrentPlayerChallenger(int currentChallengerId, BlackUnitySim unitySim)
    {
        // main and opponent player in online 1q1 match is not identified by playerchallenger.
        if (unitySim.GetOpponentPlayerChallenger().controlType != ControlType.Player)
        {
            // Against a non-player opponent any passed id collapses to 0, e.g.
            // SetCurrentPlayerChallenger(1, sim) stores 0.
            currentChallengerId = 0;
        }
        _currentChallengerId = currentChallengerId;
    }

    public void ShowTargetPickers(bool show)
    {
        if (show && !IsEnabledOverride)
            return;

        holder.SetActive(show);

        // Afterwards the enemy holder follows holder, unless autoplay keeps it visible.
        ConfigureAutoplayTargetPickers();
    }

    void ConfigureAutoplayTargetPickers()
    {
        if (unitySim.SimManager.ActiveState.IsAutoplay)
        {
            targetEnemyHolder.SetActive(true);
        }
        else
        {
            targetEnemyHolder.SetActive(holder.activeSelf);
        }
    }

    /// <summary>
    /// The ally selector follows display, but the enemy selectors ignore it: exactly one of them is
    /// activated, chosen by hasXLEnemy.
    /// </summary>
    public void ToggleSelectors(bool display = false, bool hasXLEnemy = false)
    {
        if (display && !IsEnabledOverride)
            return;

        selectedTargetAllyPrefab.SetActive(display);
        selectedTargetEnemyPrefab.SetActive(!hasXLEnemy);
        selectedXLTargetEnemyPrefab.SetActive(hasXLEnemy); 
    }

    /// <summary>
    /// Hides only the selectors currently tied to vpa; an agent selected as both ally and enemy
    /// hides all of them.
    /// </summary>
    public void HideSelector(VisualPlayerAgent vpa)
    {
        if (SelectedAllyAgent == vpa)
        {
            selectedTargetAllyPrefab.SetActive(false);
        }

        if (SelectedEnemyAgent == vpa)
        {
            selectedTargetEnemyPrefab.SetActive(false);
            selectedXLTargetEnemyPrefab.SetActive(false);
        }
    }

    /// <summary>
    /// Only the ally selection is cleared; the enemy selection is kept even though all three
    /// selectors are hidden.
    /// </summary>
    public void Reset()
    {
        previouslySelectedAgent = SelectedAllyAgent;
        SelectedAllyAgent = null;
        selectedTargetEnemyPrefab.SetActive(false);
        selectedXLTargetEnemyPrefab.SetActive(false);
        selectedTargetAllyPrefab.SetActive(false);
    }

    /// <summary>
    /// Each pass asks GetComponentInParent; failing that, it uses the SlotDefinition of the object
    /// first passed in, which was read once before the loop, mapping a SELECT_EDDIE slot to the
    /// player's Eddie agent and any other slot to its activeAgent, then moves to the parent. The
    /// loop stops once an agent is found or the root has been passed.
    /// </summary>
    private VisualPlayerAgent FindPlayerAgentInParent(GameObject go)
    {
        VisualPlayerAgent vpa = null;
        

        SlotDefinition sd = go.GetComponent<SlotDefinition>();
       
        while (vpa == null && go != null)
        {
            vpa = go.GetComponentInParent<VisualPlayerAgent>();
            if (vpa == null)
            {
                if (sd != null)
                {
                    if (sd.slotType == SlotType.SELECT_EDDIE)
                    {
                        vpa = unitySim.GetVisualAgent(unitySim.GetPlayerEddieAgent());
                    }
                    else if (sd.activeAgent != null)
                    {
                        vpa = sd.activeAgent as VisualPlayerAgent;
                    }
                }

                if (vpa == null)
                {
                    if (go.transform.parent != null)
                    {
                        go = go.transform.parent.gameObject;
                    }
                    else
                        go = null;
                }
            }
        }

        // An agent whose collider is disabled counts as not pickable, and one with no Collider
        // would throw here.
        if (vpa != null)
        {
            // spot light is active but collider is disable
            Collider collider = vpa.GetComponent<Collider>();
            if (!collider.enabled)
                return null;
        }

        return vpa;
    }

    public void On_TouchDown (Gesture gesture)
    {
        // Touches count when the picker is enabled or the sim is autoplaying.
        if (gesture.pickObject == null || (!isEnabled && !unitySim.IsAutoplay))
            return;

        // Touches on layer 18 are not resolved to an agent.
        if (gesture.pickObject.layer != 18)
        {
            clickCandidate = FindPlayerAgentInParent(gesture.pickObject);
        }
    }

    /// <summary>
    /// Any NGUI click stops loading on all three indicators.
    /// </summary>
    private void NGUIOnClick(GameObject go)
    {
        EndLongTap();
    }

    public void On_LongTapStart(Gesture gesture)
    {
        if (gesture.pickObject == null)
            return;

        // The loading coroutine, not this handler, decides whether the long press reaches the
        // screen.
        VisualPlayerAgent vpa = FindPlayerAgentInParent(gesture.pickObject);

        if (vpa != null)
        {
            StartCoroutine(DisplayLoadingCoroutine(vpa));
        }
    }

    bool IsAllyAgent(VisualPlayerAgent vpa)
    {
        // An agent is an ally when its faction equals the current challenger's faction.
        return vpa.GetSimObject().faction == unitySim.GetPlayerChallenger(CurrentChallengerId).faction;
    }

    /// <summary>
    /// Chooses the ally indicator or, for an enemy, the XL or normal one while activating only the
    /// matching selector; it then waits one frame at a time until the indicator completes or is
    /// cancelled, and only completion triggers the screen's long-press action. EndLongTap calls
    /// StopLoading on every indicator.
    /// </summary>
    IEnumerator DisplayLoadingCoroutine(VisualPlayerAgent vpa)
    {
        if (vpa != null)
        {
            SelectorIndicator selectorIndicator;

            if (IsAllyAgent(vpa))
            {
                selectorIndicator = this.allyIndicator;
            }
            else
            {
                selectorIndicator = vpa.RequiresXLAnimCamera ? xLEnemyIndicator : enemyIndicator;
                xLEnemyIndicator.gameObject.SetActive(vpa.RequiresXLAnimCamera);
                enemyIndicator.gameObject.SetActive(!vpa.RequiresXLAnimCamera);
            }

            selectorIndicator.StartLoading();


            while (!selectorIndicator.IsComplete && !selectorIndicator.CancelledLoading)
            {
                yield return null;
            }

            if (selectorIndicator.IsComplete)
                GameplayScrn.TriggerLongPressVisualAgent(vpa);
        }
    }

    void PlaceVisualsAtTarget(GameObject visual, VisualPlayerAgent agent)
    {
        // Without a slot transform the visual stays where it is, but the affinity refresh below
        // still runs.
        if (agent.slotTransform != null)
        {
            visual.transform.position = agent.slotTransform.position;
            visual.transform.rotation = agent.slotTransform.rotation;
        }
        
        RefreshAffinityVisuals();
    }

    /// <summary>
    /// Does nothing unless both an ally and an enemy are selected; otherwise it picks the XL or
    /// normal switch map from the enemy's flag and activates only the switch whose key equals the
    /// computed affinity, so if none matches all are turned off.
    /// </summary>
    public void RefreshAffinityVisuals()
    {
        if (SelectedAllyAgent != null && SelectedEnemyAgent != null)
        {
            Dictionary<SimAffinityStrength, ObjectSwitch> affinityDictionary = SelectedEnemyAgent.RequiresXLAnimCamera ? selectedXLEnemyAffinity : selectedEnemyAffinity;

            SimAffinityStrength affinity = SimBaseStatUtils.GetAffinity(SelectedAllyAgent.GetSimObject(), SelectedEnemyAgent.GetSimObject());
            foreach (KeyValuePair<SimAffinityStrength, ObjectSwitch> kvp in affinityDictionary)
            {
                kvp.Value.gameObject.SetActive(kvp.Key == affinity);
            }
        }
    }

    public void On_LongTapEnd(Gesture gesture)
    {
        EndLongTap();
    }

    /// <summary>
    /// Stops all three indicators regardless of which one started loading.
    /// </summary>
    private void EndLongTap()
    {
        enemyIndicator.StopLoading();
        xLEnemyIndicator.StopLoading();
        allyIndicator.StopLoading();
    }

    /// <summary>
    /// Set on touch down and read on touch up; it is not cleared after use.
    /// </summary>
    private VisualPlayerAgent clickCandidate;

    public void On_TouchUp (Gesture gesture)
    {
        // A release counts as a swipe when the squared frame speed exceeds 2 and the total travel
        // exceeds a tenth of the screen width; e.g. a delta of (3,0) over 0.5 s gives speed (6,0),
        // squared 36, and on a 1080-wide screen the travel must exceed 108 pixels. A zero
        // deltaTime skips the check, avoiding a division by zero.
        bool swipeOut = false;    // Avoid swipe out in button
        float speed = 0;
        if (gesture.deltaTime > 0)
        {
            speed = (gesture.deltaPosition / gesture.deltaTime).SqrMagnitude();
            const float sqrMagnitude = 4.0f / 2.0f;
            if (speed > sqrMagnitude)
            {
                const float moveRatio = 0.1f;
                int sqrMoveDis = (int)(Screen.width * moveRatio);
                float distance = Vector3.Distance(gesture.startPosition, gesture.position);
                if (distance > sqrMoveDis)
                    swipeOut = true;
            }
        }

        // Touches held longer than two seconds are not treated as clicks.
        const float actionDuration = 2.0f;

        // Any rejected release during second-target mode ends that mode, clears the ignore list,
        // restores the gameplay screen and action button, and removes the arrows.
        if (clickCandidate == null || swipeOut || gesture.actionTime > actionDuration || gesture.pickObject == null || (!isEnabled && !unitySim.IsAutoplay))
        {
            if (secondTargetMode)
            {
                this.secondTargetMode = false;

                ignoreIdList.Clear();

                GameplayScrn.ToggleScreenGamePlay(true);
                GameplayScrn.BattleHud.SetActionButtonState(true);

                ClearTargetArrows();
            }
            return;
        }

        #region new code
        bool isAlly = IsAllyAgent(clickCandidate);

        SimPlayerAgent psa = clickCandidate.simObject;
        // Picks when the agent has its turn, or when secondTargetMode equals isAlly: in normal
        // mode an enemy (false, false) is picked even without a turn and an ally without a turn is
        // ignored, while in second-target mode an ally is picked.
        if (psa != null && (psa.HasTurn() || !(secondTargetMode ^ isAlly)))
        {
            PickObject(clickCandidate, isAlly, true);
        }
        #endregion

    }

    /// <summary>
    /// Called only from Enable, which guards against repeat subscription.
    /// </summary>
    private void AddTouchEvent()
    {
        EasyTouch.On_LongTapStart += On_LongTapStart;
        EasyTouch.On_LongTapEnd += On_LongTapEnd;

        UICamera.onClick += NGUIOnClick;

        EasyTouch.SetlongTapTime(longTapTime);
    }

    private void RemoveTouchEvent()
    {
        EasyTouch.On_LongTapStart -= On_LongTapStart;
        EasyTouch.On_LongTapEnd -= On_LongTapEnd;

        UICamera.onClick -= NGUIOnClick;
    }

    /// <summary>
    /// Falls back to the current challenger's Eddie agent, else to the first living character of
    /// its faction; the [0] index throws if that list is empty.
    /// </summary>
    public VisualPlayerAgent GetSelectedAllyVisualAgent()
    {
        if (SelectedAllyAgent == null)
        {
            SimPlayerChallenger playerChallenger = unitySim.GetPlayerChallenger(CurrentChallengerId);
            VisualPlayerAgent visualPlayerAgent = unitySim.GetVisualAgent(playerChallenger.GetEddieAgent());
            if (visualPlayerAgent != null)
            {
                return visualPlayerAgent;
            }
            return unitySim.GetVisualAgent(unitySim.SimManager.GetLivingCharactersOfFaction(playerChallenger.faction)[0]);
        }
        return SelectedAllyAgent;
    }
    
    public VisualPlayerAgent GetSelectedEnemyVisualAgent()
    {
        return SelectedEnemyAgent;
    }

    public void PickObject(VisualPlayerAgent targetAgent, bool isLocalPlayerAgent, bool manualPick = false)
    {
        // An automatic enemy pick while a living enemy is already selected keeps that selection
        // and only re-places a selector on it, sized by the new target's XL flag.
        if (!manualPick && 
            !isLocalPlayerAgent && 
            SelectedEnemyAgent != null && 
            SelectedEnemyAgent.GetSimObject().isAlive)
        {
            PlaceVisualsAtTarget(targetAgent.RequiresXLAnimCamera ? selectedXLTargetEnemyPrefab : selectedTargetEnemyPrefab, SelectedEnemyAgent);
            return;
        }

        if (targetAgent == null || !targetAgent.GetSimObject().isAlive)
            return;

        // In second-target mode no selection changes: an id found in ignoreIdList is refused and
        // the mode stays on, while any other id ends the mode, clears the list and sends the
        // second-target command.
        if (secondTargetMode)
        {
            bool idFound = true;
            if (ignoreIdList != null)
            {
                for (int i = 0; i < ignoreIdList.Count; ++i)
                {
                    if (ignoreIdList[i] == targetAgent.simObject.GetObjectId())
                    {
                        idFound = false;
                        break;
                    }
                }
            }

            if (idFound)
            {
                this.secondTargetMode = false;

                ignoreIdList.Clear();

                InputManager.InsertSecondTargetActionCommand(targetAgent.GetSimObject().GetObjectId());
            }
            return;
        }

        // Records the ally for the current challenger, sends the select-target command, refreshes
        // visuals and moves the ally selector; audio plays only for manual picks, and a tutorial
        // event is sent with an empty argument.
        if (isLocalPlayerAgent)
        {
            targetAgent.isCurrentPlayer = isLocalPlayerAgent;
            SelectedAllyAgent = targetAgent;
            unitySim.InsertCommand(new SimCommandAutoplaySelectTarget(targetAgent.simObject.GetObjectId()));

            GameplayScrn.UpdateAgentVisualComponents(targetAgent);
            PlaceVisualsAtTarget(selectedTargetAllyPrefab, targetAgent);

            if (OnPickAllyAudio!= null && manualPick)
            {
                OnPickAllyAudio.TriggerAudio ();
            }

            BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(AuthenticatePhotonClientResponse.StopAllConnections("\u2006\u200B\u200B„‘—\u2002\u200B\u2002\u2004–\u2002\u2003‘—‐\u200E–\u2004\u200F\u2002\u2003", 8263), string.Empty);
        }
        else
        {
            targetAgent.isCurrentPlayer = isLocalPlayerAgent;
            SelectedEnemyAgent = targetAgent;
            unitySim.InsertCommand(new SimCommandAutoplaySelectTarget(targetAgent.simObject.GetObjectId()));

            GameplayScrn.UpdateAgentVisualComponents(targetAgent);
            if (OnPickEnemyAudio != null && manualPick)
            {
                OnPickEnemyAudio.TriggerAudio();
            }
            // The selector is placed before activation so exactly one enemy selector, matching the
            // XL flag, ends up visible at the target.
            PlaceVisualsAtTarget(targetAgent.RequiresXLAnimCamera ? selectedXLTargetEnemyPrefab : selectedTargetEnemyPrefab, targetAgent);

            selectedXLTargetEnemyPrefab.SetActive(targetAgent.RequiresXLAnimCamera);
            selectedTargetEnemyPrefab.SetActive(!targetAgent.RequiresXLAnimCamera);
        }
    }

    public PlayAudioSource OnPickAllyAudio;
    public PlayAudioSource OnPickEnemyAudio;

    /// <summary>
    /// Destroys every arrow, empties the list and hides the select-a-target label.
    /// </summary>
    public void ClearTargetArrows()
    {
        foreach (GameObject arrow in targetArrowList)
        {
            GameObject.Destroy(arrow);
        }
        targetArrowList.Clear();
        GameplayScrn.BattleHud.HideSelectATargetLabel(false);
    }

    /// <summary>
    /// Does nothing without an arrow prefab; if placement throws, a report with the login user id,
    /// screen stack names and arrow and parent details is sent, and the arrow is still kept and the
    /// label still shown.
    /// </summary>
    public void MakeTargetArrow (VisualPlayerAgent arrowParent)
    {
        if (selectTargetArrowPrefab != null)
        {
            GameObject arrowObject = (GameObject)GameObject.Instantiate(selectTargetArrowPrefab);

            try
            {

                arrowObject.transform.parent = holder.transform;
                arrowObject.transform.localScale = Vector3.one;
                arrowObject.transform.position = arrowParent.slotTransform.position;
            }
            catch (Exception e)
            {
                StringBuilder infoStr = new StringBuilder(AuthenticatePhotonClientResponse.StopAllConnections("♳♽♛♍♚♡♌☈☒☈", 9768));
                infoStr.Append(BlackcombOnlineManager.Instance.LoginUserId).Append(AuthenticatePhotonClientResponse.StopAllConnections("ឺះ", 6119)).Append(AuthenticatePhotonClientResponse.StopAllConnections("∡≰≸≈≙≎≎≅∋≘≟≊≈≀≶∑∋", 8747));

                // Appends every open screen's type name followed by a separator.
                foreach (UIScreen screen in ScreenManager.Instance.GetScreenStack())
                    infoStr.Append(screen.GetType().Name).Append(AuthenticatePhotonClientResponse.StopAllConnections("⏜", 9200));

                if (arrowObject == null)
                {
                    infoStr.Append(AuthenticatePhotonClientResponse.StopAllConnections("☠♫♘♘♅♝☊♥♈♀♏♉♞☊♃♙☊♤♿♦♦☋☋", 9770));
                }
                else
                {
                    infoStr.AppendFormat(AuthenticatePhotonClientResponse.StopAllConnections("ᡆ᠗᠘ᠭᠾᠫᠩᠸ\u181Cᠥᠯᠧᠩᠾᡡ\u180Dᠾᠾᠣᠻᡬ᠃ᠮᠦᠩᠯᠸ᠑ᡶᡆ᠘ᠾᠭᠢᠿᠪᠣᠾᠡᡶᡬᠷ\u187Cᠱᡆ᠘ᠾᠭᠢᠿᠪᠣᠾᠡᡢᠼᠣᠿᠥᠸᠥᠣᠢᡶᡬᠷ\u187Dᠱ", 6220), arrowObject.transform, arrowObject.transform.position);
                }

                if (arrowParent == null)
                {
                    infoStr.Append(AuthenticatePhotonClientResponse.StopAllConnections("⌨⍣⍐⍐⍍⍕⌂⍶⍃⍐⍅⍇⍖⌂⍋⍑⌂⍬⍷⍮⍮⌃⌃", 8994));
                }
                else
                {
                    // The parent's sim object is serialized as JSON without type hints.
                    infoStr.AppendFormat(AuthenticatePhotonClientResponse.StopAllConnections("⋉⊘⊂⊱⊱⊬⊴⋣⊓⊢⊱⊦⊭⊷⋣⊐⊪⊮⊌⊡⊩⊦⊠⊷⊞⋹⋣⊸⋳⊾", 8899), JSON.Dump(arrowParent.simObject, EncodeOptions.NoTypeHints));

                    if (arrowParent.slotTransform != null)
                    {
                        infoStr.AppendFormat(AuthenticatePhotonClientResponse.StopAllConnections("ᾭᾢᾗᾄᾑᾓᾂᾦᾟᾕᾝᾓᾄΊᾷᾄᾄᾙᾁᾦᾗᾄᾓᾘᾂᾫῌῼᾥᾚᾙᾂᾢᾄᾗᾘᾅᾐᾙᾄᾛῌῖᾍῆᾋῼῖᾥᾚᾙᾂᾢᾄᾗᾘᾅᾐᾙᾄᾛῘᾆᾙᾅᾟᾂᾟᾙᾘῌῖᾍῇᾋ", 8182), arrowParent.slotTransform, arrowParent.slotTransform.position);
                    }
                }
                // Reports the collected details with severity 4, then logs the exception message.
                TalviNia.ExceptionMonitor.Report(infoStr.ToString(), 4);
                GARLETORDebug.LogError(AuthenticatePhotonClientResponse.StopAllConnections("☷☂☑☄☆☗☳☊☀☈☆☑♍♖♓♒♙♃", 9827) + e.Message);
            }
            targetArrowList.Add(arrowObject);
            GameplayScrn.BattleHud.ShowSelectATargetLabel();
        }
    }    

    /// <summary>
    /// Creates at most one indicator per agent per map, placed at the agent's slot; a null prefab
    /// adds no entry.
    /// </summary>
    private void PlaceSelectionIndicator(VisualPlayerAgent target, GameObject selectionprefab, Dictionary<VisualPlayerAgent, GameObject> targetSelectionDictionary)
    {
        if (!targetSelectionDictionary.ContainsKey(target) && (selectionprefab != null))
        {
            GameObject selectIndicatorObject = (GameObject)GameObject.Instantiate(selectionprefab);

            selectIndicatorObject.transform.parent = holder.transform;
            selectIndicatorObject.transform.localScale = Vector3.one;
            selectIndicatorObject.transform.position = target.slotTransform.position;

            targetSelectionDictionary.Add(target, selectIndicatorObject);
        }
    }

    /// <summary>
    /// Only agents with a slot, a sim object and some player control get indicators; enabling shows
    /// the on indicator and the pickers, while disabling shows the off indicator but leaves the
    /// pickers as they are.
    /// </summary>
    public void MakeTargetSelectable(VisualPlayerAgent target, bool enable)
    {
        if (target != null && target.slotTransform != null && target.GetSimObject() != null && target.GetSimObject().IsAnyPlayerControl())
        {
            PlaceSelectionIndicator(target, selectionStatusIndicatorOnPrefab, targetSelectionStatusOnByAgent);
            PlaceSelectionIndicator(target, selectionStatusIndicatorOffPrefab, targetSelectionStatusOffByAgent);

            targetSelectionStatusOnByAgent[target].SetActive(enable);
            targetSelectionStatusOffByAgent[target].SetActive(!enable);

            if (enable)
            {
                ShowTargetPickers(true);
            }
        }
    }

    /// <summary>
    /// Destroys and forgets every indicator in both maps, so the next MakeTargetSelectable call
    /// recreates them.
    /// </summary>
    public void ClearTargetSelectableList()
    {
        foreach (KeyValuePair<VisualPlayerAgent, GameObject> pair in targetSelectionStatusOnByAgent)
        {
            GameObject.Destroy(pair.Value);
        }

        targetSelectionStatusOnByAgent.Clear();

        foreach (KeyValuePair<VisualPlayerAgent, GameObject> pair in targetSelectionStatusOffByAgent)
        {
            GameObject.Destroy(pair.Value);
        }

        targetSelectionStatusOffByAgent.Clear();
    }

    /// <summary>
    /// Ids PickObject refuses while in second-target mode; cleared whenever that mode ends.
    /// </summary>
    private List<int> ignoreIdList = new List<int>(1);

    /// <summary>
    /// Duplicates are allowed, and a null list is recreated before adding.
    /// </summary>
    public void AddIdToIgnoreList(int ignoreId)
    {
        if (ignoreIdList == null)
            ignoreIdList = new List<int>();

        ignoreIdList.Add(ignoreId);
    }
}

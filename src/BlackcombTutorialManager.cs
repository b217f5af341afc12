/*
 * Behaviour-tree leaf nodes that hold a tutorial step until a condition is met: a pushed agent or
 * generic event, a pushed app state, a click on a GameObject named in the blackboard, the end of a
 * cutscene, the daily rewards flow, a given top screen, or a tap. The event, app-state and tap
 * nodes poll string entries on the tree's blackboard that other code writes, and clear them on a
 * match so a stale value cannot satisfy a later node. Each Tick returns STATE_RUNNING while
 * waiting and STATE_COMPLETE or STATE_FAILED when done. The analytics nodes report entry while
 * ticking and completion before most of their finishes.
 */
using System;
using Lornetro;
using UnityEngine;
using DG.Tweening;
using TalviNia.Analytics;
using TalviNia;
using online.common.services.photon;

public partial class TutorialWaitForAgentEventNode : TutorialAnalyticsNode
{
    /// <summary>
    /// Compared with the first number of the pushed parameter when target is UseAgentId.
    /// </summary>
    public int agendId;
    /// <summary>
    /// Compared with the character definition id of the sim agent found by the parameter's first
    /// number when target is UseAgentDefId.
    /// </summary>
    public int agentDefId;
    public int eventId;
    public const string actionInvokeEventName = "ACTION_INVOKE";
    public const string effectInvokeEventName = "EFFECT_INVOKE";
    /// <summary>
    /// Blackboard slot holding the pushed event name; emptied when this node matches.
    /// </summary>
    public BTree.BlackboardKey m_PushedEventKey
        = new BTree.BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.ABA8D8E33FA052014CCB28C5B327C3DC.379", 5946));
    /// <summary>
    /// Blackboard slot holding the pushed parameter, which IsEventMatching expects as two integers
    /// joined by a separator.
    /// </summary>
    public BTree.BlackboardKey m_PushedEventParamenterKey
        = new BTree.BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.DFDB2D8C17A4C6CEA4A17DB8628B9008.441", 6254));

    public override BTree.BehaviourTree.STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
            UnityEngine.Debug.Log("$$$ --- TutorialWaitForEventNode waiting for agent event "
                + m_PushedEventKey.key + ": evenId(" + eventId + ")  " + Time.time);
        }
        AnalyticsOnEnterNode();

        string checkString = string.Empty;

        // EffectInvoke gets its own expected event name; every other eventType, ActionInvoke
        // included, gets the default one.
        switch(eventType)
        {
        case EventType.EffectInvoke:
            checkString = AuthenticatePhotonClientResponse.StopAllConnections("k.7845E713C2687D2FE533F621C3CAFBE3.425", 7524);
            break;
        default:
            checkString = AuthenticatePhotonClientResponse.StopAllConnections("k.A69DA3BC90463CFFF2781354FF269039.417", 7309);
            break;
        }

        // If the expected name comes back empty there is nothing to wait for, so the node
        // completes at once.
        if (string.IsNullOrEmpty(checkString))
        {
            AnalyticsOnCompleteNode();
            return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
        }

        string pushedEvent = behaviourTree.GetBlackboardValue<string>(m_PushedEventKey);
        // The comparison ignores case; a different pending event is left untouched and the node
        // keeps waiting.
        if (string.IsNullOrEmpty(pushedEvent) || string.Equals(pushedEvent, checkString, StringComparison.InvariantCultureIgnoreCase) == false)
        {
            return BTree.BehaviourTree.STATUS.STATE_RUNNING;
        }

        string pushedEventParameter = behaviourTree.GetBlackboardValue<string>(m_PushedEventParamenterKey);
        // A matching event name with an empty parameter fails the node and leaves both blackboard
        // entries in place.
        if (string.IsNullOrEmpty(pushedEventParameter))
        {
            UnityEngine.Debug.LogError("--- TutorialWaitForEventNode wait for agent event, but parameter is null");
            AnalyticsOnCompleteNode();
            return BTree.BehaviourTree.STATUS.STATE_FAILED;
        }

        // Only on a full match are both entries emptied; on a mismatch they stay, so the same
        // event is checked again on every tick until something overwrites it.
        if (IsEventMatching(pushedEventParameter))
        {
            behaviourTree.SetBlackboardEntry(m_PushedEventKey, string.Empty);
            behaviourTree.SetBlackboardEntry(m_PushedEventParamenterKey, string.Empty);
            AnalyticsOnCompleteNode();
            return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
        }
        return BTree.BehaviourTree.STATUS.STATE_RUNNING;
    }
    private bool IsEventMatching(string eventParameter)
    {
        // Splits on the first character of the separator string and needs exactly two parts; for a
        // parameter with parts 7 and 2, actionId is 7 and tempEventId is 2, which matches when
        // agendId is 7 and eventId is 2 under UseAgentId.
        string[] args = eventParameter.Split(AuthenticatePhotonClientResponse.StopAllConnections("k.4D049D61C341D3386D9A8A789A828520.513", 9595)[0]);
        if (args.Length != 2)
        {
            return false;
        }

        // A part that is not an integer makes int.Parse throw a FormatException rather than return
        // false.
        int actionId = int.Parse(args[0]);
        int tempEventId = int.Parse(args[1]);
        switch (eventType)
        {
        case EventType.ActionInvoke:
        case EventType.EffectInvoke:
            switch (target)
            {
            case Target.UseAgentId:
                return actionId == agendId && tempEventId == eventId;
            case Target.UseAgentDefId:
                // The first number is used as a sim agent id; when no agent is found the method
                // falls through to false.
                var agent = ServiceLocator.Get<BlackUnitySim>().GetSimAgent(actionId);
                if (agent != null)
                {
                    return agent.primaryCharacterDefinition.id == agentDefId && tempEventId == eventId;
                }
                break;
            }
            break;
        }

        // Any eventType or target not handled above counts as no match.
        return false;
    }
}
public class TutorialWaitForAppStateNode : TutorialAnalyticsNode
{
    public string appState; // black screen name here
    public BTree.BlackboardKey m_PushedAppStateKey
        = new BTree.BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.A2283F2F37AC46D2EA70C7B6465549E1.398", 6319));

    public override BTree.BehaviourTree.STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
            UnityEngine.Debug.Log("$$$ --- TutorialWaitForEventNode waiting for app state to be " + appState + "   " + Time.time);
        }
        AnalyticsOnEnterNode();

        // An empty slot means no state has been pushed yet, so even the special case below waits
        // for a first state.
        string currState = behaviourTree.GetBlackboardValue<string>(m_PushedAppStateKey);
        if (string.IsNullOrEmpty(currState))
        {
            return BTree.BehaviourTree.STATUS.STATE_RUNNING;
        }

        // When appState equals this fixed string, any non-empty pushed state completes the node,
        // and the slot is not cleared.
        if (string.Equals(appState, AuthenticatePhotonClientResponse.StopAllConnections("k.B9C7EDFDDE0316521A801AEBAF75A4E7.253", 7019), StringComparison.InvariantCultureIgnoreCase))
        {
            UnityEngine.Debug.Log("--- TutorialWaitForAppStateNode .appState is [EMPTY] ; Backward Compatable return STATE_COMPLETE");
            AnalyticsOnCompleteNode();
            return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
        }

        // Case-insensitive match; the slot is emptied so the same state cannot complete a later
        // node.
        if (string.Equals(currState, appState, StringComparison.InvariantCultureIgnoreCase))
        {
            // clear blackboard
            behaviourTree.SetBlackboardEntry(m_PushedAppStateKey, string.Empty);
            AnalyticsOnCompleteNode();
            return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
        }
        return BTree.BehaviourTree.STATUS.STATE_RUNNING;
    }
}
public class TutorialWaitForClickNode : TutorialAnalyticsNode
{
    public BTree.BlackboardKey m_TargetGameObject
        = new BTree.BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.A934E9DAED98AA75734729FCA409F196.359", 5188));

    /// <summary>
    /// Guards the UICamera.onClick subscription so it is added once per wait, not on every tick.
    /// </summary>
    private bool isRegistered = false;
    private GameObject go;
    /// <summary>
    /// Set by OnClickHandler; read and reset on the next Tick.
    /// </summary>
    private bool didClick = false;

    public override BTree.BehaviourTree.STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        AnalyticsOnEnterNode();

        if (isRegistered == false)
        {
            // The target is resolved only when registering; later ticks use the cached object.
            go = behaviourTree.GetBlackboardValue<object>(m_TargetGameObject) as GameObject;

            if (BlackcombTutorialManager.isVerbose)
            {
                Debug.Log("--- waiting for gameobject " + (go == null ? "NULL" : go.name) + " to be clicked");
            }
            // A missing target completes rather than fails, so the tutorial is not blocked.
            if (go == null)
            {
                UnityEngine.Debug.LogError("TutorialWaitForClickNode gameobject is NULL; BlackBoardKey=" + m_TargetGameObject.key);
                AnalyticsOnCompleteNode();
                return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
            }
            UICamera.onClick += OnClickHandler;
            isRegistered = true;
        }

        // Removes the handler again and resets both flags so the node can wait for a click again
        // if ticked anew.
        if (didClick)
        {
            UICamera.onClick -= OnClickHandler;
            didClick = false;
            isRegistered = false;
            AnalyticsOnCompleteNode();
            return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
        }

        if (BlackcombTutorialManager.isVerbose)
        {
            UnityEngine.Debug.Log("--- waiting for click");
        }

        return BTree.BehaviourTree.STATUS.STATE_RUNNING;
    }

    /// <summary>
    /// Runs on every UICamera click while subscribed, and unsubscribes itself on the first click on
    /// the target.
    /// </summary>
    void OnClickHandler(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // Walks from the clicked object up through its parents, so a click on any child of the
        // target counts; clicking a label inside a target button reaches the button on the second
        // step.
        for (var transform = go.transform; transform != null; transform = transform.parent)
        {
            if (transform.gameObject == this.go)
            {
                didClick = true;
                UICamera.onClick -= OnClickHandler;
                return;
            }
        }
    }
}
public class TutorialWaitForCutSceneNode : TutorialAnalyticsNode
{
    /// <summary>
    /// When false, a missing cutscene manager keeps the node running indefinitely.
    /// </summary>
    public bool completeIfCutSceneNotFound = false; // in case waiting for narration fadeout, set this to true

    public override BTree.BehaviourTree.STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
            UnityEngine.Debug.Log("$$$ --- TutorialWaitForNarrationNode waiting for cutscene to finish playing   " + Time.time);
        }
        AnalyticsOnEnterNode();

        CutSceneManager cutsceneManager = null;
        // The manager is fetched only if registered, so its absence is handled below instead of by
        // the service locator.
        if (BlackcombServiceLocator.IsRegistered<CutSceneManager>())
        {
            cutsceneManager = BlackcombServiceLocator.Get<CutSceneManager>();
        }

        if (cutsceneManager == null)
        {
            if (completeIfCutSceneNotFound)
            {
                AnalyticsOnCompleteNode();
                return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
            }
            return BTree.BehaviourTree.STATUS.STATE_RUNNING;
        }

        // Waits while the manager is still processing; once it stops, the node completes.
        if (cutsceneManager.IsProcessing)
        {
            return BTree.BehaviourTree.STATUS.STATE_RUNNING;
        }
        AnalyticsOnCompleteNode();
        return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
    }
}
public class TutorialWaitForDailyRewardsNode : TutorialAnalyticsNode
{
    public override BTree.BehaviourTree.STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
            Debug.Log("--- TutorialWaitForDailyRewardsNode    " + Time.time);
        }

        // skip wait for daily rewards for advance players
        ILeanplumVariable var = Singleton<LeanplumManager>.Instance.GetVariable(AuthenticatePhotonClientResponse.StopAllConnections("k.3C0D53ADC3C16A7B.361", 7931));
        // A remote variable with a matching value skips the wait entirely, without any analytics
        // calls.
        if (var != null && (var.valueString == AuthenticatePhotonClientResponse.StopAllConnections("k.AC03E0C843FE299B73983A61C9E95BCF.306", 8715)))
        {
            return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
        }

        // Fetched without a registration check, unlike the cutscene node.
        var dailyMgr = BlackcombServiceLocator.Get<BlackcombDailyRewardsManager>();
        // While the rewards response is pending the node runs without reporting entry to
        // analytics.
        if (dailyMgr.IsWaitingForResponse)
        {
            return BTree.BehaviourTree.STATUS.STATE_RUNNING;
        }
        AnalyticsOnEnterNode();

        UIScreen screen = ScreenManager.Instance.GetTopScreen();
        // Keeps waiting while there is no top screen or while the top screen has this fixed name;
        // any other top screen completes the node.
        if (screen == null || screen.name == AuthenticatePhotonClientResponse.StopAllConnections("k.4947F2E276E6E8297994FFF22306956A.287", 6800))
        {
            return BTree.BehaviourTree.STATUS.STATE_RUNNING;
        }
        AnalyticsOnCompleteNode();
        return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
    }
}
public partial class TutorialWaitForEventNode : TutorialAnalyticsNode
{
    public BTree.BlackboardKey m_PushedEventKey
        = new BTree.BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.ED5E498F689DD83DFC73887740C430EE.375", 6845));
    public BTree.BlackboardKey m_PushedEventParamenterKey
        = new BTree.BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.C593604B18A92406C7116D0E4046A351.460", 5638));

    /// <summary>
    /// When set, overrides eventTypeName as the name to wait for.
    /// </summary>
    public string customEventName;
    /// <summary>
    /// Optional second condition; when empty, the event name alone completes the node.
    /// </summary>
    public string eventParameter;

    /// <summary>
    /// Resolved once on the first tick and then reused, so later changes to customEventName are not
    /// picked up.
    /// </summary>
    private string cachedEventName;

    public override BTree.BehaviourTree.STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        if (string.IsNullOrEmpty(cachedEventName))
        {
            if (string.IsNullOrEmpty(customEventName) == false)
            {
                cachedEventName = customEventName;
            }
            else
            {
                cachedEventName = eventTypeName.ToString();
            }
        }

        if (BlackcombTutorialManager.isVerbose)
        {
            UnityEngine.Debug.Log("$$$ --- TutorialWaitForEventNode waiting for " + cachedEventName + "   " + Time.time);
        }
        AnalyticsOnEnterNode();

        if (string.IsNullOrEmpty(cachedEventName) == false)
        {
            string pushedEvent = behaviourTree.GetBlackboardValue<string>(m_PushedEventKey);
            if (string.IsNullOrEmpty(pushedEvent))
            {
                return BTree.BehaviourTree.STATUS.STATE_RUNNING;
            }

            // Name comparison ignores case; a pending event with another name keeps the node
            // running and stays on the blackboard.
            if (string.Equals(pushedEvent, cachedEventName, StringComparison.InvariantCultureIgnoreCase))
            {
                // we got it
                // do we have any additional condition to meet? e.g. round GreenDefendedx2 vs GreenDefendedx3
                if (string.IsNullOrEmpty(eventParameter) == false)
                {
                    string pushedEventParamenter = behaviourTree.GetBlackboardValue<string>(m_PushedEventParamenterKey);
                    if (string.IsNullOrEmpty(pushedEvent))
                    {
                        return BTree.BehaviourTree.STATUS.STATE_RUNNING;
                    }

                    // With eventParameter set, both name and parameter must match; a matching name
                    // with another parameter leaves both entries and keeps running.
                    if (string.Equals(pushedEventParamenter, eventParameter, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // clear blackboard
                        behaviourTree.SetBlackboardEntry(m_PushedEventKey, string.Empty);
                        behaviourTree.SetBlackboardEntry(m_PushedEventParamenterKey, string.Empty);
                        AnalyticsOnCompleteNode();
                        return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
                    }
                }
                else
                {
                    // clear blackboard
                    behaviourTree.SetBlackboardEntry(m_PushedEventKey, string.Empty);
                    AnalyticsOnCompleteNode();
                    return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
                }
            }
            return BTree.BehaviourTree.STATUS.STATE_RUNNING;
        }
        // if not event is defined, move onto the next node;  should never end up here
        else
        {
            AnalyticsOnCompleteNode();
            return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
        }
    }
}
public partial class TutorialWaitForScreenNode : BehaviourTreeNode
{
    public string screenName;
    public bool waitForState;

    /// <summary>
    /// Defaults the awaited screen state to Pushed.
    /// </summary>
    public TutorialWaitForScreenNode() : base() { state = BlackcombScreen.State.Pushed; }

    public override BTree.BehaviourTree.STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
            UnityEngine.Debug.Log("$$$ --- TutorialWaitForEventNode waiting for screen " + screenName + "   " + Time.time);
        }

        // Screen name comparison uses ==, so unlike the blackboard checks it is case-sensitive.
        UIScreen screen = ScreenManager.Instance.GetTopScreen();
        if (screen != null && screen.name == screenName)
        {
            // Wanting a state from a top screen that is not a BlackcombScreen fails the node.
            if (waitForState)
            {
                var blackScreen = screen as BlackcombScreen;
                if (blackScreen == null)
                {
                    return BTree.BehaviourTree.STATUS.STATE_FAILED;
                }
                if (blackScreen.state == this.state)
                {
                    return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
                }
                else
                {
                    return BTree.BehaviourTree.STATUS.STATE_RUNNING;
                }
            }
            return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
        }
        return BTree.BehaviourTree.STATUS.STATE_RUNNING;
    }
}
public class TutorialWaitForTapAnywhereNode : TutorialAnalyticsNode
{
    /// <summary>
    /// Sets the key, dialog flag and expected tap name at construction.
    /// </summary>
    public TutorialWaitForTapAnywhereNode() : base()
    {
        m_PushedEventKey = new BTree.BlackboardKey(AuthenticatePhotonClientResponse.StopAllConnections("k.7AA3AFB0E195B8E1D536BBCBFB25CFD3.396", 6416));
        showDialog = true;
        tapEventName = TutorialEvents.TAP.ToString();
    }

    public BTree.BlackboardKey m_PushedEventKey;
    public bool showDialog;

    private string tapEventName;

    private bool isRegistered = false;
    public override BTree.BehaviourTree.STATUS Tick(BTree.BehaviourTree behaviourTree)
    {
        AnalyticsOnEnterNode();

        // The first tick only enables the tap button and returns running; the blackboard is read
        // from the next tick on.
        if (isRegistered == false)
        {
            BlackcombServiceLocator.Get<BlackcombTutorialManager>().EnableTapButton(true, showDialog);
            isRegistered = true;
        }
        else
        {
            if (BlackcombTutorialManager.isVerbose)
            {
                UnityEngine.Debug.Log("$$$ --- waiting for TAP");
            }

            string pushedEvent = behaviourTree.GetBlackboardValue<string>(m_PushedEventKey);
            if (string.IsNullOrEmpty(pushedEvent))
            {
                return BTree.BehaviourTree.STATUS.STATE_RUNNING;
            }

            // On a tap the slot is cleared, the tap button disabled and the flag reset so the next
            // use enables the button again.
            if (string.Equals(pushedEvent, tapEventName, StringComparison.InvariantCultureIgnoreCase))
            {
                // clear blackboard
                behaviourTree.SetBlackboardEntry(m_PushedEventKey, string.Empty);
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().EnableTapButton(false, showDialog);
                AnalyticsOnCompleteNode();
                isRegistered = false;
                return BTree.BehaviourTree.STATUS.STATE_COMPLETE;
            }
        }

        return BTree.BehaviourTree.STATUS.STATE_RUNNING;
    }
}

/*
 * Routes every sim event to one of two sub-handlers it creates and owns. BattlePlaybackHandler
 * gets battle-wide events: agents created or died, turns, waves, summons, swaps, autoplay and game
 * end. AgentPlaybackHandler gets per-agent events: actions, interactions, effects, stat changes,
 * armor and time shifts. It also runs a first-in, first-out queue of coroutines that any holder of
 * this handler can fill through AddEventPlaybackSequence. PlaybackSequences, an endless coroutine,
 * starts those coroutines in order on the BlackUnitySim object and waits on the blocking ones. The
 * wave-start handlers flush pending effect invoke events. The initial wave also resets DOTween
 * globally. The query and update methods delegate to AgentPlaybackHandler.
 */
using UnityEngine;  // for now; for Coroutine
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class EventPlaybackHandler : SimEventListener
{
    /// <summary>
    /// One queued unit of playback; blocking decides whether PlaybackSequences waits for it before
    /// starting the next one.
    /// </summary>
    private class EventPlaybackSequence
    {
        public IEnumerator coroutine;
        public bool blocking;
    }
    private BlackUnitySim unitySim;
    private BattlePlaybackHandler battlePlaybackHandler;
    private AgentPlaybackHandler agentPlaybackHandler;
    
    /// <summary>
    /// Initial capacity of 32 only; the queue grows past it and keeps insertion order.
    /// </summary>
    private readonly Queue<EventPlaybackSequence> _eventPlaybackSequences = new Queue<EventPlaybackSequence>(32);

    public EventPlaybackHandler()
    {
        // Resolved once here, so BlackUnitySim must be registered with the service locator before
        // this handler is constructed.
        unitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();

        // Each sub-handler receives a reference back to this handler.
        agentPlaybackHandler = new AgentPlaybackHandler(this);
        battlePlaybackHandler = new BattlePlaybackHandler(this);
    }

    public AgentPlaybackHandler AgentPlaybackHandler { get { return agentPlaybackHandler; } }

    /// <summary>
    /// A null coroutine is dropped without effect; blocking defaults to true.
    /// </summary>
    public void AddEventPlaybackSequence(IEnumerator addCoroutine, bool blocking = true)
    {
        if(null != addCoroutine)
            _eventPlaybackSequences.Enqueue(new EventPlaybackSequence
            {
                coroutine = addCoroutine,
                blocking = blocking
            });
    }

    /// <summary>
    /// Must be started once as a coroutine and never finishes. Example: with A blocking, B
    /// non-blocking and C blocking queued, A starts and the loop waits until it ends. B then starts
    /// and the loop moves on at once, C starts in that same frame, and the loop waits for C.
    /// </summary>
    public IEnumerator PlaybackSequences()
    {
        while (true)
        {
            // Count is checked again after every blocking wait, so sequences added while one was
            // running are started before the next frame pause.
            while (_eventPlaybackSequences.Count > 0)
            {
                // get from the queue
                var seq = _eventPlaybackSequences.Dequeue();

                if (null != seq && null != seq.coroutine)
                {
                    Coroutine running = unitySim.StartCoroutine(seq.coroutine);
                    if (seq.blocking)
                        yield return running;
                }
            }

            // An empty queue is checked again on the next frame.
            yield return null;
        }
    }

    public bool IsDone()
    {
        // Only the agent handler's state decides completion; queued sequences are not considered.
        return agentPlaybackHandler.IsDone();
    }
    
    /// <summary>
    /// Runs the agent handler's three passes in a fixed order: invoke triggers, then refreshes,
    /// then expiries.
    /// </summary>
    public void UpdateEffects()
    {
        agentPlaybackHandler.TriggerAllInvokeEvents();
        agentPlaybackHandler.RefreshEffects();
        agentPlaybackHandler.ExpireEffects();
    }

    public void UpdateTurnCounter()
    {
        // Copies teamTurnCounter from the active state's match referee; the agent handler's
        // counter changes only when this is called.
        agentPlaybackHandler.turnCounter = unitySim.SimManager.ActiveState.matchReferee.teamTurnCounter;
    }

    public void TriggerRemainingPlaybacks()
    {
        agentPlaybackHandler.TriggerRemainingPlaybacks();
    }
	
	public bool HasFinishedPlayback()
	{
		return agentPlaybackHandler.HasFinishedPlayback ();
	}

    #region SimEvents
    public override void OnAgentCreated(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnAgentCreated(simEvent);
    }
    
    public override void OnAgentDied(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnAgentDied(simEvent);
    }

    /// <summary>
    /// The sign of iData[0] picks the handler: -1 goes to the battle handler's revive, while 0 or
    /// more goes to the agent handler's OnHitRevive.
    /// </summary>
    public override void OnAgentRevive(Lornetro.BlackSimEvent simEvent)
    {
        if (simEvent.iData[0] < 0)
        {
            battlePlaybackHandler.OnAgentRevive(simEvent);
        }
        else
        {
            agentPlaybackHandler.OnHitRevive(simEvent);
        }
    }

    public override void OnActionChosen(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnActionChosen(simEvent);
    }

    public override void OnBehaviourOnUpdated(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnBehaviourOnUpdated(simEvent);
    }

    public override void OnBehaviourHadEffect(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnBehaviourHadEffect(simEvent);
    }

    public override void OnInteractionInvoke(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnInteractionInvoke(simEvent);
    }

    public override void OnInteractionResulted(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnInteractionResulted(simEvent);
    }

    public override void OnTurnPrepare(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnTurnPrepare(simEvent);
    }
    
    public override void OnTurnStartRefresh(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnTurnStartRefresh(simEvent);
    }

    public override void OnAgentTurnComplete(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnAgentTurnComplete(simEvent);
    }
    
    public override void OnTurnEnded(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnTurnEnded(simEvent);
    }

    public override void OnHealthChangedActions(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnHealthChangedActions(simEvent);
    }

    public override void OnEnergyChanged(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnEnergyChanged(simEvent);

    }

    public override void OnSpecialChanged(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnSpecialChanged(simEvent);
    }

    public override void OnDisplayKicker(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnDisplayKicker(simEvent);
    }

    public override void OnSummonCharacter(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnSummonCharacter(simEvent);
    }

    public override void OnInitialWave(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnInitialWave(simEvent);

        // Pending effect invoke events are flushed after the battle handler has set up the wave.
        agentPlaybackHandler.FlushEffectInvokeEvents();

        // Kills all tweens, clears them including cached ones, and sets the global time scale back
        // to 1, so no tween or changed time scale carries into the new battle.
        DG.Tweening.DOTween.KillAll();
        DG.Tweening.DOTween.Clear(true);
        DG.Tweening.DOTween.ClearCachedTweens();
        DG.Tweening.DOTween.timeScale = 1f;
    }

    /// <summary>
    /// Later waves flush pending effect invoke events too but leave DOTween untouched.
    /// </summary>
    public override void OnBeginNextWave(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnBeginNextWave(simEvent);
        agentPlaybackHandler.FlushEffectInvokeEvents();
    }

    public override void OnClearWave(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnClearWave(simEvent);
    }

    public override void OnGameEnded(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnGameEnded(simEvent);
    }

    public override void OnActionInvoke(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnActionInvoke(simEvent);
    }

    public override void OnActionExpire(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnActionExpire(simEvent);
    }
    
    public override void OnEffectInvoke(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnEffectInvoke(simEvent);
    }

    public override void OnEffectExpire(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnEffectExpire(simEvent);
        
    }

    public override void OnEffectRefresh(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnEffectRefresh(simEvent);
    }

    public override void OnSwapAgent(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnSwapAgent(simEvent);
    }

    public override void OnAutoplayStateChanged(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnAutoplayStateChanged(simEvent);
    }
    
    public override void OnEffectAnimation(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnEffectAnimation(simEvent);
    }

    public override void OnAnimationControllerChange(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnAnimationControllerChange(simEvent);
    }

    public override void OnAnimationAgentSwap(Lornetro.BlackSimEvent simEvent)
    {
        battlePlaybackHandler.OnAnimationAgentSwap(simEvent);
    }

    public override void OnArmorActive(Lornetro.BlackSimEvent simEvent)
    {
        // Routed to OnArmorActivate, whose name differs from this override's.
        agentPlaybackHandler.OnArmorActivate(simEvent);
    }

    public override void OnArmorUpdate(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.OnArmorUpdate(simEvent);
    }

    public override void OnTimeShifted(Lornetro.BlackSimEvent simEvent)
    {
        agentPlaybackHandler.ShiftTime(simEvent);
    }

    public override void OnTeam1EffectInvoked(Lornetro.BlackSimEvent simEvent)
    {
        // Team-1 effect invocations are routed to the agent handler's EffectInvoked.
        agentPlaybackHandler.EffectInvoked(simEvent);
    }

    #endregion
}

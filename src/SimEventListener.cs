/*
 * Turns each sim event into a call on one overridable method. OnSimEvent checks whether the event
 * is a BlackSimEvent and switches on its EventType to pick the method for that type. Events of any
 * other class, and BlackSimEvent types that have no case, all go to OnOtherEvent. Every handler
 * has an empty body, so a subclass overrides only the events it cares about. Events arrive one at
 * a time in the order the caller passes them, so a subclass can rely on, say, an AgentCreated
 * being handled before a later AgentDied for the same batch.
 */
using System.Collections.Generic;
using GARLETOR;
using Lornetro;

/// <summary>
/// Receives the sim's events one by one, each on the method named after its type. Unhandled types are ignored.
/// </summary>
public abstract class SimEventListener
{
    /// <summary>
    /// Each handler below does nothing by default, so skipping an override silently drops that
    /// event type rather than failing.
    /// </summary>
    public virtual void OnAgentCreated(BlackSimEvent simEvent)
    {
    }

    public virtual void OnAgentDied(BlackSimEvent simEvent)
    {
    }

    /// <summary>
    /// Called for the AgentRevived event type; the method name differs from the enum member.
    /// </summary>
    public virtual void OnAgentRevive(BlackSimEvent simEvent)
    {
    }

    public virtual void OnActionChosen(BlackSimEvent simEvent)
    {
    }

    public virtual void OnActionInvoke(BlackSimEvent simEvent)
    {
    }

    public virtual void OnActionExpire(BlackSimEvent simEvent)
    {
    }

    public virtual void OnBehaviourOnUpdated(BlackSimEvent simEvent)
    {
    }

    public virtual void OnBehaviourHadEffect(BlackSimEvent simEvent)
    {
    }

    public virtual void OnInteractionInvoke(BlackSimEvent simEvent)
    {
    }

    public virtual void OnInteractionResulted(BlackSimEvent simEvent)
    {
    }

    /// <summary>
    /// The turn handlers run in whatever order the sim emits TurnPrepare, TurnStartRefresh,
    /// AgentTurnComplete and TurnEnded; this class does not reorder them.
    /// </summary>
    public virtual void OnTurnPrepare(BlackSimEvent simEvent)
    {
    }

    public virtual void OnTurnStartRefresh(BlackSimEvent simEvent)
    {
    }

    public virtual void OnAgentTurnComplete(BlackSimEvent simEvent)
    {
    }

    public virtual void OnTurnEnded(BlackSimEvent simEvent)
    {
    }

    public virtual void OnHealthChangedActions(BlackSimEvent simEvent)
    {
    }

    public virtual void OnEnergyChanged(BlackSimEvent simEvent)
    {
    }

    public virtual void OnSpecialChanged(BlackSimEvent simEvent)
    {
    }

    public virtual void OnDisplayKicker(BlackSimEvent simEvent)
    {
    }

    public virtual void OnSummonCharacter(BlackSimEvent simEvent)
    {
    }

    public virtual void OnEffectInvoke(BlackSimEvent simEvent)
    {
    }

    public virtual void OnEffectRefresh(BlackSimEvent simEvent)
    {
    }

    public virtual void OnEffectExpire(BlackSimEvent simEvent)
    {
    }

    public virtual void OnEffectAnimation(BlackSimEvent simEvent)
    {
    }

    public virtual void OnTeam1EffectInvoked(BlackSimEvent simEvent)
    {
    }

    /// <summary>
    /// Called for ArmorActiveEvent; the Event suffix of the enum member is dropped in the method
    /// name.
    /// </summary>
    public virtual void OnArmorActive(BlackSimEvent simEvent)
    {
    }

    /// <summary>
    /// Called for ArmorUpdateEvent, named the same way as OnArmorActive.
    /// </summary>
    public virtual void OnArmorUpdate(BlackSimEvent simEvent)
    {
    }

    public virtual void OnAnimationAgentSwap(BlackSimEvent simEvent)
    {
    }

    public virtual void OnAnimationControllerChange(BlackSimEvent simEvent)
    {
    }

    public virtual void OnSwapAgent(BlackSimEvent simEvent)
    {
    }

    public virtual void OnAutoplayStateChanged(BlackSimEvent simEvent)
    {
    }

    public virtual void OnTimeShifted(BlackSimEvent simEvent)
    {
    }

    public virtual void OnInitialWave(BlackSimEvent simEvent)
    {
    }

    public virtual void OnClearWave(BlackSimEvent simEvent)
    {
    }

    public virtual void OnBeginNextWave(BlackSimEvent simEvent)
    {
    }

    public virtual void OnGameEnded(BlackSimEvent simEvent)
    {
    }

    /// <summary>
    /// Receives two kinds of event: ones that are not BlackSimEvent at all, and BlackSimEvent
    /// values whose type has no case in OnSimEvent, so it is passed the base SimEvent.
    /// </summary>
    public virtual void OnOtherEvent(SimEvent simEvent)
    {
    }

    /// <summary>
    /// Not virtual, so subclasses cannot change the mapping of event types to handlers, only the
    /// handlers themselves.
    /// </summary>
    public void OnSimEvent(SimEvent simEvent)
    {
        // A failed cast gives null instead of throwing, which is how non-Black events are told
        // apart from Black ones.
        BlackSimEvent blackSimEvent = simEvent as BlackSimEvent;
        if (blackSimEvent == null)
        {
            // The early return keeps non-Black events from reaching the switch, which would read
            // EventType on a null reference.
            OnOtherEvent(simEvent);
            return;
        }
        // Each case calls exactly one handler and breaks, so one event never reaches two handlers.
        switch (blackSimEvent.EventType)
        {
            case BlackSimEvent.Type.AgentCreated:
                OnAgentCreated(blackSimEvent);
                break;
            case BlackSimEvent.Type.AgentDied:
                OnAgentDied(blackSimEvent);
                break;
            case BlackSimEvent.Type.AgentRevived:
                OnAgentRevive(blackSimEvent);
                break;
            case BlackSimEvent.Type.ActionChosen:
                OnActionChosen(blackSimEvent);
                break;
            case BlackSimEvent.Type.ActionInvoke:
                OnActionInvoke(blackSimEvent);
                break;
            case BlackSimEvent.Type.ActionExpire:
                OnActionExpire(blackSimEvent);
                break;
            case BlackSimEvent.Type.BehaviourOnUpdated:
                OnBehaviourOnUpdated(blackSimEvent);
                break;
            case BlackSimEvent.Type.BehaviourHadEffect:
                OnBehaviourHadEffect(blackSimEvent);
                break;
            case BlackSimEvent.Type.InteractionInvoke:
                OnInteractionInvoke(blackSimEvent);
                break;
            case BlackSimEvent.Type.InteractionResulted:
                OnInteractionResulted(blackSimEvent);
                break;
            case BlackSimEvent.Type.TurnPrepare:
                OnTurnPrepare(blackSimEvent);
                break;
            case BlackSimEvent.Type.TurnStartRefresh:
                OnTurnStartRefresh(blackSimEvent);
                break;
            case BlackSimEvent.Type.AgentTurnComplete:
                OnAgentTurnComplete(blackSimEvent);
                break;
            case BlackSimEvent.Type.TurnEnded:
                OnTurnEnded(blackSimEvent);
                break;
            case BlackSimEvent.Type.HealthChangedActions:
                OnHealthChangedActions(blackSimEvent);
                break;
            case BlackSimEvent.Type.EnergyChanged:
                OnEnergyChanged(blackSimEvent);
                break;
            case BlackSimEvent.Type.SpecialChanged:
                OnSpecialChanged(blackSimEvent);
                break;
            case BlackSimEvent.Type.DisplayKicker:
                OnDisplayKicker(blackSimEvent);
                break;
            case BlackSimEvent.Type.SummonCharacter:
                OnSummonCharacter(blackSimEvent);
                break;
            case BlackSimEvent.Type.EffectInvoke:
                OnEffectInvoke(blackSimEvent);
                break;
            case BlackSimEvent.Type.EffectRefresh:
                OnEffectRefresh(blackSimEvent);
                break;
            case BlackSimEvent.Type.EffectExpire:
                OnEffectExpire(blackSimEvent);
                break;
            case BlackSimEvent.Type.EffectAnimation:
                OnEffectAnimation(blackSimEvent);
                break;
            case BlackSimEvent.Type.Team1EffectInvoked:
                OnTeam1EffectInvoked(blackSimEvent);
                break;
            case BlackSimEvent.Type.ArmorActiveEvent:
                OnArmorActive(blackSimEvent);
                break;
            case BlackSimEvent.Type.ArmorUpdateEvent:
                OnArmorUpdate(blackSimEvent);
                break;
            case BlackSimEvent.Type.AnimationAgentSwap:
                OnAnimationAgentSwap(blackSimEvent);
                break;
            case BlackSimEvent.Type.AnimationControllerChange:
                OnAnimationControllerChange(blackSimEvent);
                break;
            case BlackSimEvent.Type.SwapAgent:
                OnSwapAgent(blackSimEvent);
                break;
            case BlackSimEvent.Type.AutoplayStateChanged:
                OnAutoplayStateChanged(blackSimEvent);
                break;
            case BlackSimEvent.Type.TimeShifted:
                OnTimeShifted(blackSimEvent);
                break;
            case BlackSimEvent.Type.InitialWave:
                OnInitialWave(blackSimEvent);
                break;
            case BlackSimEvent.Type.ClearWave:
                OnClearWave(blackSimEvent);
                break;
            case BlackSimEvent.Type.BeginNextWave:
                OnBeginNextWave(blackSimEvent);
                break;
            case BlackSimEvent.Type.GameEnded:
                OnGameEnded(blackSimEvent);
                break;
            // A BlackSimEvent type added later without a case here lands in OnOtherEvent instead
            // of being lost.
            default:
                // The original simEvent is passed, which is the same object as blackSimEvent for
                // this case.
                OnOtherEvent(simEvent);
                break;
        }
    }
}

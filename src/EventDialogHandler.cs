/*
 * Listens to sim events only to drive battle dialog at wave boundaries; every other handler is an
 * empty override. On the initial wave it loads the dialog sequences directly. On each following
 * wave it queues a blocking WaitForDialog coroutine on the shared EventPlaybackHandler. That
 * coroutine fires the dialog, waits until CutSceneManager stops processing and then reloads the
 * sequences. Queued playback that comes after it does not start until that wait ends.
 */
using UnityEngine;
using System.Collections;

public class EventDialogHandler : SimEventListener
    {
        /// <summary>
        /// Owner of the playback queue; wave dialog is queued there instead of being started
        /// directly, so it runs in order with other playback.
        /// </summary>
        private EventPlaybackHandler eventPlaybackHandler;
        public EventDialogHandler(EventPlaybackHandler playbackHandler)
        {
            eventPlaybackHandler = playbackHandler;
        }
        #region SimEvents
        /// <summary>
        /// The empty overrides only satisfy the SimEventListener base; this listener takes no
        /// action on these events.
        /// </summary>
        public override void OnAgentCreated(Lornetro.BlackSimEvent simEvent)
        {
        }
        
        public override void OnAgentDied(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnAgentRevive(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnActionChosen(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnBehaviourOnUpdated(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnBehaviourHadEffect(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnInteractionInvoke(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnInteractionResulted(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnTurnPrepare(Lornetro.BlackSimEvent simEvent)
        {

        }
        
        public override void OnTurnStartRefresh(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnAgentTurnComplete(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnTurnEnded(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnHealthChangedActions(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnEnergyChanged(Lornetro.BlackSimEvent simEvent)
        {

        }

        public override void OnSpecialChanged(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnDisplayKicker(Lornetro.BlackSimEvent simEvent)
        {            
        }

        public override void OnSummonCharacter(Lornetro.BlackSimEvent simEvent)
        {
        }

        /// <summary>
        /// Called directly rather than through the playback queue, so the dialog sequences are set
        /// as soon as the initial wave event arrives.
        /// </summary>
        public override void OnInitialWave(Lornetro.BlackSimEvent simEvent)
        {
            BlackcombServiceLocator.Get<BattleDialogManager>().SetDialogSequencesForBattle();
        }

        /// <summary>
        /// Blocking is true, so PlaybackSequences waits on this coroutine and nothing queued after
        /// it starts until the dialog wait finishes.
        /// </summary>
        public override void OnBeginNextWave(Lornetro.BlackSimEvent simEvent)
        {
            eventPlaybackHandler.AddEventPlaybackSequence(WaitForDialog(), true);
        }

        public override void OnClearWave(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnGameEnded(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnActionInvoke(Lornetro.BlackSimEvent simEvent)
        {

        }

        public override void OnActionExpire(Lornetro.BlackSimEvent simEvent)
        {

        }

        public override void OnEffectInvoke(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnEffectExpire(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnEffectRefresh(Lornetro.BlackSimEvent simEvent)
        {

        }

        public override void OnSwapAgent(Lornetro.BlackSimEvent simEvent)
        {

        }

        public override void OnAutoplayStateChanged(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnAnimationControllerChange(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnAnimationAgentSwap(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnEffectAnimation(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnArmorActive(Lornetro.BlackSimEvent simEvent)
        {
        }

        public override void OnArmorUpdate(Lornetro.BlackSimEvent simEvent)
        {
        }
        #endregion


        /// <summary>
        /// Fires the dialog once, then polls every frame; the wait has no time limit and ends only
        /// when IsProcessing reads false.
        /// </summary>
        private IEnumerator WaitForDialog()
        {
            // AC.I.TMZ is passed as it stands, with null as the second argument.
            BlackcombServiceLocator.Get<BattleDialogManager>().TriggerDialog(AC.I.TMZ, null); 
            while (true)
            {
                if (BlackcombServiceLocator.Get<CutSceneManager>().IsProcessing == false)
                {
                    // The dialog sequences are reloaded only after CutSceneManager is idle, then
                    // the loop exits and the coroutine ends.
                    BlackcombServiceLocator.Get<BattleDialogManager>().SetDialogSequencesForBattle();
                    break;
                }
                yield return null;
            }
        }
    }

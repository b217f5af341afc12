/*
 * Plays a chest-opening sequence when pushed, then hands off to proceedAction. OnPush shows the
 * golden chest for secret-location quests and dungeons and the silver one otherwise, then starts
 * the open animation. Once the animator reaches the active state, Proceed runs in two stages:
 * first the unlock animation and sound, then, after proceedDelay, the assigned action.
 */
using UnityEngine;
using System;
using Lornetro;
using blackcomb.common.services.quest;

public class BoxReceivedScreen : UIScreen
{
    public Animator silverChestAnimator;
    public Animator goldenChestAnimator;
    
    private Animator chestAnimator;

    public float proceedDelay;
    public Action proceedAction;
    private bool proceeding1, proceeding2;
    public PlayAudioSource openChestAudio;

    public override void OnPush()
    {
        base.OnPush();
        goldenChestAnimator.gameObject.SetActive(false);
        silverChestAnimator.gameObject.SetActive(false);

        SimQuestDefinition quest = GameLoader.DataManager.GetTunableObjectOfType((SimDataTypes.Quest), (int)BlackcombOnlineManager.Instance.Client.PlayerClient.Player.activeQuestId) as SimQuestDefinition;
        bool isSecret = quest != null && quest.IsSecretLocation();
        BlackUnitySim gameSim = BlackcombServiceLocator.Get<BlackUnitySim>();
        if (isSecret || gameSim.IsEventDungeon() || gameSim.IsRegularDungeon())
        {
            chestAnimator = goldenChestAnimator;
        }
        else
        {
            chestAnimator = silverChestAnimator;
        }
        chestAnimator.gameObject.SetActive(true);
        proceeding1 = false;
        proceeding2 = false;
        // Normalized time 1 starts the open state at its end, so the chest appears already open.
        chestAnimator.Play(AnimationData.k_OPEN, 0, 1f);
        StartCoroutine(Coroutines.WaitForCondition(()=>{return proceeding2 || chestAnimator.GetCurrentAnimatorStateInfo(0).IsName(AnimationData.k_ACTIVE);}, Proceed));
    }

    public void Proceed()
    {
        if (IsPushed)
        {
            // The first call schedules Proceed again after proceedDelay, and the second call
            // reaches the branch below and runs proceedAction once.
            if (!proceeding1)
            {
                proceeding1 = true;
                chestAnimator.SetTrigger(AnimationData.k_UNLOCK);
                if (openChestAudio != null)
                {
                    openChestAudio.TriggerAudio();
                }
                StartCoroutine(Coroutines.Delay(proceedDelay, Proceed));
            }
            else if (!proceeding2)
            {
                proceeding2 = true;

                if (proceedAction != null)
                {
                    proceedAction();
                }
                else
                {
                    Debug.LogError("No action assigned for Proceed on BoxReceivedScreen.  Type: " + gameObject.name);
                }
            }
        }
        else
        {
            // If the screen was popped during the sequence, pending waits are stopped so that the
            // action does not fire later.
            StopAllCoroutines();
        }
    }
}

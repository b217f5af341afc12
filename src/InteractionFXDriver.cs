/*
 * Schedules interaction effects by delay. Register stores each effect with its time, and
 * PrepareEvents starts one coroutine per stored entry on the owning interaction. Each coroutine
 * waits its delay in seconds and then passes the effect to the interaction's FireFX.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InteractionFXTrigger
{
    public float time;
    public InteractionFX fx;
}

public class InteractionFXDriver
{
    AbstractInteraction interaction;
    protected List<InteractionFXTrigger> fxTriggerList = new List<InteractionFXTrigger>();

    public InteractionFXDriver(AbstractInteraction interaction)
    {
        this.interaction = interaction;
    }

    public void Register(InteractionFX fx, float time)
    {
        InteractionFXTrigger fxTrigger = new InteractionFXTrigger();
        fxTrigger.time = time;
        fxTrigger.fx = fx;
        fxTriggerList.Add(fxTrigger);
    }

    public void PrepareEvents()
    {
        for (int i = 0; i < fxTriggerList.Count; i++)
        {
            // Every delay counts from this call, not from the previous effect, and entries stay in
            // the list after they fire.
            interaction.StartCoroutine(FireFX(fxTriggerList[i]));
        }
    }

    IEnumerator FireFX(InteractionFXTrigger fxTrigger)
    {
        // WaitForSeconds uses scaled time, so a changed timeScale stretches or shrinks every
        // delay.
        yield return new WaitForSeconds(fxTrigger.time);

        interaction.FireFX(fxTrigger.fx);
    }


}

/*
 * Keeps the cutscene manager it is given and registers itself with the service locator when
 * constructed, so other code can find it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseDialogManager
{
    protected CutSceneManager csManager;
    private const long NPC_ITEM_DEF = 30000375;

    public BaseDialogManager(CutSceneManager cutSceneManager)
    {
        csManager = cutSceneManager;
        // Registration happens inside the constructor, so each new instance registers as soon as
        // it exists.
        BlackcombServiceLocator.Register(this);
    }

    void PushSequence(Lornetro.SimBattleDialogueSequenceDefinition dialogueSequence)
    {
        List<Dialog> dialogs = GetDialogs();
        if (dialogs.Count > 0)
        {
        }
    }

    List<Dialog> GetDialogs()
    {
        return new List<Dialog>();
    }
}

/*
 * Fills the streak-details popup. Awake collects every PvpStreakDetailsView under the screen, and
 * Start gives each view a streak title plus a text that lists the streak modifiers defined for
 * that streak. Modifier entries come from the tunable-object store, and each one is resolved to
 * its modifier definition. The close button and the back press in Update pop the screen.
 */
using UnityEngine;
using System.Collections.Generic;

using Lornetro;
using TalviNia.Tags;

public class PvpStreakDetailsScreen : BlackcombScreen
{
    /*********************
        PUBLIC INTERFACE
    *********************/


    private void Awake()
    {
        details = GetComponentsInChildren<PvpStreakDetailsView>();
    }

    public void Start()
    {
        int index = 0;

        List<SimTunableObject> modifiersData = new List<SimTunableObject>(GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPStreakModifierData).Values);

        //Setup the layout
        foreach(var view in details)
        {
            // Views map to even streaks: index 0 is streak 2, index 1 is streak 4, index 2 is
            // streak 6.
            int streak = (index+1)*2;
            string streakString = TalviNia.LocManager.Instance.GetSubstitutedLocString("STRING_628", new string[]{"streak"}, new object[]{streak});
            string info = string.Empty;

            for(int i=0; i<modifiersData.Count; i++)
            {
                AsyncPVPStreakModifierData modifierData = modifiersData[i] as AsyncPVPStreakModifierData;
                // Every modifier entry is scanned for each view; entries whose modifier definition
                // cannot be found are skipped.
                SimModifierDefinition modDef = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Modifier, (int)modifierData.streakModifier_id) as SimModifierDefinition;

                if(modDef != null && modifierData.streakNumber == streak)
                {
                    // Turns the multiplier into a percentage bonus: a Value of 1.5 gives 150 minus
                    // 100, which is 50.
                    int percentage = ((modDef.Value * 100) - (GARLETOR.fpInt32)(100)).ToInt();

                    // The separator goes only between entries, never before the first; a streak
                    // with no matching entries keeps an empty text.
                    if(info != string.Empty)
                    {
                        info += TalviNia.LocManager.Instance.GetLocString("STRING_612");
                    }

                    info += TalviNia.LocManager.Instance.GetSubstitutedLocString("STRING_850", new string[]{"percentage", "type"}, new object[]{percentage, modifierData.streakName});
                }
            }

            view.Configure(streakString, info);
            index++;
        }
    }

    [RagTagButton("Close_Btn")]
    public void Close()
    {
        PopMe();
    }

    private void Update()
    {
        if(CheckBackButtonPress())
        {
            Close();
        }
    }

    public static void SetAuthPostData()
    {
    }

    /*********************
       PRIVATE DATA
    *********************/

    PvpStreakDetailsView[] details;
}

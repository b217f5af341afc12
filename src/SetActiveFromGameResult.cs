/*
 * On each enable, reads the match outcome from the registered BlackUnitySim and shows one of three
 * object groups: draw, won or lost. If no sim is registered, it logs an error and leaves every
 * object as it was.
 */
using System.Collections.Generic;
using Lornetro;
using online.common.services.itemtx;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

/// <summary>
/// Sorts game objects into won/lost/draw lists, and sets their visibility true or false.
/// </summary>
public class SetActiveFromGameResult : MonoBehaviour
{
    public List<GameObject> activeIfWon = new List<GameObject>();
    public List<GameObject> activeIfLost = new List<GameObject>();
    public List<GameObject> activeIfDraw = new List<GameObject>();

    private void OnEnable()
    {
        if(!ServiceLocator.IsRegistered<BlackUnitySim>())
        {
			GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("hnq"));
            return;
        }
        BlackUnitySim unitySim = ServiceLocator.Get<BlackUnitySim>();

        // A tie is checked first, so a drawn game never consults IsLocalPlayerWin and only the
        // draw group is shown.
        if (unitySim.IsGameTie())
        {
            activeIfDraw.ForEach((GameObject a) => { a.SetActive(true); });
            activeIfWon.ForEach((GameObject a) => { a.SetActive(false); });
            activeIfLost.ForEach((GameObject a) => { a.SetActive(false); });
        }
        else
        {
            // Outside a tie, the won and lost groups get opposite states and the draw group is
            // hidden.
            bool won = unitySim.IsLocalPlayerWin();
            activeIfWon.ForEach((GameObject a) => { a.SetActive(won); });
            activeIfLost.ForEach((GameObject a) => { a.SetActive(!won); });
            activeIfDraw.ForEach((GameObject a) => { a.SetActive(false); });
        }
    }
}

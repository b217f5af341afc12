using System.Collections;
using UnityEngine;

// Class: NetworkDelayBlockingScreen
//
// Blocks input while a server request is on its way; its spinner only shows
// when the answer takes longer than spinnerDelay seconds.
//
public class NetworkDelayBlockingScreen : BlockingScreen
{
    public const string ERR_OK = blackcomb.common.services.inventory.ItemTxResultCodes.OK;
    public const string ERR_INTERNAL_SERVER_ERROR = "ERR_INTERNAL_SERVER_ERROR";

    public GameObject spinner;
    public float spinnerDelay = 1f;

    private Coroutine showSpinnerCoroutine;

    public override void OnPush()
    {
        base.OnPush();
        if (spinner != null)
        {
            spinner.SetActive(false);
            showSpinnerCoroutine = StartCoroutine(ShowSpinnerAfterDelay());
        }
    }

    public override void OnPop()
    {
        if (showSpinnerCoroutine != null)
        {
            StopCoroutine(showSpinnerCoroutine);
            showSpinnerCoroutine = null;
        }
        base.OnPop();
    }

    private IEnumerator ShowSpinnerAfterDelay()
    {
        yield return new WaitForSeconds(spinnerDelay);
        if (spinner != null)
        {
            spinner.SetActive(true);
        }
        showSpinnerCoroutine = null;
    }
}

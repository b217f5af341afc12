/*
 * Each time it is enabled, deactivates its own GameObject after triggerTime seconds (5 by default)
 * through Coroutines.DelayTimeIndependent.
 */
using TalviNia.Tags;
using UnityEngine;

public class TimedTrigger : MonoBehaviour
{
    [SerializeField]
    float triggerTime = 5f;

    private void OnEnable()
    {
        StartCoroutine(Coroutines.DelayTimeIndependent(triggerTime, () => gameObject.SetActive(false)));
    }

    public static void getSpendProbability()
    {

    }
}

/*
 * Toggles between the finger-up and finger-down objects to animate a tap hint. A single tap holds
 * the finger down for 0.25 seconds; continuous tapping switches state every 0.1 seconds.
 */
using System.Collections;
using UnityEngine;
using TalviNia;

public partial class InteractionHintFinger : MonoBehaviour
{
    public GameObject fingerUp;
    public GameObject fingerDown;

    void Start()
    {
        Reset();
    }

    public void Reset()
    {
        ChangeState(State.UP);
    }

    public void Tap()
    {
        StartCoroutine(TapCoroutine());
    }

    IEnumerator TapCoroutine()
    {
        ChangeState(State.DOWN);
        yield return new WaitForSeconds(0.25f);
        ChangeState(State.UP);
    }

    public void StartTapping()
    {
        StartCoroutine(StartTappingCoroutine());
    }

    public IEnumerator StartTappingCoroutine()
    {
        // The loop stops once the object leaves the active hierarchy, and Unity also halts
        // coroutines when their GameObject is deactivated.
        while(gameObject.activeInHierarchy)
        {
            ChangeState(State.DOWN);
            yield return new WaitForSeconds(0.1f);
            ChangeState(State.UP);
            yield return new WaitForSeconds(0.1f);
        }
    }

    void ChangeState(State state)
    {
        fingerUp.SetActive(state == State.UP);
        fingerDown.SetActive(state == State.DOWN);
    }
}

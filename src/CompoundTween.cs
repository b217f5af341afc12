/*
 * Runs a list of NGUI tween groups in sequence from one coroutine. PlayForward starts Play, which
 * starts every tween of a segment at once, waits that segment's Duration and moves to the next.
 * After the last segment it clears playing and runs onFinished. ResetToBeginning stops the same
 * coroutine through playing and rewinds every tween, so the next PlayForward starts from the first
 * segment. The playing field is the only state these calls share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Class: CompoundTween
//
// Plays groups of NGUI tweens one after another: the tweens of a segment play
// together (backwards when reverseTweens is set), and the next segment starts
// when the longest of them is over. onFinished runs after the last segment.
//
public class CompoundTween : MonoBehaviour
{
    /// <summary>
    /// Serializable so that the segments list can be edited and saved on the component.
    /// </summary>
    [Serializable]
    public class Segment
    {
        public UITweener[] tweens = new UITweener[0];
        public bool reverseTweens;

        /// <summary>
        /// The latest end time among the segment's non-null tweens. For example, tweens with delay
        /// 0.2 and duration 0.5, and delay 0 and duration 0.4, give 0.7. A null or empty tween
        /// array gives 0.
        /// </summary>
        public float Duration
        {
            get
            {
                float longest = 0f;
                if (tweens != null)
                {
                    foreach (UITweener tween in tweens)
                    {
                        if (tween != null)
                        {
                            longest = Mathf.Max(longest, tween.delay + tween.duration);
                        }
                    }
                }
                return longest;
            }
        }
    }

    public List<Segment> segments = new List<Segment>();
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private Coroutine playing;

    /// <summary>
    /// Sum of the segment lengths, so segments of 0.7 and 0.3 give 1.0. This is the time Play waits
    /// in all before onFinished runs.
    /// </summary>
    public float duration
    {
        get
        {
            float total = 0f;
            foreach (Segment segment in segments)
            {
                total += segment.Duration;
            }
            return total;
        }
    }

    public void AddOnFinished(EventDelegate del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public void ResetToBeginning()
    {
        if (playing != null)
        {
            StopCoroutine(playing);
            playing = null;
        }
        // Rewinds from the last segment to the first, so where segments share a tween, the first
        // segment's start state is the one left showing. Disabling each tween keeps it from
        // advancing any further.
        for (int i = segments.Count - 1; i >= 0; i--)
        {
            foreach (UITweener tween in segments[i].tweens)
            {
                if (tween != null)
                {
                    tween.enabled = false;
                    tween.ResetToBeginning();
                }
            }
        }
    }

    public void PlayForward()
    {
        if (playing != null)
        {
            StopCoroutine(playing);
        }
        // Coroutines cannot start on an inactive object, so listeners are told at once and no
        // tween is played.
        if (!gameObject.activeInHierarchy)
        {
            EventDelegate.Execute(onFinished);
            return;
        }
        playing = StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        foreach (Segment segment in segments)
        {
            foreach (UITweener tween in segment.tweens)
            {
                if (tween == null)
                {
                    continue;
                }
                // A reversed segment runs its tweens from end to start, taking the same time as
                // forwards.
                if (segment.reverseTweens)
                {
                    tween.PlayReverse();
                }
                else
                {
                    tween.PlayForward();
                }
            }
            // A segment of zero length moves on within the same frame, with no wait.
            float wait = segment.Duration;
            if (wait > 0f)
            {
                yield return new WaitForSeconds(wait);
            }
        }
        // Cleared before the listeners run, so a listener can call PlayForward again without
        // stopping the coroutine that is finishing.
        playing = null;
        EventDelegate.Execute(onFinished);
    }
}

/*
 * Drives a pair of experience bars, a current bar and a projected bar, plus a percentage label.
 * Configure sets a static view from UpgradeData. Animate plays a level-up sequence with DOTween:
 * each intermediate level fills the current bar to full and then restarts it from empty, and the
 * last tween stops at the final percentage. UpdateProgressBar chains itself from each tween's
 * OnComplete and speeds up after the first level, and _tweenFinished marks the end of the chain.
 * FinishTween jumps straight to the end state.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Lornetro.UpgradableModel;

public class ExpProgressBarWidget : MonoBehaviour
{
    [SerializeField] UIProgressBar currentXpProgressBar;
    [SerializeField] UIProgressBar projectedXpProgressBar;

    [TalviNia.Tags.RagTag("ProgressLabel")]
    UILabel progressLabel;

    /// <summary>
    /// Invoked when the tween for the final level starts, not when it completes.
    /// </summary>
    public Action onTweenFinished;

    const float EXP_BAR_HEAD = 0f;
    const float EXP_BAR_TAIL = 1f;
    /// <summary>
    /// Tween durations are in seconds; the first level uses 0.5 and later levels use 0.2.
    /// </summary>
    const float EXP_BAR_INITIAL_SPEED = 0.5f;
    const float EXP_BAR_SPEED_REDUCTION = 2f;
    const float EXP_BAR_MAX_SPEED = 0.2f;
    const int EXP_BAR_MAX_LEVEL_ANIM_COUNT = 4;

    bool _tweenFinished = false;
    public bool TweenFinished
    {
        get { return _tweenFinished; }
    }

    float finalExpPercent;

    public void Configure(UpgradeData data, bool isProgressing)
    {
        float percentage = 1;
        // This is the XP span of the current level; when it is zero the bar is left full, which
        // avoids dividing by zero. E.g. base 100, next 300 and current 150 give 50/200 = 0.25,
        // shown as "EXP: 25%".
        int total = data.nextLevelBaseXp - data.currentLevelBaseXp;

        if (total != 0)
        {
            percentage = (float)(data.currentXp - data.currentLevelBaseXp) / total;
        }
        currentXpProgressBar.value = percentage;

        if (projectedXpProgressBar != null && total != 0)
        {
            projectedXpProgressBar.foregroundWidget.gameObject.SetActive(true);
            projectedXpProgressBar.value = (float)(data.projectedXp - data.currentLevelBaseXp) / total;
        }

        if (progressLabel != null)
        {
            if (isProgressing)
            {
                //Max level support
                if (data.maxLevelBaseXp == data.currentXp)
                {
                    progressLabel.text = string.Format("LVL UP: {0}%", 100);
                }
                else
                {
                    progressLabel.text = string.Format("LVL UP: {0} %", ExpProgressHelper(data));
                }
            }
            else
            {
                progressLabel.text = string.Format("EXP: {0}%", Mathf.FloorToInt(percentage * 100));
            }
        }
    }

    public void Animate(int initLevel, int finalLevel, float finalExpPercent)
    {
        _tweenFinished = false;
        this.finalExpPercent = finalExpPercent;

        int diffLevel = finalLevel - initLevel;

        // E.g. levels 1 to 10: the difference of 9 exceeds 4, so initLevel becomes 6 and only the
        // last four level fills play.
        if (diffLevel > EXP_BAR_MAX_LEVEL_ANIM_COUNT) // lets show 4 levels animation at most, don't make user wait too long
        {
            initLevel += (diffLevel - EXP_BAR_MAX_LEVEL_ANIM_COUNT);
        }

        // Starts from wherever Configure or a previous run left the current bar.
        UpdateProgressBar(initLevel, finalLevel, currentXpProgressBar.value, finalExpPercent, false, EXP_BAR_INITIAL_SPEED);
    }

    public void UpdateProgressBar(int currentLevel, int finalLevel, float barStart, float barEnd, bool isMaxedOut, float progressSpeed)
    {
        // Once a chain has ended or FinishTween has run, further calls do nothing until Animate
        // resets the flag.
        if (_tweenFinished)
            return;

        bool hasNextLevel = (currentLevel < finalLevel);
        // Intermediate levels tween to full (1); the final level tweens to barEnd, and the
        // projected bar is set to that same target.
        var barStartTemp = hasNextLevel ? EXP_BAR_TAIL : barEnd;
        projectedXpProgressBar.value = barStartTemp;

        DOTween
            .To(
                (tweenValue) =>
                {
                    currentXpProgressBar.value = tweenValue;
                },
                barStart,
                barStartTemp,
                progressSpeed
            )
            .OnStart(() =>
                {
                    //reached final level
                    if (!hasNextLevel && onTweenFinished != null)
                    {
                        onTweenFinished.Invoke();
                    }
                })
            .OnUpdate(() =>
                {
                    progressLabel.text = string.Format("LVL UP: {0} %", System.Math.Round(currentXpProgressBar.value * 100, MidpointRounding.AwayFromZero));
                })
            .OnComplete(() =>
                {
                    if (hasNextLevel)
                    {
                        // True when the next level is still not the final one.
                        bool isReachedFinalLevel = (currentLevel + 1 < finalLevel);
                        if (isReachedFinalLevel || !isMaxedOut)
                        {
                            // A halved speed below 0.3 snaps to 0.2: 0.5 halves to 0.25, so 0.2 is
                            // used, and each later level halves 0.2 to 0.1 and stays at 0.2.
                            float moreSpeed = (progressSpeed / EXP_BAR_SPEED_REDUCTION) < 0.3f ? EXP_BAR_MAX_SPEED : progressSpeed / EXP_BAR_SPEED_REDUCTION;
                            UpdateProgressBar(currentLevel + 1, finalLevel, EXP_BAR_HEAD, barEnd, isMaxedOut, moreSpeed);
                        }
                        else
                        {
                            _tweenFinished = true;
                        }
                    }
                    else
                    {
                        _tweenFinished = true;
                    }
                });
    }

    public void FinishTween()
    {
        // KillAll stops every running DOTween tween, not only this widget's, so the chain's
        // pending OnComplete callbacks do not run.
        DOTween.KillAll();
        currentXpProgressBar.value = finalExpPercent;

        progressLabel.text = string.Format("LVL UP: {0}%", Math.Round(finalExpPercent * 100, MidpointRounding.AwayFromZero));
        _tweenFinished = true;
    }

    public float ExpProgressHelper(UpgradeData data)
    {
        int levelXp = (data.projectedXp - data.projectedLevelBaseXp);
        int levelXpTotal = (data.projectedNextLevelBaseXp - data.projectedLevelBaseXp);
        int levelXpProgress = 0;

        // This is in case we sweep across two levels and the projected XP is the new level base XP
        if (levelXp != 0)
        {
            levelXpProgress = Mathf.FloorToInt(100f * levelXp / levelXpTotal);
        }

        // Whole levels gained count as 100 each, plus the floored percent into the projected
        // level. E.g. level 2 upgraded to 3 with projected XP 250 in a 200–400 level: 50/200 gives
        // 25, so the result is 100 + 25 = 125.
        return 100 * (data.upgradedLevel - data.currentLevel) + levelXpProgress;
    }

    [ContextMenu("Test bar")]
    public void TestAnimation()
    {
        currentXpProgressBar.value = 0.5f;
        // ContextMenu lets this run from the component's inspector menu, animating from a
        // half-full bar at level 1 to half-full at level 3.
        Animate(1, 3, 0.5f);
    }
}

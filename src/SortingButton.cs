/*
 * A set of small UI behaviours built on UILabel, UIButton and UICamera input messages: a label
 * that animates numeric changes copied from another label, buttons that add press audio,
 * press-and-hold timing, colour states, cycling sort states, one-shot clicks and visibility
 * toggling, handlers that show talisman effect tooltips or request news, and a trigger that
 * switches music. The components share no state; each keeps its own fields and is driven by Unity
 * callbacks (OnEnable, Update, LateUpdate) and by OnPress, OnClick and OnDrag messages. Timed
 * behaviour compares Time.time or Time.unscaledTime each frame with a timestamp stored when a
 * press or count began. Several handlers report hold, release and tap moments to the tutorial
 * manager fetched through the service locator.
 */
using System;
using System.Collections.Generic;
using Lornetro.Events;
using PathologicalGames;
using UnityEngine;
using LornetroServiceLocator = BlackcombServiceLocator;
using LornetroTutorialManager = BlackcombTutorialManager;

[RequireComponent(typeof(UILabel))]
public partial class BlackCountingLabel : MonoBehaviour
{
        /// <summary>
        /// Composite format applied to the counted float; with the default "{0:F0}" a value of 12.7
        /// is shown as 13. The start and final values are written with the prefix and suffix
        /// concatenated around it.
        /// </summary>
        public string formatStr = "{0:F0}";
    /// <summary>
    /// Polled every frame; when its text differs from lastTargetStr, a new count starts toward the
    /// number parsed from that text.
    /// </summary>
    public UILabel targetLabel;
    private string prefixStr = string.Empty;
    private string suffixStr = string.Empty;
    [Tooltip("If not 0, will begin the count from a fraction higher or lower, rather than from the last set value.")]
    public float countBeginFromFractionOfValue;
    [Tooltip("If not 0, will force start value to a minimum threshold.")]
    public int forceMinStartValue;
    /// <summary>
    /// Count duration is Clamp(constantCountDuration + countDurationPerValue * (end - start), 0,
    /// countDurationCap), so counting down shortens it and a result of 0 or less gives no
    /// animation.
    /// </summary>
    public float constantCountDuration = 1f;
    public float countDurationPerValue;
    public float countDurationCap = 10f;
    public MonoBehaviour enableWhileCountingUp;
    public MonoBehaviour enableWhileCountingDown;
    /// <summary>
    /// Maps the elapsed fraction of the duration to the interpolation weight between start and end
    /// values.
    /// </summary>
    public AnimationCurve countProgressCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    private UILabel label;
    /// <summary>
    /// Text most recently adopted as the target; comparing it with targetLabel.text is how a change
    /// is detected.
    /// </summary>
    private string lastTargetStr;
    /// <summary>
    /// Positive while a count runs; -1 marks a finished or instant set, which IsAnimating and
    /// GetCurrentValue both test.
    /// </summary>
    private float currentCountDuration;
    private float elapsedCountTime;
    private float currentCountStart;
    private float currentCountEnd;

    public bool IsAnimating
    {
        get
        {
            return currentCountDuration > 0f;
        }
    }
    private void OnEnable()
    {
        // Snaps to the current target without animating, so re-enabling the object does not replay
        // a count.
        label = GetComponent<UILabel>();
        SetTarget(targetLabel.text, true);
    }
    private void OnDisable()
    {
        // With a fractional start in use, the stored target and the target label are reset, so the
        // next non-empty value put into targetLabel differs from lastTargetStr and is counted up
        // again from the fractional start.
        if (countBeginFromFractionOfValue > 0f)
        {
            SetTarget(float.MinValue.ToString(), true);
            targetLabel.text = string.Empty;
        }
    }
    private void Update()
    {
        if (targetLabel == null) return;
        if (currentCountDuration > 0f)
        {
                        // Unscaled time keeps the count running while the game's time scale is
                        // paused or slowed.
                        elapsedCountTime += Time.unscaledDeltaTime;
            if (elapsedCountTime >= currentCountDuration)
            {
                // Marking the count finished before writing means GetCurrentValue now returns
                // currentCountEnd exactly.
                currentCountDuration = -1f;
                        label.text = string.Format(prefixStr + formatStr + suffixStr, currentCountEnd);
                if (enableWhileCountingUp != null)
                {
                                        enableWhileCountingUp.enabled = false;
                    // Besides disabling it, asks the count-up behaviour's GameObject to run any
                    // StopAllConnections method.
                    enableWhileCountingUp.SendMessage("StopAllConnections");
                }
                if (enableWhileCountingDown != null)
                {
                                        enableWhileCountingDown.enabled = false;
                }
            }
            else
            {
                label.text = string.Format(formatStr, GetCurrentValue());
            }
        }
        if (targetLabel.text != lastTargetStr)
        {
            float newValue = GetValue(targetLabel.text);
            // A change is applied instantly when a direction is set and the new value moves the
            // other way: with Up set, a drop from 100 to 80 snaps at once, while a rise to 120 is
            // animated.
            bool instant = direction != 0 && (newValue > GetCurrentValue() != (direction == Directionality.Up));
            SetTarget(targetLabel.text, instant);
        }
    }
    /// <summary>
    /// The animated path records the target, chooses a start value, computes the duration, shows
    /// the start value and enables the up or down indicator; the instant path cancels any count and
    /// shows the target text directly.
    /// </summary>
    private void SetTarget(string newStr, bool instant)
    {
        if (!instant)
        {
            lastTargetStr = newStr;
            currentCountEnd = GetValue(lastTargetStr);
            if (countBeginFromFractionOfValue == 0f)
            {
                // Starting from the value currently shown lets a new target interrupt a running
                // count without a visible jump.
                currentCountStart = GetCurrentValue();
            }
            else
            {
                float subtractAmount = currentCountEnd * countBeginFromFractionOfValue;
                // Example: end 100 and fraction 0.2 give a start of 80; with forceMinStartValue
                // 90, 80 is below it, so the start becomes Clamp(100 - 90, 1, max) = 10. With the
                // default 0, the start stays 80.
                currentCountStart = (currentCountEnd - subtractAmount < forceMinStartValue) ? Mathf.Clamp(currentCountEnd - forceMinStartValue, 1f, float.MaxValue) : currentCountEnd - subtractAmount;
            }
            elapsedCountTime = 0f;
            // Example: constant 1, per-value 0.01 and a span of 20 give 1.2 seconds, limited by
            // countDurationCap.
            currentCountDuration = Mathf.Clamp(constantCountDuration + countDurationPerValue * (currentCountEnd - currentCountStart), 0f, countDurationCap);
            label.text = string.Format(prefixStr + formatStr + suffixStr, currentCountStart);
            if (enableWhileCountingUp != null)
            {
                // At most one of the two indicators is enabled, and neither when start equals end.
                enableWhileCountingUp.enabled = (currentCountStart < currentCountEnd);
            }
            if (enableWhileCountingDown != null)
            {
                enableWhileCountingDown.enabled = (currentCountStart > currentCountEnd);
            }
            return;
        }
        // -1 stops Update from interpolating and makes GetCurrentValue return the new end value.
        currentCountDuration = -1f;
        lastTargetStr = newStr;
        currentCountEnd = GetValue(lastTargetStr);
        label.text = string.Format(prefixStr + formatStr + suffixStr, lastTargetStr);
        if (enableWhileCountingUp != null)
        {
            enableWhileCountingUp.enabled = false;
            enableWhileCountingUp.SendMessage("StopAllConnections");
        }
        if (enableWhileCountingDown != null)
        {
            enableWhileCountingDown.enabled = false;
        }
    }
    /// <summary>
    /// Convert.ToSingle parses with the current culture; text that is not a number (for example the
    /// empty label) yields 0 through the FormatException handler.
    /// </summary>
    private float GetValue(string valStr)
    {
        try
        {
            return Convert.ToSingle(valStr);
        }
        catch (FormatException)
        {
            return 0f;
        }
    }
    private float GetCurrentValue()
    {
        // Outside a count the final value is authoritative.
        if (currentCountDuration <= 0f)
        {
            return currentCountEnd;
        }
        // Example: start 80, end 100, duration 1.2 and elapsed 0.6 on the linear curve give Lerp
        // at 0.5, which is 90.
        return Mathf.Lerp(currentCountStart, currentCountEnd, countProgressCurve.Evaluate(elapsedCountTime / currentCountDuration));
    }
        public void SetCountLabelPrefixSuffix(string prefix, string suffix)
    {
        // Null and empty inputs both become the empty string, so string concatenation with the
        // format always succeeds.
        prefixStr = (string.IsNullOrEmpty(prefix) ? string.Empty : prefix);
        suffixStr = (string.IsNullOrEmpty(suffix) ? string.Empty : suffix);
    }
}
/// <summary>
/// Adds click and press sounds to UIButton and runs the onPress delegates once a press has lasted
/// longer than the tap-hold time.
/// </summary>
public class ClickPressAudioButton : UIButton
{
    public GameObject onClickAudioSource;
    public GameObject onPressAudioSource;
    public List<EventDelegate> onPress = new List<EventDelegate>();
    private UIScrollView scrollView;
    private bool isBeingPressed;
    private bool onPressedCalled;
    private bool isBeingClicked;
    private float pressTime;
    
    /// <summary>
    /// When true, new presses are not timed, so onPress delegates and press audio do not fire for
    /// them.
    /// </summary>
    public bool clickBlockedOverride { get; set; }

    protected override void OnClick()
    {
        base.OnClick();
        isBeingClicked = true;
        // The sound is skipped when no AudioManager singleton exists.
        if (onClickAudioSource != null && Singleton<AudioManager>.Exists)
            Singleton<AudioManager>.Instance.PlaySound(onClickAudioSource, this.transform);
        isBeingClicked = false;
    }

    protected override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
        if (isPressed && !clickBlockedOverride)
        {
            // Scaled Time.time is stored, so the hold threshold stretches while the time scale is
            // slowed.
            pressTime = UnityEngine.Time.time;
            isBeingPressed = true;
        }
    }

    private void LateUpdate()
    {

        if (isBeingPressed)
        {
            float heldSeconds = UnityEngine.Time.time - pressTime;
            // TapHoldDisplayTime is divided by 100 to get seconds; a value of 50 means the hold
            // fires after 0.5 s.
            if (heldSeconds > Lornetro.GlobalVars.TapHoldDisplayTime / 100f)
            {
                if (this.onPress != null && this.onPress.Count > 0 && !this.onPressedCalled)
                {
                    // onPressedCalled guards against executing the delegates twice for the same
                    // press.
                    this.onPressedCalled = true;
                    EventDelegate.Execute(this.onPress);
                    if (this.onPressAudioSource != null && !this.isBeingClicked)
                        Singleton<AudioManager>.Instance.PlaySound(this.onPressAudioSource, this.transform);
                }
                // Timing state is cleared once the threshold passes, whether or not any delegate
                // ran, so each press triggers at most once.
                this.isBeingPressed = false;
                this.onPressedCalled = false;
            }
        }
    }
}

/// <summary>
/// Swaps the UIButton's normal colour among a configured list by index, remembering the original to
/// restore it.
/// </summary>
[RequireComponent(typeof (UIButton))]
public class ColorStateButton : MonoBehaviour
{
  public Color[] colors;
  [Tooltip("Check this if you want to use UIButton's Normal color as the first color in colors array.")]
  public bool useFirstColorFromButton;
  private UIButton uiButton;
  private Color defaultColor;
  
  private void Awake()
  {
    this.uiButton = this.GetComponent<UIButton>();
    // Cached before any SetState call, so ResetToDefaultColor restores the colour the button had
    // at Awake.
    this.defaultColor = this.uiButton.defaultColor;
    if (!this.useFirstColorFromButton || this.colors.Length <= 0)
      return;
    this.colors[0] = this.defaultColor;
  }

  public void SetState(int state)
  {
    // Indices outside the colours array are ignored and the current colour is kept.
    if (state >= this.colors.Length || state < 0)
      return;
    this.uiButton.defaultColor = this.colors[state];
  }

  public void ResetToDefaultColor()
  {
    this.uiButton.defaultColor = this.defaultColor;
  }
}

/// <summary>
/// Sends a news-request event on the EventBus whenever the object receives a click message.
/// </summary>
public class NewsButtonHandler : MonoBehaviour
{
    public void OnClick()
    {
        Singleton<EventBus>.Instance.Send(new OnNewsRequestedEvent());
    }
}

/// <summary>
/// Turns OnPress, OnDrag and per-frame timing into click, hold, release and drag callbacks. A
/// short, nearly still press is a click; a press held past triggerThreshold plus holdLoadingTime
/// fires the hold, and the release after a hold fires the release callback.
/// </summary>
public class PressAndHoldButton : MonoBehaviour
{
    public bool allowHoldOnDrag;
    public bool ignoreTimeScale;
    public bool instant;
    /// <summary>
    /// Extra seconds after triggerThreshold before the hold fires; with the defaults a hold needs
    /// 0.4 s.
    /// </summary>
    private float holdLoadingTime = 0.1f;
    public float triggerThreshold = 0.3f;
    private bool isEnabled = true;
    private BoxCollider bCollider;
    private UIWidget buttonWidget;
    private bool isBeingPressed;
    private bool holdActionActive;
    private Vector2 releasePosition;
    private Vector2 pressPosition;
    private float releaseTime;
    private float clickTime;
    private float clickChecker;
    private float clickDiff;
    private float totalClickTimeInSec;
    private float draggingToleranceX;
    private float draggingToleranceY;
    private bool dragging;
    public Action<int, int> OnHoldAction;
    public Action OnReleaseAction;
    public Action OnClickAction;
    public Action<Vector2> OnDragAction;
    
    public bool IsEnabledOverride { get; private set; }

    public bool clickBlockedOverride { get; set; }

    public bool holdBlockedOverride { get; set; }

    public bool onlyHoldAllowedOverride { get; set; }

    protected virtual void Awake()
    {
        this.IsEnabledOverride = true;
        this.clickBlockedOverride = false;
        this.holdBlockedOverride = false;
        this.onlyHoldAllowedOverride = false;
        this.bCollider = this.GetComponent<BoxCollider>();
        // Drag tolerance is half the collider size in each axis; a 200 by 80 collider allows 100
        // px horizontal and 40 px vertical movement for a click.
        this.draggingToleranceX = this.bCollider.size.x / 2f;
        this.draggingToleranceY = this.bCollider.size.y / 2f;
        this.buttonWidget = this.gameObject.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Both press and release timestamps come from this property, so they always use the same
    /// clock.
    /// </summary>
    private float CurrentTime
    {
        
        get
        {
            if (this.ignoreTimeScale)
                return Time.unscaledTime;
            return Time.time;
        }
    }

    private void Update()
    {

        this.CheckForPressAndHold();
    }

    public virtual void Enable(bool enable)
    {
        // While the override is off, requests to enable are ignored; disabling always goes
        // through.
        if (!this.IsEnabledOverride && enable)
            return;
        if (this.isEnabled != enable)
        {
            this.isEnabled = enable;
            if (this.buttonWidget != null)
                this.buttonWidget.alpha = 1f;
        }
    }

    public void SetEnabledOverride(bool isEnabled)
    {

        // Disabling forces isEnabled false and then leaves the override off, so later Enable(true)
        // calls have no effect until the override is set back on.
        if (!isEnabled)
        {
            this.IsEnabledOverride = true;
            this.Enable(false);
        }
        this.IsEnabledOverride = isEnabled;
    }

    public void SetEnabledOverrideAndAlpha(bool isEnabled)
    {

        // The widget is fetched again if Awake did not find one, so the call works on objects set
        // up later.
        if (this.buttonWidget == null)
            this.buttonWidget = this.gameObject.GetComponent<UIWidget>();
        if (!isEnabled)
        {
            if (this.buttonWidget != null)
                this.buttonWidget.alpha = 0f;
            else
                GARLETORDebug.LogError("buttonWidget is null");
            this.IsEnabledOverride = true;
            this.Enable(false);
        }
        else if (this.buttonWidget != null)
            this.buttonWidget.alpha = 1f;
        else
            GARLETORDebug.LogError("buttonWidget is null");
        this.IsEnabledOverride = isEnabled;
    }

    private void CheckForPressAndHold()
    {
        // Hold progress is only measured when holds are not blocked and, unless allowHoldOnDrag is
        // set, no drag has happened since the press.
        if (!this.holdBlockedOverride && (this.allowHoldOnDrag || !this.dragging))
        {
            this.clickChecker = this.CurrentTime;
            this.clickDiff = this.clickChecker - this.clickTime;
            // clickTime of 0 means no pending hold, which is how a hold or click already handled
            // is kept from firing again.
            if (this.clickTime != 0f && this.isBeingPressed && this.clickDiff > this.triggerThreshold)
            {
                // Example: held 0.45 s with threshold 0.3 and loading 0.1 gives (0.45 - 0.3) / 0.1
                // = 1.5, so the hold fires.
                float holdProgress = (this.clickDiff - this.triggerThreshold) / this.holdLoadingTime;
                if (holdProgress >= 1f)
                {
                    this.clickTime = 0.0f;
                    if (this.bCollider != null)
                    {
                        // The callback receives half the collider width and height, rounded down.
                        if (this.OnHoldAction != null)
                            this.OnHoldAction(Mathf.FloorToInt(this.bCollider.size.x / 2f), Mathf.FloorToInt(this.bCollider.size.y / 2f));
                        this.holdActionActive = true;
                        LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent("HoldEvent", string.Empty);
                    }
                }
            }
        }
        // Once a hold is active, the press is treated as ended when no touches remain, even if no
        // release message arrives.
        if (this.holdActionActive && Input.touchCount == 0)
            this.isBeingPressed = false;
        if (this.isBeingPressed || !this.holdActionActive)
            return;
        // Release fires here when the press ended by losing touches, or when OnPress(false) left
        // holdActionActive set because clicks were blocked.
        this.holdActionActive = false;
        if (this.OnReleaseAction != null)
            this.OnReleaseAction();
        LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent("ReleaseEvent", string.Empty);
    }

    public void OnPress(bool press)
    {
        // Instant mode skips all timing: press fires the hold and release fires the release
        // straight away, with no click detection.
        if (this.instant)
        {
            if (press)
            {
                if (this.bCollider != null)
                {
                    if (this.OnHoldAction != null)
                        this.OnHoldAction(Mathf.FloorToInt(this.bCollider.size.x / 2f), Mathf.FloorToInt(this.bCollider.size.y / 2f));
                    LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent("HoldEvent", string.Empty);
                }
            }
            else
            {
                if (this.OnReleaseAction != null)
                    this.OnReleaseAction();
                LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent("ReleaseEvent", string.Empty);
            }
        }
        else
        {
            if (press)
            {
                this.pressPosition = UICamera.lastTouchPosition;
                // Starting the timestamp arms CheckForPressAndHold for the next frames.
                this.clickTime = this.CurrentTime;
                this.isBeingPressed = true;
            }
            else
            {
                // Releasing clears the drag flag, so the next press can measure a hold again.
                this.dragging = false;
                this.isBeingPressed = false;
                this.releasePosition = UICamera.lastTouchPosition;
                this.releaseTime = this.CurrentTime;
                this.totalClickTimeInSec = this.releaseTime - this.clickTime;
                Vector2 dragDelta = this.pressPosition - this.releasePosition;
                if (!this.clickBlockedOverride)
                {
                    // A click needs clicks to be allowed, a press shorter than triggerThreshold,
                    // and movement within the tolerance on both axes; the callback also requires
                    // isEnabled.
                    if (!this.onlyHoldAllowedOverride && this.totalClickTimeInSec < this.triggerThreshold && (Mathf.Abs(dragDelta.x) < this.draggingToleranceX && Mathf.Abs(dragDelta.y) < this.draggingToleranceY))
                    {
                        this.clickTime = 0.0f;
                        if (this.isEnabled && this.OnClickAction != null)
                            this.OnClickAction();
                    }
                    if (this.holdActionActive)
                    {
                        // Clearing the flag here stops CheckForPressAndHold from sending a second
                        // release for the same hold.
                        this.holdActionActive = false;
                        if (this.OnReleaseAction != null)
                            this.OnReleaseAction();
                        LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent("ReleaseEvent", string.Empty);
                    }
                }
                else
                    LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent(TutorialEvents.TAP, string.Empty);
            }
        }
    }

    /// <summary>
    /// Marks the press as a drag, which halts hold timing until release, and forwards the delta.
    /// </summary>
    public void OnDrag(Vector2 delta)
    {
        this.dragging = true;
        if (this.OnDragAction != null)
            this.OnDragAction(delta);
    }
}
/// <summary>
/// Cycles a sort toggle through its states on click, showing the indicator object for the current
/// state and notifying the owner afterwards.
/// </summary>
public class SortingButton : MonoBehaviour
{
    private UIButton button;
    public int stateCount;
    [UnityEngine.SerializeField]
    private GameObject[] stateIndicator = new GameObject[3];
    private Action OnClickAction;
    [TalviNia.Tags.RagTag("Btn_Label")]
    private UILabel buttonLabel;

    public int Value { get; private set; }

    public int SortingValue { get; private set; }

    public void Configure(string label, int sortingValue, int value, Action OnClickAction)
    {
        this.Value = value;
        // The indicator is updated from the incoming value before stateCount is set, so Configure
        // shows the right object for values inside the indicator array.
        this.SetButtonState();
        this.SortingValue = sortingValue;
        this.buttonLabel.text = TalviNia.LocManager.Instance.GetLocString(label);
        // stateCount is fixed at 3 here, overriding any serialized value, so OnClick cycles 0, 1,
        // 2.
        this.stateCount = 3;
        this.OnClickAction = OnClickAction;
    }

    private void SetButtonState()
    {

        this.DisableAllIndicators();
        // Values past the end of the indicator array leave every indicator hidden.
        if (this.stateIndicator.Length <= this.Value)
            return;
        this.stateIndicator[this.Value].SafeSetActive(true);
    }

    public void OnClick()
    {
        // Increments and wraps: with three states, Value 2 becomes 0 and Value 0 becomes 1.
        this.Value = this.Value + 1 <= this.stateCount - 1 ? this.Value + 1 : 0;
        this.SetButtonState();
        if (this.OnClickAction != null)
            this.OnClickAction();
    }

    public void DisableAllIndicators()
    {
        for (int index = 0; index < this.stateIndicator.Length; ++index)
        {
            if (this.stateIndicator.Length > index)
                this.stateIndicator[index].SafeSetActive(false);
        }
    }
}

/// <summary>
/// Shows a talisman effect tooltip while pressed, creating the tooltip the first time it is needed.
/// </summary>
public class TalismanInfoButtonHandler : MonoBehaviour
{
    [SerializeField]
    private Transform toolTipPrefab;
    private Tooltip toolTip;
    private TalismanInfoPanel infoPanel;

    private void Awake()
    {
        this.infoPanel = this.GetComponentInParent<TalismanInfoPanel>();
    }

    private void OnPress(bool isPressed)
    {
        // Nothing happens when no TalismanInfoPanel is found among the parents.
        if (this.infoPanel == null)
            return;
        if (this.toolTip == null)
        {
            // The tooltip is created once, parented to the info panel and hidden, then reused on
            // later presses.
            Transform transform = UnityEngine.Object.Instantiate<Transform>(this.toolTipPrefab);
            transform.parent = this.infoPanel.transform;
            this.toolTip = transform.GetComponent<Tooltip>();
            this.toolTip.gameObject.SetActive(false);
        }
        // A press while the tooltip is already visible, or any release, hides it.
        if (isPressed && !this.toolTip.gameObject.activeSelf)
        {
            TalismanEffectViewModel talismanEffectViewModel = new TalismanEffectViewModel(this.infoPanel.TalismanViewModel.EffectDefinition);
            this.toolTip.Configure(talismanEffectViewModel.Name, talismanEffectViewModel.Description, this.gameObject.transform.position, UIWidget.Pivot.BottomLeft, 0, 0, null, 300);
            this.toolTip.gameObject.SetActive(true);
        }
        else
            this.toolTip.gameObject.SetActive(false);
    }
}

public partial class TalismanTooltipButtonHandler : MonoBehaviour
{
    private Tooltip toolTip;
    private TalismanInfoPanel infoPanel;

    /// <summary>
    /// Pivot Left is set in the constructor, so it is the starting value when the component is
    /// created.
    /// </summary>
    public TalismanTooltipButtonHandler()
    {
        this.pivot = UIWidget.Pivot.Left;
    }

    private void Awake()
    {
        this.infoPanel = this.GetComponentInParent<TalismanInfoPanel>();
    }

    private void OnPress(bool isPressed)
    {
        // Without a parent info panel the press is ignored.
        if (this.infoPanel == null)
            return;
        if (isPressed)
            this.TriggerToolTip();
        else
            this.DestroyToolTip();
    }

    private void TriggerToolTip()
    {
        // Each press spawns a fresh tooltip from the UI tooltip pool as a child of this transform,
        // and release closes it.
        Transform transform = PoolManager.Pools[Lornetro.GlobalVars.UI_TOOLTIP_POOL_NAME].Spawn(Lornetro.GlobalVars.TALISMAN_TOOLTIP_PREFAB_NAME, this.transform);
        Vector3 tooltipOffset = new Vector3(0.0f, 0.0f, 0.0f);
        TalismanEffectViewModel talismanEffectViewModel = new TalismanEffectViewModel(this.infoPanel.TalismanViewModel.EffectDefinition);
        this.toolTip = transform.GetComponent<Tooltip>();
        // The tooltip takes the info panel widget's depth, and is placed at this transform's
        // position.
        this.toolTip.Configure(talismanEffectViewModel.Name, talismanEffectViewModel.Description, this.transform.position + tooltipOffset, this.pivot, 0, 0, PoolManager.Pools[Lornetro.GlobalVars.UI_ATLAS_POOL_NAME], this.infoPanel.gameObject.GetComponent<UIWidget>().depth);
        LornetroServiceLocator.Get<LornetroTutorialManager>().SendTutorialEvent("TapEvent", string.Empty);
    }

    private void DestroyToolTip()
    {
        if (this.toolTip == null)
            return;
        // Clearing the reference stops a second release from closing the tooltip again.
        this.toolTip.Close();
        this.toolTip = null;
    }
}

/// <summary>
/// Shows or hides a set of objects each time the required UIButton is clicked, starting from
/// visibleByDefault.
/// </summary>
[RequireComponent(typeof (UIButton))]
public class ToggleVisibilityButtonHandler : MonoBehaviour
{
  [SerializeField]
  private bool visibleByDefault;
  [SerializeField]
  private GameObject[] objects;
  private UIButton btn;
  private bool isVisible;
  
  private void OnEnable()
  {
    this.btn = this.GetComponent<UIButton>();
    // Registered on every enable; OnDisable clears the list, so the callback is not added twice.
    this.btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.ToggleVisiblity)));
    // The state is pre-inverted so the toggle below leaves the objects at visibleByDefault.
    this.isVisible = !this.visibleByDefault;
    this.ToggleVisiblity();
  }

  private void OnDisable()
  {
    // Clear removes every onClick delegate on the button, not only the one added here.
    this.btn.onClick.Clear();
  }

  private void ToggleVisiblity()
  {
    this.isVisible = !this.isVisible;
    for (int index = 0; index < this.objects.Length; ++index)
      this.objects[index].SetActive(this.isVisible);
  }
}

/// <summary>
/// A UIButton that accepts one click and ignores the rest until it is re-enabled or, with
/// reEnableClick, until a delay passes.
/// </summary>
public class UIOneClickButton : UIButton
{
    private bool isClicked;
    public bool reEnableClick;

    protected override void OnEnable()
    {
        // Enabling and disabling both clear the lock, so a reused button always starts clickable.
        this.isClicked = false;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        this.isClicked = false;
        base.OnDisable();
    }

    protected override void OnClick()
    {
        if (this.isClicked)
            return;
        this.isClicked = true;
        base.OnClick();
        // Unity cannot start coroutines on an inactive object, so in that case the lock stays
        // until the button is enabled again.
        if (!this.reEnableClick || !this.gameObject.activeInHierarchy)
            return;

        // Clears the lock after the 1f delay given to Coroutines.Delay.
        this.StartCoroutine(Coroutines.Delay(1f, () => {
            this.isClicked = false;
        }));
    }
}

/// <summary>
/// Switches music when the trigger begins, then reports completion at once.
/// </summary>
public class EndAudioTrigger : EventTrigger
{
    [SerializeField]
    private string screenName;
    [SerializeField]
    private AudioClip audioClip;
    [SerializeField]
    private bool resumeScreenMusic = true;

    public override void Begin()
    {
        // When no AudioManager exists the music step is skipped, but completion is still
        // dispatched.
        if (Singleton<AudioManager>.Exists)
        {
            if (this.resumeScreenMusic)
                Singleton<AudioManager>.Instance.PlayScreenMusic(this.screenName);
            else
                Singleton<AudioManager>.Instance.PlayFrontEndMusic(this.audioClip);
        }
        // Completion is dispatched in the same call, so the trigger never waits for the music.
        this.DispatchComplete();
    }

    public override void End()
    {
    }
}

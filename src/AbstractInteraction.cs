using UnityEngine;
using System.Collections;
using Lornetro;

/// <summary>
/// Defines a gameplay interaction.
/// </summary>
public abstract partial class AbstractInteraction : MonoBehaviour
{
	/// <summary>
	/// This is a half-width in degrees. Direction values are used as angles, so a direction of 90
	/// accepts 67.5 to 112.5.
	/// </summary>
	public const float SWIPE_ANGLE_LIMIT = 22.5f;
	/// <summary>
	/// Time after while InputBlock is open, still eligible to update the score.
	/// Timed used to produce less profound failures due to latency and timimg.
	/// </summary>
	public const float GRACE_TIME = 0f; // 0 delay is best.
	/// <summary>
	/// With 0, the first frame past TotalTimeLength raises the counter to 1, which already exceeds
	/// the limit.
	/// </summary>
	public const int GRACE_FRAME_COUNT = 0;
	private int currentGraceFrameCount = 0;

	protected InteractionFXDriver fxDriver;

	public System.Action OnFinish { get; set; }
	public System.Action OnReachOkEvent { get; set; }
	public System.Action OnReachGoodEvent { get; set; }
	public System.Action OnReachPerfectEvent { get; set; }
	public InteractionData Data { get; protected set; }
	public VisualPlayerAgent Agent { get; set; }
	public VisualPlayerAgent Target { get; set; }
	protected CharacterAnimator animator { get { return Agent.characterAnimator; } }
	
	/// <summary>
	/// Is the interaction playing?
	/// </summary>
	public bool IsPlaying { get; protected set; }
	/// <summary>
	/// The points scored by player in this interaction.
	/// </summary>
	public int Score { get; protected set; }
	/// <summary>
	/// How the interaction ended.
	/// </summary>
	public virtual int Result {	get { return (int)ScoreTier; } }
	public GameObject screenFlash { get; set; }

	public float ElapsedTime { get; protected set; }
	/// <summary>
	/// Is a window is open for player to input?
	/// </summary>
	public bool IsInputTime { get { return ElapsedTime > AnticipationTimeLength; } }
	/// <summary>
	/// The total duration of the window for player input.
	/// </summary>
	public float InputTimeLength { get { return Data.inputTimeLength; } }
	/// <summary>
	/// With the default data, 0.5 + 1.0 gives 1.5 seconds.
	/// </summary>
	public float TotalTimeLength { get { return Data.inputTimeLength + Data.anticipationTimeLength; } }
	public float TotalGraceTimeLength { get { return TotalTimeLength; } }
	public float AnticipationTimeLength { get { return Data.anticipationTimeLength; } }
	/// <summary>
	/// This is negative during anticipation.
	/// </summary>
	public float ElapsedInputTime { get { return ElapsedTime - Data.anticipationTimeLength; } }
	/// <summary>
	/// The interaction will terminate after the specified duration has elapsed. 
	/// </summary>
	public bool IsAutoResult { get; set; }
	/// <summary>
	/// This is a different player connected over the network.
	/// </summary>
	public bool IsRemotePlayer { get; set; }
	/// <summary>
	/// This an interaction being replayed.
	/// </summary>
	public bool IsReplay { get; set; }
	/// <summary>
	/// This was initiated locally by the running player.
	/// </summary>
	public bool IsLocalPlayer { get { return !IsRemotePlayer && !IsAutoResult && !IsReplay; } }
	/// <summary>
	/// Was avery interval in the interaction timing reached?
	/// </summary>
	public bool DidReachPerfect { get; protected set; }
	/// <summary>
	/// Was every interval in the interaction timing reached?
	/// </summary>
	public bool DidReachGood { get; protected set; }
	/// <summary>
	/// Was every interval in the interaction timing reached?
	/// </summary>
	public bool DidReachOk { get; protected set; }
	/// <summary>
	/// Did any input done to interaction.
	/// </summary>
	public bool WasAnyInput { get; protected set; }

	/// <summary>
	/// Prepares the interaction for execution with config data. Should only be called once
	/// per instance.
	/// </summary>
	/// <param name="data">Config data to specify how the interaction functions.</param>
	public virtual void Init(InteractionData data) {
		Data = data;
		// Begin calls fxDriver.PrepareEvents, so Init must run before Begin.
		fxDriver = new InteractionFXDriver(this);

		if (IsLocalPlayer) {
			RegisterVFXs ();
		}

		// The tier stays INVALID until it is evaluated or overridden.
		ScoreTier = InteractionResultType.INVALID;

		GameplayScreen gameplayScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
		if(gameplayScreen.screenFlash != null){
			gameplayScreen.screenFlash.SetActive(false);
		}
	}

	protected virtual void RegisterVFXs () {}
	
	/// <summary>
	/// Start the interaction after calling Init().
	/// </summary>
	public virtual void Begin() {
		fxDriver.PrepareEvents ();
		IsPlaying = true;
		// All reach flags start true. When the result is not automatic, Update finishes the
		// interaction only while DidReachPerfect is true.
		DidReachPerfect = true;
		DidReachGood = true;
		DidReachOk = true;
		
		// Local players get input and timed events, and replays get only timed events. Remote and
		// auto-result interactions get neither and rely on Update to time out.
		if (IsLocalPlayer) {
			AddInputListeners();
			RegisterTimeEvents();
		} else if (IsReplay) {
			RegisterTimeEvents();
		}

		GameplayScreen gameplayScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
		if(gameplayScreen.screenFlash != null){
			gameplayScreen.screenFlash.SetActive(false);
		}
	}
	
	public void FlashScreen() {
		GameplayScreen gameplayScreen = GameplayServiceLocatorHelper.Get<GameplayScreen>();
		gameplayScreen.FlashScreen(false);
	}
	
	/// <summary>
	/// End the interaction.
	/// </summary>
	public virtual void Finish() {
		IsPlaying = false;

		// This mirrors Begin, which adds listeners only for the local player.
		if (IsLocalPlayer) {
			RemoveInputListeners();
		}
	}

	protected virtual void Update () {
		// While paused nothing advances. Scaled deltaTime means slow motion stretches the
		// interaction.
		if (!IsPlaying || Time.timeScale == 0f) {
			return;
		}

		ElapsedTime += Time.deltaTime;
		if (ElapsedTime > TotalTimeLength) { // Input period has ended.
			// && binds tighter than ||. An auto-result interaction finishes on the first frame
			// past the total time. Otherwise it finishes only once the grace check passes and
			// DidReachPerfect is true. Finish clears IsPlaying, so this runs once.
			if (IsAutoResult || (++currentGraceFrameCount > GRACE_FRAME_COUNT || ElapsedTime > TotalGraceTimeLength) && DidReachPerfect) {
				Finish();
			}
		}
	}

	/// <summary>
	/// Make interaction responsive to input events.
	/// </summary>
	public void AddInputListeners()
	{
		// Each call adds another subscription, so adding twice doubles every callback until the
		// listeners are removed twice.
		EasyTouch.On_TouchDown += new EasyTouch.TouchDownHandler(OnTouch);
		EasyTouch.On_SwipeEnd += new EasyTouch.SwipeEndHandler(OnSwipeOrDragEnd);
		EasyTouch.On_TouchUp += new EasyTouch.TouchUpHandler(OnTouchUp);
		EasyTouch.On_DragEnd += new EasyTouch.DragEndHandler(OnSwipeOrDragEnd);
	}

	/// <summary>
	/// Make interaction ignore input events.
	/// </summary>
	public void RemoveInputListeners()
	{
		// The new delegate instances remove the earlier ones, because delegates compare equal by
		// target and method.
		EasyTouch.On_TouchDown -= new EasyTouch.TouchDownHandler(OnTouch);
		EasyTouch.On_SwipeEnd -= new EasyTouch.SwipeEndHandler(OnSwipeOrDragEnd);
		EasyTouch.On_TouchUp -= new EasyTouch.TouchUpHandler(OnTouchUp);
		EasyTouch.On_DragEnd -= new EasyTouch.DragEndHandler(OnSwipeOrDragEnd);
	}

	public virtual void OnTouch(Gesture gesture) {}
	public virtual void OnTouchUp(Gesture gesture) {}
	public virtual void OnSwipeOrDragEnd(Gesture gesture) {}

	/// <summary>
	/// Evaluates player input.
	/// If a step has been passed, the resulting score tier will be an invalid tier.
	/// </summary>
	protected abstract void EvaluateInput();
	
	protected virtual void RegisterFX (InteractionFX fx) {
		float time = 0f;
		GetVFXTimeOffset(fx, ref time);
		time += fx.triggerOffset;
		// If GetVFXTimeOffset does not recognise the trigger, time stays 0, so the FX fires at
		// triggerOffset. A negative total, such as -0.2, is clamped to 0.
		if (time < 0) {
			time = 0;
		}
		fxDriver.Register(fx, time);
	}
	
	public void FireFX (InteractionFX fx) {
		fx.FireFX (this);
	}
	
	/// <summary>
	/// Convert a symbol into an number the represents a time in the interaction.
	/// </summary>
	/// <returns><c>true</c>, if time offset was gotten, <c>false</c> otherwise.</returns>
	/// <param name="vfx">Vfx.</param>
	/// <param name="time">Time.</param>
	protected virtual bool GetVFXTimeOffset(InteractionFX vfx, ref float time) {
		FXTriggerEvent triggerEvent = vfx.triggerEvent;

		// The base class knows only ON_ENTER_ANTIC. Any other trigger returns false and leaves
		// time unchanged.
		switch(triggerEvent) {
		default:
			return false;

		case FXTriggerEvent.ON_ENTER_ANTIC:
			time = 0f;
			return true;
		}
	}
	
	public static bool IsAngleInLimit(float angle, InteractionSwipeDirection direction) {
		if(direction == InteractionSwipeDirection.ANY) {
			return true;
		} else {
			return Mathf.Abs(angle - (int)direction) <= SWIPE_ANGLE_LIMIT;
		}
	}

	public void OverrrideResult(InteractionResultType result) {
		ScoreTier = result;
	}

	protected virtual void RegisterTimeEvents() { }

	protected void RegisterTimeEvent (float timeDelay, System.Action timeEventCallback) {
		StartCoroutine(PrepareTimeEvent(timeDelay, timeEventCallback));
	}
	
	IEnumerator PrepareTimeEvent(float timeDelay, System.Action timeEventCallback) {
		// The delay is in scaled time, so timed events also stretch under slow motion.
		yield return new WaitForSeconds(timeDelay);

		if (timeEventCallback != null) {
			timeEventCallback();
		}
	}

	protected void OnReachPerfectHandler() {
		DidReachPerfect = true;

		if (OnReachPerfectEvent != null) {
			OnReachPerfectEvent();
		}
	}

	protected void OnReachGoodHandler() {
		DidReachGood = true;

		if (OnReachGoodEvent != null) {
			OnReachGoodEvent();
		}
	}
	
	protected void OnReachOkHandler() {
		DidReachOk = true;

		if (OnReachOkEvent != null) {
			OnReachOkEvent();
		}
	}
	
	protected class InputBlockResult {
		public bool hasClicked;
		public InteractionResultType scoreTier;
	}
}

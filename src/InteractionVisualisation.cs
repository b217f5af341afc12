/*
 * Drives a timeline display for one interaction: Setup splits a 300-unit width by time into an
 * anticipation part and an input part, builds the visual component matching the interaction type
 * and sizes both timeline textures. Begin subscribes to the interaction's input events and starts
 * moving the time marker each frame. Finish unsubscribes and hides the display two seconds later.
 * In between, input events go to the visual component, which turns them into marks or fills.
 */
using UnityEngine;
using Lornetro;

/// <summary>
/// Serializable so Unity can store and edit these hint settings in the inspector.
/// </summary>
[System.Serializable]
public class InteractionHintData {
	public enum FingerTapEvent { None, Always, OnReachPerfect }

	public InteractionType interactionType;
	public FingerTapEvent fingerEvent;
	public string locID_hintText;
	public SimpleUILinkage iconSprite;
}

public class InteractionVisualisation : MonoBehaviour {
	public GameObject timeMarker;
	public GameObject timelineInput;
	public GameObject timelineAntic;
	public GameObject interactionInstruction;
	public UILabel timeLabel;
	public GameObject visualisationContainer;

	private AbstractInteraction interaction;
	private AbstractInteractionVisual interactionVisual;
	private bool isPlaying;
	private float speed;
	private float markerPos;
	private const float TIME_TO_LIVE = 2f;

	public GameObject inputBlockAny;
	public GameObject inputBlockRoulette;
	private float width = 300;

	/// <summary>
	/// Shifts this object left by half the width so the timeline is centred on its parent.
	/// </summary>
	private void Start() {
		Vector3 pos = this.transform.localPosition;
		pos.x = -width / 2f;
		this.transform.localPosition = pos;
	}

	public void Setup(AbstractInteraction interaction) {
		this.interaction = interaction;
		// Speed is pixels per second of total time: with total 5 and input 2, speed is 60,
		// inputWidth 120 and anticWidth 180, so the input phase starts at x 180.
		speed = width / interaction.TotalTimeLength;

		float inputWidth = 0;
		float anticWidth = 0;
		// Both widths stay zero when the total time is not positive.
		if(interaction.TotalTimeLength > 0) {
			inputWidth = width * interaction.InputTimeLength / interaction.TotalTimeLength; 
			anticWidth = width - inputWidth;
		}
		
		CreateVisual(interaction, inputWidth, anticWidth);
		ScaleTimelines(interaction, inputWidth, anticWidth);
	}

	private void CreateVisual(AbstractInteraction interaction, float inputWidth, float anticWidth) {
		// DestroyImmediate removes the previous visual before the new one is added, so the
		// container holds only the current one.
		foreach(Transform child in visualisationContainer.transform) { GameObject.DestroyImmediate(child.gameObject); }
				
		GameObject go = new GameObject();
		go.transform.parent = visualisationContainer.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = new Vector3(anticWidth, 0, 0);
		go.name = "Visualising ";
		
		// The component type comes from the interaction-type table; its host sits at anticWidth so
		// that local x 0 lines up with the start of the input phase.
		System.Type visualType = InteractionManager.GetInteractionInfoFromEnumType(interaction.Type).visualType;
		interactionVisual = go.AddComponent(visualType) as AbstractInteractionVisual;
		interactionVisual.Create(this, interaction, inputWidth);
	}

	private void ScaleTimelines(AbstractInteraction interaction, float inputWidth, float anticWidth) {
		timelineAntic.GetComponent<UITexture>().width = (int)anticWidth;
		timelineInput.GetComponent<UITexture>().width = (int)(width - anticWidth);
		Vector3 pos = timelineInput.transform.localPosition;
		pos.x = anticWidth;
		timelineInput.transform.localPosition = pos;
	}

	private void OnInteractionInput(InteractionResultType resultType, float[] param) {
		interactionVisual.OnInteractionInput(this, resultType, param);
	}

	/// <summary>
	/// Begin and Finish pair up the OnInput subscription, so the visual receives input only between
	/// them.
	/// </summary>
	public void Begin() {
		isPlaying = true;
		interaction.OnInput += OnInteractionInput;
		this.CancelInvoke("Finish");
	}

	public void Finish() {
		isPlaying = false;
		interaction.OnInput -= OnInteractionInput;
		this.Invoke("Hide", TIME_TO_LIVE);
	}

	public void Show() {
		this.gameObject.SetActive(true);
	}

	public void Hide() {
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Moves the marker back to x 0 at once, since Update moves it only while playing.
	/// </summary>
	public void Reset() {
		markerPos = 0;
		PositionMarker();
	}

	private void Update() {
		if(!isPlaying) return;
		
		// Marker x follows total elapsed time, so speed 60 and 2.5 s elapsed give x 150; the label
		// shows only the elapsed input time.
		markerPos = speed * interaction.ElapsedTime;
		timeLabel.text = string.Format(LocaManager.GetText("pt_interaction_hint_time"), interaction.ElapsedInputTime);
		PositionMarker();
	}

	private void PositionMarker() {
		Vector3 pos = timeMarker.transform.localPosition;
		pos.x = markerPos;
		timeMarker.transform.localPosition = pos;
	}
}

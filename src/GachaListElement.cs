/*
 * A draggable soul entry in a gacha list. Configure stores the model, fills the localized quantity
 * label and uses two toggles to decide whether a drag moves the element itself or splits off a
 * clone. When dragItem raises OnClone, the original lowers its own count and passes its model,
 * handlers and a cloneBluePrint back-link to the clone. On release, ResetElement restores
 * rotation, audio and the selected look. DestroyClone returns the count and springs the clone home
 * before destroying it.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using TalviNia;
using blackcomb.common.services.inventory;
using DG.Tweening;
using TalviNia.Tags;

public class GachaListElement : MonoBehaviour
{
	#region Events

	/// <summary>
	/// Each event starts with a no-op handler, so calls such as OnDragStartedEvent(GoldCost) need
	/// no null check. OnClone copies these delegates onto each clone, so clone events reach the
	/// original's subscribers.
	/// </summary>
	public event Action<long>					OnDragStartedEvent = (long goldPrice) => {};
	public event Action<GachaListElement> 		OnDestroyEvent = (GachaListElement gachaElement) => {};
	public event Action<GachaListElement> 		OnCloneEvent = (GachaListElement gachaElement) => {};
	public event Action<GachaListElement>  		OnReleaseHandler = (GachaListElement item) => {};

	#endregion


	#region Editable properties

	[RagTag("QuantityLabel")]
	private UILabel			qtyLabel;	
	[RagTag("Content")]		// the one that is visible on idle
	private GameObject		contentGo;
	[RagTag("DragVFXTrigger")]
	private GameObject 		dragTrigger;
	[RagTag("OpenVFXTrigger")]
	private GameObject 		openTrigger;
	[RagTag("New_Label")]
	private GameObject 		newLabel;
	
	/// <summary>
	/// Y rotation speed used while dragging. Awake saves the starting speed in rotationSpeed, and
	/// ResetElement puts it back.
	/// </summary>
	public float 			dragRotationSpeed 					= 650.0f;

	/// Below are public but RAGged in the prefab directly since it makes sense, and no loss of flexibility.
	[SerializeField]
	public Soul3dView 		soul3dView;
	[SerializeField]
	private float			elementDraggedSnapTransitionTime;
	[SerializeField]
	private GameObject 		soulViewPrefab;
	[SerializeField]
	private Transform		content;
	[SerializeField]
	private MultipleAudioSource	elementDraggedAudio;
	[SerializeField]
	private AudioMixerSnapshot	elementDraggedSnap;
	
	[SerializeField]
	private TweenPosition	positionTween; // disabled at first to prevent initial shake and it's event on start causing unexpected behavior
	[SerializeField]
	private TweenAlpha		alphaTweenerOff;  // disabled at first to prevent dim shake logic and events on start causing unexpected behavior
	[SerializeField]
	private TweenAlpha		alphaTweenerOn; // disabled at first to prevent initial shake and it's event on start causing unexpected behavior
	
	[SerializeField]
	private CompoundTween dropAnimationCompoundTween;

	#endregion


	#region Internal variables

	private UIWidget 		_contentWidget;
	/// <summary>
	/// Looked up on contentGo on first use and then cached.
	/// </summary>
	public UIWidget 		ContentWidget
	{
		get
		{
			if (_contentWidget == null)
			{
				_contentWidget = contentGo.GetComponent<UIWidget>();
			}
			return _contentWidget;
		}
	}
	

	SoulView 				soulView;

	UIDragDropClonedItem 	dragItem;

	UIToggle				toggleAllButton;
	UIToggle				toggleTenButton;
	private EventDelegate	updateCloneBehaviour;

	RotateXYZBehaviour		rotateBehaviour;

	/// <summary>
	/// Set only on clones, by OnClone, to the element they were split from.
	/// </summary>
	public GachaListElement	cloneBluePrint { get; private set; }

	private PlayerSoulViewModel	sModel;
	public PlayerSoulViewModel	SoulModel { get { return sModel; } }

	public bool				AnimationIsComplete { get; private set; }

	/// <summary>
	/// Count shown on the label. It starts at the model quantity, drops by showAmount on each clone
	/// and rises again in ReturnToPreviousState: 5 with showAmount 1 shows 4 after one clone.
	/// </summary>
	private long			localQty;
	private float 			rotationSpeed;

	private bool 			parentChanged = false;

	public List<ParticleSystem> magneticVFX {
		get {
			return soul3dView.magneticVFX;
		}
	}

	#endregion

	#region Properties
	
	public bool IsClone 
	{ 
		get { return dragItem.IsClone; }
	}
	

	/// <summary>
	/// A clone counts only the amount it carries; the original reports the model's full quantity,
	/// not localQty.
	/// </summary>
	public long Quantity 
	{ 
		get 
		{
			long qty = IsClone ? dragItem.showAmount : sModel.Quantity;
			return qty;
		}
	}

	public long GoldCost
	{
		get
		{
			return BlackcombInventoryLootHelpers.CalculateGoldCost(
				GameLoader.DataManager,
				sModel.ItemDefId, 
				Quantity, 
				1); // enhancement level

		}
	}
	
	#endregion Properties


	#region Unity Lifecycle

	/// <summary>
	/// Spawns this element's own soul view under content at unit scale and zero offset, and caches
	/// the rotator's starting Y speed. The end of the position tween turns on openTrigger; the end
	/// of the compound tween sets AnimationIsComplete.
	/// </summary>
	void Awake()
	{
		// to reference spawned panel
		GameObject soulViewGo	= Instantiate(soulViewPrefab);
		soulView				= soulViewGo.GetComponent<SoulView>();
		soulView.transform.parent 		= content.transform;
		soulView.transform.localScale 	= Vector3.one;
		soulView.transform.localPosition= Vector3.zero;

		dragItem 			= GetComponent<UIDragDropClonedItem>();
		rotateBehaviour		= GetComponentInChildren<RotateXYZBehaviour>();
		if(rotateBehaviour != null)
			rotationSpeed	= rotateBehaviour.Yspeed;

		// Callback of tweenPosition (the drop animation)
		positionTween.onFinished.Add(new EventDelegate(()=>{
			openTrigger.SetActive(true);
		}));
		dropAnimationCompoundTween.onFinished.Add(new EventDelegate(()=>{
			AnimationIsComplete = true;	
		}));
	}

	/// <summary>
	/// Hides the content until SelectedState fades it in, and clears parentChanged so parenting
	/// done at spawn does not count.
	/// </summary>
	void Start()
	{
		ContentWidget.alpha = 0f;

		parentChanged = false; // will be called on start so can be reset
	}
	
	#endregion Unity Lifecycle


	#region Methods

	/// <summary>
	/// The model and toggles must be stored before SetCloningBehavior reads them.
	/// </summary>
	public void Configure(PlayerSoulViewModel pSoulModel, UIToggle toggleAllBtn, UIToggle toggleTenBtn)
	{
		sModel			= pSoulModel;
		localQty		= pSoulModel.Quantity;
		toggleAllButton	= toggleAllBtn;
		toggleTenButton	= toggleTenBtn;

		soul3dView.Configure(pSoulModel);
		SetCloningBehavior();
		ConfigureView();
		AddListeners();
	}

	
	private void ConfigureView()
	{
		qtyLabel.text				= string.Format(LocManager.Instance.GetLocString("INVENTORY_TEXT_QTYLABEL"), localQty);
		soulView.displayName		= true;
		soulView.displaySprite		= false;
		soulView.displayDescription	= false;
		soulView.Configure(sModel);
		// The New badge shows while the notification service reports this instance as new; OnPress
		// clears it.
		newLabel.SetActive(Singleton<NotificationService>.Instance.IsNewItem(sModel.ItemInstanceId, string.Empty));
	}

	/// <summary>
	/// Re-run on toggle changes, after each clone and on return, reading sModel.Quantity rather
	/// than localQty. One item, or the all toggle, gives no cloning and showAmount 0. Otherwise a
	/// clone carries OpenSoulCount when the ten toggle is on and the quantity is strictly above it,
	/// and 1 in every other case.
	/// </summary>
	public void SetCloningBehavior()
	{
		if(sModel.Quantity == 1 || toggleAllButton.value)
		{
			dragItem.showAmount = 0;
			dragItem.cloneOnDrag = false;
		}
		else
		{
			dragItem.showAmount	= sModel.Quantity > GlobalVars.OpenSoulCount && toggleTenButton.value ? GlobalVars.OpenSoulCount : 1;
			dragItem.cloneOnDrag= true;
		}
	}

	
	private void AddListeners()
	{
		dragItem.OnClone 				+= OnClone;
		updateCloneBehaviour			 = new EventDelegate(SetCloningBehavior);
		toggleAllButton.onChange.Add(updateCloneBehaviour);
		toggleTenButton.onChange.Add(updateCloneBehaviour);
	}
	

	/// <summary>
	/// OnCloneEvent fires before the clone receives its model and handlers. The clone's idle
	/// content is then hidden, its drag effects start at once, and cloning is recomputed for the
	/// next drag.
	/// </summary>
	private void OnClone(UIDragDropClonedItem cloneItem)
	{
		localQty			-= dragItem.showAmount;
		qtyLabel.text		= string.Format(LocManager.Instance.GetLocString("INVENTORY_TEXT_QTYLABEL"), localQty.ToString());
		
		GachaListElement	clonedObjectParams				= cloneItem.GetComponent<GachaListElement>();
		OnCloneEvent(clonedObjectParams);
		
		clonedObjectParams.sModel			= sModel;
		clonedObjectParams.OnReleaseHandler	= OnReleaseHandler;
		clonedObjectParams.OnDragStartedEvent = OnDragStartedEvent;
		clonedObjectParams.OnDestroyEvent = OnDestroyEvent;
		clonedObjectParams.cloneBluePrint	= this;

		clonedObjectParams.contentGo.SetActive(false);
		clonedObjectParams.StartDragBehaviour();
		
		SetCloningBehavior();
	}


	/// <summary>
	/// The one-second wait does not track the tween; AnimationIsComplete is set by the compound
	/// tween's end instead.
	/// </summary>
	public IEnumerator AnimationSequence(Vector3 target)
	{
		AnimationIsComplete = false;

		contentGo.SetActive(false);

		// Tween to reserved slot
		positionTween.from 		= transform.localPosition;
		positionTween.to 		= target;
		dropAnimationCompoundTween.PlayForward();

		yield return new WaitForSeconds(1f);	// Wait before allow click again
	}
	

	public void ResetClonedObject()
	{
		if (!IsClone)
			return;

		cloneBluePrint.ReturnToPreviousState();
	}
	
	
	public void ReturnToPreviousState()
	{
		localQty			+= dragItem.showAmount;
		qtyLabel.text		 = string.Format(LocManager.Instance.GetLocString("INVENTORY_TEXT_QTYLABEL"), localQty.ToString());
		SetCloningBehavior();
	}
	

	/// <summary>
	/// An element dragged by itself starts its own drag effects unless it sits at local x 0; cloned
	/// drags get these effects from OnClone. The sound and mixer snapshot play on every drag.
	/// </summary>
	void OnDragStart()
	{
		if(!dragItem.cloneOnDrag)
		{
			if(transform.localPosition.x != 0f)
			{
				StartDragBehaviour();
			}
		}

		Singleton<AudioManager>.Instance.PlaySound(elementDraggedAudio.gameObject);
		Singleton<AudioManager>.Instance.SetTemporarySnap(elementDraggedSnap, elementDraggedSnapTransitionTime);
	}
	

	public void StartDragBehaviour()
	{
		if(rotateBehaviour != null)
		{
			rotateBehaviour.Yspeed	= dragRotationSpeed;
		}

		dragTrigger.SetActive(true); // start the dragging VFX trigger
		alphaTweenerOff.enabled	= true;
		alphaTweenerOff.ResetToBeginning();
		alphaTweenerOff.PlayForward();
		OnDragStartedEvent(GoldCost);
		BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("GachaElementDragged", string.Empty);
	}

	
	public void ResetElement()
	{	
		// Only an original that was reparented restores its rotation and fades back in after 0.5
		// s. The audio reset runs for every element.
		if(!IsClone && parentChanged) // sometimes other clones failes to go back since they remained in the parent and are not transferred. It causes duplicates and bugs
		{
            parentChanged = false;

            if(rotateBehaviour != null)
			{
				rotateBehaviour.Yspeed	= rotationSpeed;
			}

			if(contentGo != null)
				DelayedSelectedState(0.5f);
        }

		Singleton<AudioManager>.Instance.StopModifiableAudioLoop(true);
		Singleton<AudioManager>.Instance.RestoreSnapAfterTemporary();
	}
	

	
	/// <summary>
	/// Any press, down or up, clears the New flag. Only a release resets the element, stops the
	/// drag VFX and hands the element to OnReleaseHandler.
	/// </summary>
	void OnPress(bool isPressed)
	{
		Singleton<NotificationService>.Instance.MarkItemAsNotNew(sModel.ItemInstanceId);
		if(newLabel != null)
			newLabel.SetActive(false);

		// start release					delegate passed by gacha scene
		if (isPressed)
			return;
		
		ResetElement();		
		dragTrigger.SetActive(false); // stop the dragging VFX trigger
		OnReleaseHandler(this);
	}


	/// <summary>
	/// Gives the carried amount back to the original and detaches from the parent. SpringPosition
	/// then carries the clone to the original's world position and destroys it on arrival.
	/// </summary>
	public void DestroyClone()
	{
		if (!IsClone)
			return;	// clone desired
		
		// ResetClone
		ResetClonedObject();
		
		// Animation to be destroyed
		transform.SetParent(null);

		positionTween.worldSpace = true;
		positionTween.from = transform.position;
		SpringPosition animationComponent =  GetComponent<SpringPosition>();
		animationComponent.worldSpace = true;
		animationComponent.target = cloneBluePrint.transform.position;
		animationComponent.onFinished	= () => {
			Destroy(this.gameObject);
		};
		animationComponent.enabled = true;

	}

	void OnDestroy()
	{
		// For clones this reaches the original's subscribers, which OnClone copied over.
		OnDestroyEvent(this);
	}

	public void DeselectedState(float delay =0)
	{
		// Drops any pending SelectedState so that a delayed fade-in cannot undo this call.
		CancelInvoke("SelectedState");
		alphaTweenerOff.enabled = false;
		alphaTweenerOn.enabled  = false;
		ContentWidget.alpha = 0f;
		dragTrigger.SetActive(false);
	}

	/// <summary>
	/// Replaces any pending fade-in; a delay of zero or less runs it immediately.
	/// </summary>
	public void DelayedSelectedState(float delay)
	{
		CancelInvoke("SelectedState");
		if(delay > 0)
			Invoke("SelectedState", delay);
		else
			SelectedState();
	}

	public void SelectedState()
	{
		CancelInvoke("SelectedState");
		alphaTweenerOff.enabled  = false;
		alphaTweenerOn.enabled = true;
		alphaTweenerOn.ResetToBeginning();
		alphaTweenerOn.PlayForward();
		dragTrigger.SetActive(true);
	}

	void OnTransformParentChanged()
	{
		parentChanged = true;
	}
	#endregion
}

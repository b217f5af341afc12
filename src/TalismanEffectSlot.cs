/*
 * Shows one talisman set effect in a child view made from a prefab, and opens a pooled tooltip
 * while the slot is pressed. It also sends tutorial events when the slot is configured, when the
 * tooltip opens, and on a tap while clicks are blocked.
 */
using UnityEngine;
using Lornetro;
using TalviNia.Tags;
using PathologicalGames;


public class TalismanEffectSlot : MonoBehaviour 
{
	/// <summary>
	/// Kept so TriggerToolTip can read the name and description of the last configured effect.
	/// </summary>
	TalismanEffectViewModel talismanEffectViewModel;

	TalismanEffectView talismanEffectView;

	[SerializeField]
	GameObject talismanEffectViewPrefab;

	/// <summary>
	/// When true, a press sends a tutorial TAP event instead of showing a tooltip.
	/// </summary>
	public bool clickBlockedOverride {get;set;}

	/// <summary>
	/// The child view is made here, so Configure and RemoveEffect need Awake to have run first.
	/// </summary>
	void Awake()
	{
		if(talismanEffectView == null)
		{
			talismanEffectView = NGUITools.AddChild(gameObject, talismanEffectViewPrefab).GetComponent<TalismanEffectView>();
			talismanEffectView.displayName = false;
			talismanEffectView.displayDescription = false;
		}
	}

	public void Configure(TalismanEffectViewModel talismanEffectViewModel)
	{	
		talismanEffectView.gameObject.SetActive(true);
		this.talismanEffectViewModel = talismanEffectViewModel;
		talismanEffectView.Configure(talismanEffectViewModel);
		BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("ON_TALISMAN_EFFECT_CONFIGURE",string.Empty);
	}

	public void RemoveEffect()
	{
		talismanEffectView.gameObject.SetActive(false);
	}

	private Tooltip toolTip = null;
	/// <summary>
	/// A press opens the tooltip only while an effect is shown. A release, or a press on an empty
	/// slot, closes any open tooltip.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if(!clickBlockedOverride)
		{
			if(isPressed && talismanEffectView.gameObject.activeSelf)
			{ 
				TriggerToolTip();
			} else
			{
				DestroyToolTip();
			}
		}
		else
		{
			BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.TAP, string.Empty);
		}
	}

	void TriggerToolTip()
	{
		// Spawned from the "General" pool under this slot. The small left offset with a right
		// pivot puts the tooltip to the left of the slot.
		Transform tf = PoolManager.Pools["General"].Spawn("ToolTipGeneric", transform);
		Vector3 toolTipOffset = new Vector3(-0.1f,0f,0f);                    
		toolTip = tf.GetComponent<Tooltip>();    
		toolTip.Configure(talismanEffectViewModel.Name,talismanEffectViewModel.Description,transform.position + toolTipOffset, UIWidget.Pivot.Right, 0,0,PoolManager.Pools["UI_Pool"], 300);
		BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent("ON_TALISMAN_EFFECT_TRIGGER_TOOLTIP",string.Empty);
	}

	/// <summary>
	/// Clears the reference after closing, so a second release does nothing.
	/// </summary>
	void DestroyToolTip()
	{
		if(toolTip != null)
		{
			toolTip.Close();
			toolTip = null;
		}
	}
}

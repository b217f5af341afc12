/*
 * Item view that can show a tooltip while pressed. Pressing builds a fresh tooltip child from the
 * prefab and fills it with the model's drop name and description. Releasing closes and destroys
 * it.
 */
using UnityEngine;

public class MaterialView : ItemView {

	public bool hasToolTip;
	Tooltip toolTip;
	GameObject toolTipGO;
	[SerializeField]
	private GameObject toolTipPrefab;
	
	private void Awake(){
		if (hasToolTip){
			AddToolTip();
		}
	}
	
	public void Configure(MaterialViewModel model){
		Configure (model as ItemViewModel);
		if (hasToolTip){
			AddToolTip();
		}
	}
	
	void DestroyToolTipIfItExists() {
		if (toolTipGO != null && toolTip != null) {
			toolTip.Close();
			NGUITools.Destroy(toolTipGO);
		}
	}
	
	/// <summary>
	/// Clears the previous tooltip before instantiating a new, inactive one.
	/// </summary>
	private void AddToolTip() {
		DestroyToolTipIfItExists();
		
		toolTipGO = NGUITools.AddChild(gameObject, toolTipPrefab);
		toolTipGO.SetActive(false);
		
		toolTip = model != null ? toolTipGO.GetComponent<Tooltip>() : toolTipGO.GetComponent<MaterialToolTip>();
	}
	
	protected void OnPress(bool isPressed) {
		if (hasToolTip) {
			if (isPressed) {
				TriggerToolTip();
			} else {
				DestroyToolTipIfItExists();
			}
		}
	}

	public void TriggerToolTip(){
		AddToolTip();
		MaterialViewModel itemModel = model as MaterialViewModel;
		UIPanel panelFound = this.GetComponentInParent<UIPanel>();
		if (panelFound != null) {
			// The tooltip is placed one unit to the right of and 0.75 units below the view, at the
			// parent panel's depth. Without a parent UIPanel, the tooltip stays unconfigured.
			toolTip.Configure(itemModel.DropName, itemModel.DropDescription, transform.position + new Vector3(1f,-0.75f,0f), UIWidget.Pivot.Bottom, 0,0,null, panelFound.depth);				
		}
	}
}

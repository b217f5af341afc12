/*
 * A collectable loot drop that registers itself with VisualManager when enabled. It is collected
 * either by a touch on its own GameObject or, unless lifetime is -1 or lower, automatically after
 * lifetime seconds. Collecting hides the drop object, can show a kicker with the category and
 * amount, and passes the object to VFXManager for cleanup.
 */
using UnityEngine;
using System.Collections;
using Lornetro;

public class LootDropItem : MonoBehaviour {
	public int lootAmount { get; set; }

	[Tooltip("Lifetime of the loot drop before it is auto-collected. If -1 then it will persist.")]
	public float lifetime;
	public float enableDelay { get; set; }
	[Tooltip("Show a kicker when loot is collected?")]
	public bool showKickerOnCollect;
	[Tooltip("The ObjectSwitch attached to the 'Drop' gameobject for this loot item.")]
	public ObjectStateBinder dropObjSwitch;
	public VisualManager.LootCategory lootCategory = VisualManager.LootCategory.NotSet;

	private GameplayScreen gs;
	private VisualManager vm;

	public void EnableCollectState(){
		// Stopping the timer first means a touch and the timer cannot both collect. The activeSelf
		// check also turns any later call into a no-op once the drop object is hidden.
		StopAllCoroutines();
		if(gs == null)
			gs = GameplayServiceLocatorHelper.Get<GameplayScreen>();

		if(dropObjSwitch != null && dropObjSwitch.gameObject.activeSelf){
			dropObjSwitch.gameObject.SetActive(false);
			if(showKickerOnCollect)
				gs.ShowLootKicker(gameObject.transform, lootCategory, lootAmount);
			
			Cleanup();
		}	
	}

	IEnumerator AutoCollectTimer(float lifetime){
		yield return new WaitForSeconds(lifetime);
		EnableCollectState();
	}

	public void OnEnable(){
		EasyTouch.On_TouchDown += On_TouchDown;

		vm = GameplayServiceLocatorHelper.Get<VisualManager>();
		if(vm != null){
			// Added on every enable, while OnDisable only unsubscribes the touch handler.
			vm.activeLootDropItems.Add(this);
		}
		else{
			GARLETORDebug.LogError("MISSED: [" + gameObject.name + "] - Does not exist at VisualManager");
		}

		//delta time based autodestroy
		if(lifetime > -1f){
			// For example, a lifetime of 0 starts the timer and collects on the next frame, while
			// -1 skips it and the drop waits for a touch.
			StartCoroutine(AutoCollectTimer(lifetime));
		}
	}

	public void On_TouchDown(Gesture gesture){
		if(gesture.pickObject != null && gesture.pickObject == gameObject){
			EnableCollectState();
		}
	}

	public void OnDisable(){
		EasyTouch.On_TouchDown -= On_TouchDown;
	}

	private void Cleanup(){
		VFXManager vfxm = GameplayServiceLocatorHelper.Get<VFXManager>();
		vfxm.CleanUpLootDrop(gameObject.transform, gameObject.transform.parent, 3f);
		// While VisualManager has collectingAllLoot set, the item is left in activeLootDropItems.
		if(vm != null && !vm.collectingAllLoot){
			vm.activeLootDropItems.Remove(this);
		}
	}
}

/*
 * Pop-up that lists drop info items, drawn from a shared pool into a grid. Configure returns all
 * earlier pooled elements, sets the title, spawns one element per item and then lays out the grid.
 * Escape closes the pop-up only when it is the top screen.
 */
using UnityEngine;
using Lornetro;
using TalviNia;
using TalviNia.Tags;
using PathologicalGames;

public class DropInfoPopup : UIScreen
{
	private const string UI_POOL = "DropInfoPool";
	private const string DROP_INFO_ELEMENT = "DropInfoListElement";
	
	[RagTag("DropInfoGrid")]
	private UIGrid grid;
	
	[RagTag("Title_Label")]
	private UILabel titleLabel;
	
	public void Configure(SimDropInfoDefinition dropInfo)
	{
		
		// Returning all pooled elements first keeps repeated Configure calls from stacking old
		// entries.
		PoolManager.Pools[UI_POOL].DespawnAll();
		
		titleLabel.text = LocManager.Instance.GetLocString("ᏀᏜᏊᏑᏇᏚᏅᏜᏛᏓᏚᏆᏖᏇᏐᏐᏛᏊᏁᏜᏁᏙᏐ");
		
		if (dropInfo != null && dropInfo.ReferenceItems != null)
		{
			// Items and ReferenceItems are read at the same index i; the element stores the item
			// and is configured from its reference item.
			for (int i=0; i < dropInfo.Items.Count; i++)
			{
				Transform spawned = PathologicalGames.PoolManager.Pools[UI_POOL].Spawn(DROP_INFO_ELEMENT, grid.transform.position, Quaternion.identity, grid.transform);
				// Scale is reset after spawning under the grid so the element keeps unit scale.
				spawned.localScale = Vector3.one;
			
				DropInfoListElement element = spawned.GetComponent<DropInfoListElement>();			
				element.Data = dropInfo.Items[i];			
				element.Configure(dropInfo.ReferenceItems[i]);
			}
		}	
		grid.Reposition();
		grid.enabled = true;
	}
	
	[RagTagButton("Close_Btn")]
	public void OnClose()
	{
		ScreenManager.Instance.PopScreen<DropInfoPopup>();
	}


	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if(IsOnTop)
			{
				OnClose();
			}
		}
	}

	public static void StartReplay()
	{
		
	}
}

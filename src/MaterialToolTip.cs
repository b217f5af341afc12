/*
 * Tooltip whose close button simply deactivates its own GameObject.
 */
using UnityEngine;
using PathologicalGames;
using TalviNia.Tags;

public class MaterialToolTip : Tooltip
{
    [RagTagButton("Close_Btn")]
    public void OnCloseClick()
    {
        this.gameObject.SetActive(false);
    }
}

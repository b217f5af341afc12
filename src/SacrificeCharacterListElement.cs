/*
 * Decides whether clicking a character in the list selects it at once or only after the player
 * confirms a warning. A click first looks up the character's item definition id in the sacrifice
 * block list. If the id is not listed, the click goes straight to the owning list. If it is
 * listed, the list's pressed element is cleared and a warning popup is shown instead, and the
 * popup's button forwards the same click later. Presses go straight to the list, and UI setup
 * shows the shard icon only when the character has skill shards.
 */
using UnityEngine;
using TalviNia.Tags;
using System.Linq;



/// <summary>
/// CharacterList element has a sacrifice icon and asks for confirmation before a blocked agent is selected
/// </summary>
public class SacrificeCharacterListElement : CharacterListElement
{

    #region Scene assets

    [RagTagAttribute("ShardIcon")]
    private GameObject shardIcon;

    #endregion Scene assets


    #region MONOBEHAVIOUR

    public override void OnClick()
    {
        long[] blockList = Lornetro.SacrificeVars.GetSacrificeBlockList();
        if (blockList.Contains<long>(CharModel.pCharModel.ItemDefId))
        {
            // When scl is not a CharacterItemsScrollableList the cast gives null, and only the
            // pressed-state reset is skipped.
            CharacterItemsScrollableList charlist = scl as CharacterItemsScrollableList;

            if (charlist != null)
            {
                charlist.ClearPressedElement();
            }

            string Title = TalviNia.LocManager.Instance.GetLocString("ID_BC_UI_SACRIFICE_WARNING_TITLE");
            string description = TalviNia.LocManager.Instance.GetLocString("ID_BC_UI_SACRIFICE_NO_SHARDS_WARN_6");
            string button = TalviNia.LocManager.Instance.GetLocString("ID_BC_UI_OFFERING_BUTTON_2");


            // The lambda captures this element so the confirm button runs the same OnItemClick as
            // the unblocked path; the return stops the click being forwarded now as well.
            ScreenManager.Instance.PushScreen<WarningPopup>().FillTemp(CharModel.pCharModel.ItemDTO, Title , description, false, button, () => { scl.OnItemClick(this); });
            return;
        }

        scl.OnItemClick(this);
    }
    public override void OnPress(bool press)
    {
        scl.OnItemPressed(this, press);
    }

    protected override void ConfigureUI()
    {
        shardIcon.SetActive(CharModel.pCharModel.HasSkillShards);
        base.ConfigureUI();
    }
    #endregion MONOBEHAVIOUR

}

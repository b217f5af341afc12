/*
 * Fills the bar with the character's progress between its current and next level XP thresholds,
 * refreshing on enable and on each context data change.
 */
using Lornetro;
using blackcomb.common.services.inventory;
using TalviNia;
using UnityEngine;

/// <summary>
/// Add this script to a GameObject under a CharacterDefContext
/// to set the progress of a UIProgressBar from the xp of that character. 
/// </summary>
[RequireComponent(typeof(UIProgressBar))]
public class SetProgressFromCharacterXp : MonoBehaviour
{
	private CharacterDefContext context;

	private void OnEnable()
	{
		this.context = this.GetComponentInParent<CharacterDefContext>();
		this.context.DataChanged += this.HandleDataChanged;
		this.HandleDataChanged();
	}

	private void OnDisable()
	{
		this.context.DataChanged -= this.HandleDataChanged;
	}


	private void HandleDataChanged()
    {
        var bar = GetComponent<UIProgressBar>();

        if (context.Data != null)
        {
            // Takes the first owned instance whose item definition matches the context character;
            // if there is none, the bar is emptied.
            var serverCharInstance = InventoryTools.GetAllCharacters().Find(inst => inst.itemDef_id == context.Data.id);
            if (serverCharInstance == null)
            {
                bar.value = 0.0f;
                return;
            }
            var allRankData = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.CharacterRankData, 1);
            // The growth curve is picked by star level, and its Data array is read as per-level XP
            // boundaries.
            var charRankData = allRankData[context.Data.starLevel] as SimGrowthCurveDefinition;
            var serverCharMeta = MetaHelper.GetMetaMap(serverCharInstance.meta);
            var xp = int.Parse(MetaHelper.ReadMetaValue(serverCharMeta, blackcomb.client.services.match.ExperienceMetaTags.LEVEL_META_CLAZZ, blackcomb.client.services.match.ExperienceMetaTags.LEVEL_META_KEY, true));
            // A level equal to the curve length or to the character's max level shows a full bar,
            // since there is no next threshold to read.
            if (serverCharInstance.level == charRankData.Data.Length || serverCharInstance.level == context.Data.MaxLevel)
            {
                bar.value = 1.0f;
            }
            else
            {
                // InverseLerp maps XP between the two thresholds to a clamped 0..1. For example,
                // level 3 with Data[2]=200, Data[3]=400 and 300 XP gives 0.5.
                bar.value = Mathf.InverseLerp(charRankData.Data[serverCharInstance.level - 1], charRankData.Data[serverCharInstance.level], xp);
            }
        }
        else
        {
            bar.value = 0.0f;
        }
    }
}

/*
 * Item asset for a character, adding its size class, info panel type name, UI sprite linkage and
 * effect set.
 */
using UnityEngine;

public class CharacterScriptableObject : ItemScriptableObject
{
    public enum Size
    {
        Normal,
        Large,
        XLarge,
    }

    public Size characterSize;
    [StringDropDown(typeof(AgentInfoPanelType))]
    public string agentInfoPanelType = "";
    public SimpleUILinkage assetLinkage;
    public CharacterFX characterFX;
}

using UnityEngine;

public class CharacterScriptableObject : ItemScriptableObject
{
    [StringDropDown(typeof(AgentInfoPanelType))]
    public string agentInfoPanelType = "";
    public SimpleUILinkage assetLinkage;
    public CharacterFX characterFX;
}

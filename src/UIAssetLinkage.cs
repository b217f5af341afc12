/*
 * Holds all four linkage variants and an enum choosing which one applies; after loading, the
 * database clears the atlases of the three that are not chosen.
 */
using UnityEngine;

[System.Serializable]
public class UIAssetLinkage : PropertyAttribute
{
	public enum UIAssetLinkageType
	{
		SimpleLinkage,
		ClassBasedLinkage,
		AgentTypeBasedLinkage,
		AgentDamageLinkage
	}

	public UIAssetLinkageType type;
	public SimpleUILinkage simpleUILinkage;
	public ClassBasedUILinkage classBasedUILinkage;
	public AgentTypeBasedUILinkage agentTypeBasedUILinkage;
	public AgentDamageTypeBasedUILinkage agentDamageTypeBasedUILinkage;
}

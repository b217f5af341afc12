using UnityEngine;
using BTree;

public class TutorialOverrideStoreCatalogNode : BehaviourTreeNode
{
	/// <summary>
	/// Name of the leanplum variable (csv list of valid catalogs) to lookup to override next Catalog.
	/// </summary>
	public string catalogsName;
	/// <summary>
	/// Should the override be cleared before next catalog?
	/// </summary>
	public bool useJustOnce = true;

    public TutorialOverrideStoreCatalogNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }
		if(!string.IsNullOrEmpty(catalogsName))
		{
			string[] catalogs = TalviNia.Analytics.LeanplumManager.Instance.GetVariable(catalogsName).valueString.Split(',');
			StoreHelper.SetStoreCatalogs(catalogs, useJustOnce);
		}
        return STATUS.STATE_COMPLETE;
    }
}

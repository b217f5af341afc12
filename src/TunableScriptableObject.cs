/*
 * Base asset type for tunables, where subclasses supply the data record through GetTunableObject
 * and SetTunableObject, which here return null and do nothing. LoadData and SaveData pass that
 * record through the SimDataManager. The other helpers stamp the asset's name and type into the
 * record, or fill and register its localization keys.
 */
using UnityEngine;
using Lornetro;
using TalviNia;

public class TunableScriptableObject : ScriptableObject {
	public void Start () {

	}
	
	public virtual bool LoadData(SimDataManager sdm)
	{
		bool success = false;
		SimTunableObject objData = GetTunableObject();
		// With the base GetTunableObject this branch is skipped and LoadData returns false.
		if (objData != null)
		{
			// The record is passed by ref, so the read may replace it, and SetTunableObject then
			// hands the result back to the subclass.
			success = sdm.ReadData<SimTunableObject>(ref objData, 1);
			SetTunableObject(objData);
		}

		return success;
	}

	public virtual bool SaveData(SimDataManager sdm)
	{
		return sdm.WriteData<SimTunableObject>(GetTunableObject());
	}

	public virtual SimTunableObject GetTunableObject()
	{
		return null;
	}
    
    public virtual void SetTunableObject(SimTunableObject data)
    {

    }

	public virtual void MapScriptableObjectsToTunableObjectIds()
	{

	}

	public void SaveScriptableObjectName()
    {
        SimTunableObject data = GetTunableObject();
        if (data != null)
        {
            data.tunableScriptableObject = name;
            data.scriptableObjectType = GetType().FullName;
        }
        else
        {
            Debug.LogWarning("[TunableScriptableObject]:SaveScriptableObjectName() Data is null for scriptableObject, name: " + name);
        }
    }

	public void SaveDefaultLocData()
	{
		SimTunableObject data = GetTunableObject();
		if (data != null) 
		{
			if (string.IsNullOrEmpty(data.locName))
			{
				// For an asset named Sword this gives Sword_NAME and Sword_DESC, and values that
				// are already set are kept.
				data.locName = name + "_NAME";
			}
			
			if (string.IsNullOrEmpty(data.locDescription))
			{
				data.locDescription = name + "_DESC";
			}
		}
	}

	public void UpdateLocalizationData()
	{
		if (LocManager.Exists)
		{
			SimTunableObject data = GetTunableObject();
			if (data != null) 
			{
				if (!LocManager.Instance.IsRegistered(data.locName))
				{
					LocManager.Instance.RegisterEnglish(data.locName, data.locName, false);
				}
				
				if (!LocManager.Instance.IsRegistered(data.locDescription))
				{
					LocManager.Instance.RegisterEnglish(data.locDescription, data.locDescription, false);
				}
			}
		}
	}
}

using common.x.tinyjson;
using Random = System.Random;

namespace Lornetro
{
[System.Serializable]
public partial class SimTunableObject
{
#region fields

	[Exclude]
	public int instanceId;
	
	public int id = -1;
	public int version = 1;
	public string name;
	
	public string locName;
	public string locDescription; 

	// These just determine the type of "blackcomb" object.
	// Not a class type because some classes can have the same superset of
	// og scriptable object
	public string tunableScriptableObject
	{
		get;
		set;
	}
	
	// The specific type of original scriptable object.
	// Used to make sure we can convert it correctly.
	public string scriptableObjectType
	{
		get;
		set; 
	}
	
	// Defines the effects this object will have
	// in the game. Some things need two effects, like
	// abilities which can cause damage and/or buffs and/or other
	// effects. 
	public string effectScriptableObjectIds
	{
		get;
		set;
	}
	
	[Exclude]
	public long itemInstanceId;
	

	[Exclude]
	public SimDataManager DataManager
	{ 
		get; 
		set;
	}
	
#endregion


#region Common Methods

	public SimTunableObject()
	{
		itemInstanceId = id;
	}

	public SimTunableObject(SimDataTypes type)
	{
		id = -1;		
		itemInstanceId = id;
		dataType = type;
	}

	public SimTunableObject(SimDataTypes type, SimTunableObject template)
	{
		this.id = template.id;
		this.instanceId = template.instanceId;
		this.name = template.name;
		this.locName = template.locName;
		this.locDescription = template.locDescription;
		this.tunableScriptableObject = template.tunableScriptableObject;
		this.scriptableObjectType = template.scriptableObjectType;
		this.effectScriptableObjectIds = template.effectScriptableObjectIds;
		this.dataType = type;
		this.itemInstanceId = template.itemInstanceId;
	}

	// return the serialized JSON data of this object.
	// Meant to be implemented by derived classes to add in important data
	// and serialize it.
	public virtual string SerializeData()
	{
		string json = JSON.Dump(this, EncodeOptions.None);
		return json;
	}
	
	public virtual bool Validate()
	{
		return true;
	}

	public override string ToString ()
	{
		return string.Format ("[{0}] {1}", id, name);
	}
#endregion
}
}

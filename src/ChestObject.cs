using UnityEngine;

public class ChestObject : MonoBehaviour
{
	public GameObject spawningVFXPrefab = null;

	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

}

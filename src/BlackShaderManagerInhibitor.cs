/*
 * Holds a material-name substring that BlackShaderManager.AddMaterials excludes.
 */
using UnityEngine;

public class BlackShaderManagerInhibitor : MonoBehaviour {
	
	public string materialNameWildCard = string.Empty;
	
	public static void DispatchComplete () {}
	
}

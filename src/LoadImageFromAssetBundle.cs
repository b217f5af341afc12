/*
 * On each enable, loads the asset at imagePath through the main active airlock and shows it on
 * this object's UITexture. If an exception is thrown, only its message is logged.
 */
using UnityEngine;
using Lornetro;

[RequireComponent (typeof (UITexture))]
public class LoadImageFromAssetBundle : MonoBehaviour {

    [SerializeField]
    private string imagePath;

    void OnEnable() 
    {
        UITexture uiTexture = GetComponent<UITexture>();
        try
        {
            // An asset that is not a Texture becomes null through the as cast.
            Texture texture = Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(imagePath) as Texture;
            uiTexture.mainTexture = texture;
            uiTexture.MarkAsChanged();
        }
        catch( System.Exception e )
        {
            GARLETORDebug.LogError(e.Message);
        }
    }


}

using UnityEngine;

/// <summary>
/// Derivation of ServiceLocator that encapsulates a MonoBehaviour.  Use this if you
/// want services stored in the ServiceLocator to be cleaned up automatically when a new
/// scene is loaded.
/// </summary>
public class SimServiceLocator : MonoBehaviour
{

    #region Unity methods
    void OnDestroy()
    {
        ServiceLocator.Clear();
    }
    #endregion

}

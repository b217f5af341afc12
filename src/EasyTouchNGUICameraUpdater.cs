/*
 * Each frame, if the EasyTouch on the same object lists no NGUI cameras, UICamera.mainCamera is
 * added.
 */
using UnityEngine;

public class EasyTouchNGUICameraUpdater : MonoBehaviour
{
    EasyTouch easyTouchRef;

    void Awake()
    {
        easyTouchRef = GetComponent<EasyTouch>();
    }

    void Update()
    {
        if (easyTouchRef.nGUICameras.Count == 0)
        {
            easyTouchRef.nGUICameras.Add(UICamera.mainCamera);
        }
    }

    public static void QuestMilestone_Valid()
    {
    }
}

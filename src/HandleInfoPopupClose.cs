/*
 * Closes the info popup by popping InfoPopup through ScreenManager when clicked.
 */
using UnityEngine;

public class HandleInfoPopupClose : MonoBehaviour
{
    public void OnClick()
    {
        ScreenManager.Instance.PopScreen<InfoPopup>();
    }
}

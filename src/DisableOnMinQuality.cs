using UnityEngine;
using TalviNia;

// disables this object if the quality level is at or below a certain point
public class DisableOnMinQuality : MonoBehaviour
{
    public string minQualityLevel = TalviNia.ConfigurationConstants.HIGH_QUALITY;

    private void OnEnable()
    {
        bool found = false;
        for (int i = QualitySettings.names.Length - 1; i >= 0; i--)
        {
            if (QualitySettings.names[i] == minQualityLevel)
            {
                found = true;
                break;
            }
            else if (QualitySettings.GetQualityLevel() > i)
            {
                break;
            }
        }
        if (found)
        {
            gameObject.SetActive(false);
        }
    }
}

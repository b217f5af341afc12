/*
 * Displays a reward amount on the UILabel attached to the same GameObject, which Awake looks up
 * once.
 */
using UnityEngine;

using TalviNia.Tags;

public class RewardCurrencyWidget : MonoBehaviour
{
    #region --------------------------Inspector Variables--------------------------

    #region RewardLabel
    UILabel _rewardLabel;
    #endregion //RewardLabel

    #endregion //--------------------------Inspector Variables--------------------------

    #region ---------------------------Unity Functions---------------------------
    #region Awake()
    void Awake()
    {
        _rewardLabel = gameObject.GetComponent<UILabel>();
    }
    #endregion //Awake()

    #region Update()
    void Update()
    {

    }
    #endregion //Update()
    #endregion //---------------------------Unity Functions---------------------------

    #region -------------------------Public Functions--------------------------
    #region SetRewardAmount()
    /// <summary>
    /// Writes the amount as plain decimal text; a call before Awake, or on an object with no
    /// UILabel, changes nothing.
    /// </summary>
    public void SetRewardAmount(int amount)
    {
        if (_rewardLabel != null)
        {
            _rewardLabel.text = amount + string.Empty;
        }
    }
    #endregion //SetRewardAmount()
    #endregion //-------------------------Public Functions--------------------------
}

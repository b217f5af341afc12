/*
 * Shows one modifier inside a slot and a tooltip for it while the slot is pressed. Awake creates
 * the tooltip as a hidden child. Configure creates the modifier view on its first call and reuses
 * it afterwards. It then passes the model and the displayTimer flag to the view and hides the
 * whole slot when the view's timer expires. The stored model supplies the tooltip's name and
 * description, so Configure must run before the slot is pressed.
 */
using UnityEngine;

public partial class ModifierSlot : MonoBehaviour
{
    #region Private fields

    [SerializeField]
    private GameObject modifierViewPrefab;
    [SerializeField]
    private GameObject toolTipPrefab;

    private ModifierTooltip toolTip;
    private ModifierViewModel mModel;
    private ModifierView modifierView;

    /// <summary>
    /// The flag is passed to the view only inside Configure, so changing it later has no effect
    /// until the next Configure.
    /// </summary>
    public bool displayTimer = false;

    [SerializeField]
    private Vector3 topOffset = new Vector3(0f, 0.1f, 0f);
    [SerializeField]
    private Vector3 leftOffset = new Vector3(-1f, 0f, 0f);

    #endregion Private fields
    #region Monobehaviour Callbacks

    private void Awake()
    {
        GameObject toolTipInstance = NGUITools.AddChild(gameObject, toolTipPrefab); 
        toolTipInstance.SetActive(false);
        toolTip = toolTipInstance.GetComponent<ModifierTooltip>();
    }

    #endregion Monobehaviour Callbacks

    #region Public methods

    public void Configure(ModifierViewModel modifierViewModel)
    {
        if (modifierView == null)
        {
            modifierView = NGUITools.AddChild(gameObject, modifierViewPrefab).GetComponent<ModifierView>();
        }

        mModel = modifierViewModel;
        modifierView.gameObject.SetActive(true);
        modifierView.Configure(mModel, displayTimer);
        // A handler is attached on every Configure call, and it deactivates this slot's game
        // object rather than just the view.
        modifierView.OnTimerExpired += delegate ()
        {
            gameObject.SetActive(false);
        };
    }

    #endregion Public methods

    #region Private methods

    /// <summary>
    /// A press opens the tooltip and the matching release closes it.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            TriggerToolTip();
        }
        else
        {
            toolTip.Close();
        }
    }

    private void TriggerToolTip()
    {
        // When localPosition equals 0 the tooltip sits topOffset above the slot, by default 0.1
        // up. Otherwise it sits leftOffset from the slot, by default 1 to the left.
        Vector3 pos = (localPosition == 0) ? topOffset : leftOffset;

        toolTip.Configure(mModel, mModel.Name, mModel.Description, transform.position + pos, UIWidget.Pivot.Bottom,
            0, 0);
    }

    #endregion Private methods
}

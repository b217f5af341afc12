using UnityEngine;

namespace TalviNia.DailyRewards
{
    // The wheel's spin button: it stays off until the screen has its rewards ready.
    public class DailyRewardsSpinButton : MonoBehaviour
    {
        private UIButton button;

        private void Awake()
        {
            button = GetComponent<UIButton>();
            if (button != null)
            {
                button.isEnabled = false;
            }
        }

        public void EnableSpinButton()
        {
            if (button == null)
            {
                button = GetComponent<UIButton>();
            }
            if (button != null)
            {
                button.isEnabled = true;
            }
        }
    }
}

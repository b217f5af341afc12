/*
 * Unity component that sends a tutorial event to the tutorial manager, found through the service
 * locator, each time it is enabled or disabled. For each direction, a custom string event takes
 * priority over the enum event, and each direction passes its own optional parameter.
 */
using UnityEngine;

namespace Lornetro
{
    public partial class BlackcombTutorialSendEvent : MonoBehaviour
    {
        public string enableEventCustom;
        public string optionalEventParameter_enable;
        public string disableEventCustom;
        public string optionalEventParameter_disable;

        /// <summary>
        /// Defaults leave the component silent: both custom strings are empty and both enum events
        /// are NONE, so nothing is sent until one is configured.
        /// </summary>
        public BlackcombTutorialSendEvent()
        {
            enableEvent = TutorialEvents.NONE;
            enableEventCustom = string.Empty;
            optionalEventParameter_enable = string.Empty;

            disableEvent = TutorialEvents.NONE;
            disableEventCustom = string.Empty;
            optionalEventParameter_disable = string.Empty;
        }

        private void OnEnable()
        {
            // The test is against string.Empty, so a null custom string also passes and is sent.
            // The return keeps the enum event from firing as well.
            if (enableEventCustom != string.Empty)
            {
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(enableEventCustom, optionalEventParameter_enable);
                return;
            }

            if (enableEvent != TutorialEvents.NONE)
            {
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(enableEvent, optionalEventParameter_enable);
            }
        }

        private void OnDisable()
        {
            // Same priority as on enable: a non-empty custom event is sent and the enum disable
            // event is then skipped.
            if (disableEventCustom != string.Empty)
            {
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(disableEventCustom, optionalEventParameter_disable);
                return;
            }

            if (disableEvent != TutorialEvents.NONE)
            {
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(disableEvent, optionalEventParameter_disable);
            }
        }
    }
}

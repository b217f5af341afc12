/*
 * Tutorial node that turns autoplay on or off and then completes. Outside battle it saves the
 * setting. Otherwise it changes the live autoplay manager and the gameplay screen's autoplay
 * effect.
 */
using BehaviourTreeInternal;
using BTree;
using TalviNia;


    public class TutorialChangeAutoplayStateNode : BehaviourTreeNode
    {
        public bool isEnabled;
        public bool isOutsideBattle = false;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            if (isOutsideBattle)
            {
                AutoplayManager.SaveAutoplaySettings(isEnabled);
            }
            else
            {
                // With no registered autoplay manager the node completes before any state or
                // screen update.
                if (!ServiceLocator.IsRegistered<AutoplayManager>())
                    return STATUS.STATE_COMPLETE;

                ServiceLocator.Get<AutoplayManager>().ChangeState(isEnabled);

                // The screen effect is updated only when both the screen manager and a gameplay
                // screen instance exist.
                if (ScreenManager.Instance != null)
                {
                    GameplayScreen gameplayScreen = ScreenManager.Instance.GetScreenInstance<GameplayScreen>();
                    if (gameplayScreen != null)
                        gameplayScreen._settingsWidget.SetAutoPlayEffect(isEnabled);
                }
            }

            return STATUS.STATE_COMPLETE;
        }
    }

using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Steps of the game's flow that many screens trigger: resetting the app, and telling the player the client is too old.
    /// </summary>
    public static class GameFlowHelpers
    {
        const string k_ResetComponent = "DordaLiaReset";
        const string k_ResetMessage = "setAccountSwitch";

        /// <summary>
        /// Resets the app to its first scene: the reset component (DordaLia.DordaLiaReset) is told by message, as it
        /// is told for an account switch, but keeping the account.
        /// </summary>
        public static void ResetApp()
        {
            ResetApp(false);
        }

        /// <summary>
        /// Starts the game over on this device: what it stored locally (its account, settings) is deleted, and the app
        /// resets as for an account switch.
        /// </summary>
        public static void ResetGame()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            ResetApp(true);
        }

        /// <summary>
        /// Resets the app to its first scene; accountSwitch tells the reset component that the account changes too.
        /// </summary>
        public static void ResetApp(bool accountSwitch)
        {
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.GetType().Name == k_ResetComponent)
                {
                    behaviour.SendMessage(k_ResetMessage, accountSwitch);
                    return;
                }
            }
            Debug.LogError("GameFlowHelpers: no " + k_ResetComponent + " in the scene; the app can't be reset");
        }

        /// <summary>
        /// The server no longer supports this client: the player is told, and the app resets once they confirm.
        /// </summary>
        public static void VersionMismatch()
        {
            GenericPopupOne popup = ScreenManager.Instance.PushScreen<GenericPopupOne>();
            popup.Fill(TalviNia.LocManager.Instance.GetLocString("KEY_VERSION_MISMATCH"), TalviNia.LocManager.Instance.GetLocString("KEY_POPUP_OK"), ResetApp, false, false);
        }
    }
}

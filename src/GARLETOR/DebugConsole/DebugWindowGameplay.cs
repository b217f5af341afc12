/*
 * Builds a gameplay debug window whose header holds replay-copy and interaction-debug buttons and
 * whose body holds a horizontal row of cheat buttons, each bound to a handler that receives the id
 * of the button pressed. Draw renders the header, a label with the current user id and match id,
 * then the cheat row. Handlers look up game services through ServiceLocator and return early when
 * the service is not registered. Handlers for two-state buttons fetch their own button back by id,
 * from the header or from cheatContainer depending on where it was added, and set the label index
 * to match the game state.
 */
using UnityEngine;
using System;
using Lornetro;
using online.client.bootstrap;
using blackcomb.common.services.match;

namespace GARLETOR.DebugConsole
{
    public class DebugWindowGameplay : DebugConsoleHeaderWindow
    {
        /// <summary>
        /// Row that holds every body button; body handlers call Get(id) on it with the id their
        /// button was created with, which here also matches the order of the Add calls.
        /// </summary>
        public DebugConsoleHorizontal cheatContainer;
        const int BnwBossOpenBtnId = 22;
        
        
        public DebugWindowGameplay(Rect rect)
            : base(rect)
        {
            #region Header Content
            // One variable is reused for every button, so each Add must come right after its
            // button is created and before the next assignment.
            DebugConsoleActionButton button;
            button = new DebugConsoleActionButton(0, "Copy Replay", CopyReplay, DebugPresets.bigButtonRect);
            AddHeaderButton(button);

            // A state button takes two labels, where state 0 shows the first (Off) and state 1 the
            // second (On); its initial state is set just below.
            button = new DebugConsoleActionStateButton(1, new string[] { "ToggleInteract: Off", "ToggleInteract: On" }, InteractionDebug, DebugPresets.bigButtonRect);
            AddHeaderButton(button);
            // The toggle starts Off unless an InteractionManager is registered, in which case it
            // mirrors that manager's current showDebug flag.
            bool interactionDebug = false;
            if (ServiceLocator.IsRegistered<InteractionManager>())
            {
                InteractionManager interactionManager = ServiceLocator.Get<InteractionManager>();
                interactionDebug = interactionManager.showDebug;
            }

            ((DebugConsoleActionStateButton)header.Get(1)).SetState(interactionDebug ? 1 : 0);
            #endregion


            #region Body Content
            // Body rectangle is the window rectangle moved down by a device-scaled 150 units, so
            // the cheat row starts below the header and the id label drawn in Draw.
            Rect cheatRect = new Rect(rect);
            cheatRect.y += GARLETORDebugConsoleDevice.ScaleY(150);
            cheatContainer = new DebugConsoleHorizontal(cheatRect);

            button = new DebugConsoleActionStateButton(0, new string[] { "Immortal (Player): Off", "Immortal (Player): On" }, ImmortalPlayer, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionStateButton(1, new string[] { "Immortal (Enemy): Off", "Immortal (Enemy): On" }, ImmortalEnemy, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(2, "Kill Enemy!", KillEnemy, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(3, "IDKFA!", IDKFA, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(4, "IDKFA (Enemy)!", IDKFA_Enemy, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionStateButton(5, new string[] { "Aimbot: Off", "Aimbot: On" }, AimBot, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(6, "Kill Self!", KillSelf, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(7, "Kill Everyone!", KillEveryone, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(8, "Hit Self!", HurtSelf, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(9, "Hit Enemy!", HurtEnemy, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(10, "Increase Energy!", IncreaseEnergy, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(11, "Reset App", ResetApp, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(12, "Toggle HUD!", ToggleHud, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);

            // The initial Autoplay label comes from the saved default setting, not from a running
            // AutoplayManager.
            button = new DebugConsoleActionStateButton(13, new string[] { "Autoplay: Off", "Autoplay: On" }, Autoplay, DebugPresets.bigButtonRect);

            (button as DebugConsoleActionStateButton).SetState(AutoplayManager.IsAutoplayOnByDefault() ? 1 : 0);

            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(14, "Skip Tutorial!", SkipTutorial, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);


            // Widens this button's draw area by a factor; with a 100-unit preset width, 1.2 gives
            // 120 and 1.4 gives 140.
            button = new DebugConsoleActionButton(15, "Kill Self!", KillSelectedSelf, DebugPresets.bigButtonRect);
            button.drawArea.width *= 1.2f;
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(16, "Kill Foe!", KillSelectedEnemy, DebugPresets.bigButtonRect);
            button.drawArea.width *= 1.4f;
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(17, "Hurt Self!", HurtSelectedSelf, DebugPresets.bigButtonRect);
            button.drawArea.width *= 1.4f;
            cheatContainer.Add(button);

            button = new DebugConsoleActionButton(18, "Hurt Foe!", HurtSelectedEnemy, DebugPresets.bigButtonRect);
            button.drawArea.width *= 1.4f;
            cheatContainer.Add(button);
            button = new DebugConsoleActionStateButton(19, new string[] { "PerfectHits Off M:1", "PerfectHits On" }, PerfectHits, DebugPresets.bigButtonRect);
            button.drawArea.width *= 1.1f;
            cheatContainer.Add(button);
            button = new DebugConsoleActionStateButton(20, new string[] { "TakeControl Off M:1", "TakeControl On" }, TakeControl, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);
            
            button = new DebugConsoleActionButton(21, "Toggle BNW Boss Open", ChangeBNWBossState, DebugPresets.bigButtonRect);
            cheatContainer.Add(button);
            
            #endregion
        }


        /// <summary>
        /// The base window is drawn first, then the id label over bodyArea, then the cheat row. The
        /// match id falls back to 0 when MatchStartDTO is null, so the label can be drawn before a
        /// match has started.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            long matchRef = (BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartDTO != null) ? BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartDTO.matchId : 0;
            GUI.Label(this.bodyArea, "UserId: " + BlackcombOnlineManager.Instance.Client.AccountsClient.nextUserId + " MatchId: " + matchRef);
            cheatContainer.Draw();
        }
        /// <summary>
        /// Inverts InteractionManager.showDebug and looks the button up in the header, not in
        /// cheatContainer, because it was added with AddHeaderButton. With no manager registered,
        /// neither the flag nor the label changes.
        /// </summary>
        private void InteractionDebug(int id)
        {
            if (ServiceLocator.IsRegistered<InteractionManager>())
            {
                InteractionManager interactionManager = ServiceLocator.Get<InteractionManager>();
                interactionManager.showDebug = !interactionManager.showDebug;
                ((DebugConsoleActionStateButton)this.header.Get(id)).SetState(interactionManager.showDebug ? 1 : 0);
            }
        }
        
        /// <summary>
        /// Reads the challenger for the player faction and sets the button to the inverse of its
        /// isImmortal flag; for example isImmortal false gives state 1, which shows "Immortal
        /// (Player): On". The cast to a state button yields null for a plain action button, and the
        /// label is then left alone.
        /// </summary>
        private void ImmortalPlayer(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
            BlackUnitySim sim = ServiceLocator.Get<BlackUnitySim>();
            SimPlayerChallenger player = sim.GetPlayerChallengerByFaction(sim.SimManager.GetPlayerFaction());
            var button = this.cheatContainer.Get(id) as DebugConsoleActionStateButton;
            if (button != null)
            {
                button.SetState(player.isImmortal ? 0 : 1);
            }
        }

        /// <summary>
        /// Same lookup as ImmortalPlayer, but for the challenger returned for the opponent faction.
        /// </summary>
        private void ImmortalEnemy(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }

            BlackUnitySim sim = ServiceLocator.Get<BlackUnitySim>();
            SimPlayerChallenger player = sim.GetPlayerChallengerByFaction(sim.SimManager.GetOpponentFaction());
            var button = this.cheatContainer.Get(id) as DebugConsoleActionStateButton;
            if (button != null)
            {
                button.SetState(player.isImmortal ? 0 : 1);
            }
        }
        
        private void ChangeBNWBossState(int id)
        {
            
        }

        private void KillSelf(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
        }

        private void KillEnemy(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
        }

        private void KillEveryone(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
        }

        private void HurtSelf(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
        }

        private void HurtEnemy(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
        }

        private void IncreaseEnergy(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
        }

        private void HurtSelectedSelf(int id)
        {
        }

        private void HurtSelectedEnemy(int id)
        {
        }

        private void KillSelectedSelf(int id)
        {
        }

        private void KillSelectedEnemy(int id)
        {
        }

        /// <summary>
        /// Delegates entirely to GameFlowHelpers.ResetApp and needs no registered service.
        /// </summary>
        private void ResetApp(int id)
        {
            Utility.GameFlowHelpers.ResetApp();
        }

        /// <summary>
        /// Shows or hides the gameplay HUD through its UIPanel alpha. Only an alpha of exactly 1 is
        /// switched to 0; any other value, including a partial fade, is set to 1.
        /// </summary>
        private void ToggleHud(int id)
        {
            if (!ServiceLocator.IsRegistered<GameplayScreen>())
            {
                return;
            }
            GameplayScreen screen = ServiceLocator.Get<GameplayScreen>();

            if (screen.GetComponent<UIPanel>().alpha == 1)
            {
                screen.GetComponent<UIPanel>().alpha = 0;
            }
            else
            {
                screen.GetComponent<UIPanel>().alpha = 1;
            }
        }

        private void IDKFA(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
        }

        private void IDKFA_Enemy(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
        }

        /// <summary>
        /// Sets the label to the inverse of the active sim state's CheatPerfectAccuracy flag: false
        /// gives state 1 ("Aimbot: On") and true gives state 0.
        /// </summary>
        private void AimBot(int id)
        {
            if (!ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                return;
            }
            BlackUnitySim sim = ServiceLocator.Get<BlackUnitySim>();

            var button = this.cheatContainer.Get(id) as DebugConsoleActionStateButton;
            if (button != null)
            {
                button.SetState(!sim.SimManager.ActiveState.CheatPerfectAccuracy ? 1 : 0);
            }
        }

       private void PerfectHits(int id)
       {
        }

        private void TakeControl(int id)
        {
        }

        /// <summary>
        /// The button is fetched before the service check because both branches update it. With a
        /// manager registered, ChangeState runs first and the label then follows NextAutoPlayState.
        /// </summary>
        private void Autoplay(int id)
        {
            var button = this.cheatContainer.Get(id) as DebugConsoleActionStateButton;
            if (ServiceLocator.IsRegistered<AutoplayManager>())
            {
                AutoplayManager autoplayManager = ServiceLocator.Get<AutoplayManager>();
                autoplayManager.ChangeState();
                button.SetState(autoplayManager.NextAutoPlayState ? 1 : 0);
            }
            else
            {
                //This should never happen but just in case the manager doesn't exist we change the saved autoplay parameter independently
                bool autoplayState = AutoplayManager.IsAutoplayOnByDefault();
                // The fallback flips the saved setting and shows the new value; for example, a
                // saved true is stored as false and the label goes to state 0 ("Autoplay: Off").
                AutoplayManager.SaveAutoplaySettings(!autoplayState);
                button.SetState(autoplayState ? 0 : 1);
            }
        }

        /// <summary>
        /// Sends the sim's command log, the active state hash and the current frame, along with the
        /// user id and match id, as a match-error request. Execute is given 120 as its argument,
        /// and the result is routed to OnMatchErrorRequestFailure or OnMatchErrorRequestSuccess.
        /// </summary>
        private void SendReplay(int id)
        {
            if (ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                BlackUnitySim sim = ServiceLocator.Get<BlackUnitySim>();

                byte[] logData = sim.SimManager.GetCommandLogData();
                long matchRef = BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartDTO.matchId;
                string userRef = BlackcombOnlineManager.Instance.Client.AccountsClient.nextUserId;

                IServiceRequest<BlackcombMatchErrorResponse> request = BlackcombOnlineManager.Instance.Client.MatchClient.MatchError(userRef, matchRef, logData, sim.SimManager.ActiveState.Hash, sim.SimManager.ActiveState.CurrentFrame);
                request.WithFailureHandler(OnMatchErrorRequestFailure).WithSuccessHandler(OnMatchErrorRequestSuccess).Execute(120f);
            }
        }

        /// <summary>
        /// Encodes the sim's command log as Base64 and broadcasts it through the console device
        /// inside a message prefixed with "[CR]". Nothing is sent when no BlackUnitySim is
        /// registered.
        /// </summary>
        private void CopyReplay(int id)
        {
            if (ServiceLocator.IsRegistered<BlackUnitySim>())
            {
                BlackUnitySim sim = ServiceLocator.Get<BlackUnitySim>();

                byte[] logData = sim.SimManager.GetCommandLogData();


                String tempStr = Convert.ToBase64String(logData);
                string msg = string.Format("[CR] Copied Replay to Clipboard: {0}", tempStr);
                BlackDebugConsoleDevice.BroadcastMessageToNetwork(msg);
            }
        }

        /// <summary>
        /// Logs the failure description through GARLETORDebug and returns true to the request
        /// pipeline; the reason code is not used.
        /// </summary>
        private bool OnMatchErrorRequestFailure(IRequestInfo failedRequest, int reason, string description)
        {
            GARLETORDebug.LogError("Error sending match error! " + description);
            return true;
        }

        private void OnMatchErrorRequestSuccess(BlackcombMatchErrorResponse resp)
        {
        
        }


        private void SkipTutorial(int id)
        {
            if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
            {
            }
        }
    }
}

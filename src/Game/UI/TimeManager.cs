/*
 * Keeps the game speed as an index into three time-scale steps and saves that index in
 * PlayerPrefs. It pushes the chosen scale to both Unity's Time.timeScale and the GARLETOR
 * TimeKeeper's global scale. Initialize fills the steps from percentage settings, and OnStartGame
 * reads the saved index back and applies it, optionally multiplied by an autoplay factor.
 * ChangeSpeed and SetGameplaySpeedIndex save a new index and apply it unless the game is paused,
 * which means a time scale of zero or below. Leaving battles and destroying the manager restore a
 * scale of 1.
 */
using online.common.services.photon;
using Lornetro;
using DordaLia;
using UnityEngine;

namespace Game.UI
{
    public class TimeManager : Singleton<TimeManager>
    {
        public int CurrentSpeedIndex { get; private set; }
        public const string KEY_AUTOPLAY_SPEED_INDEX = "BC_autoplaySpeedIndex";

        private bool isAutoPlaySpeedApplied = false;
        /// <summary>
        /// Defaults used until Initialize overwrites them; the array length fixes the number of
        /// speed steps and bounds every index check below.
        /// </summary>
        private float[] timeSpeeds = new float[] { 1.0f, 1.25f, 1.5f };

        protected override void OnDestroy()
        {
            // Both clocks go back to normal speed so a leftover pause or speed-up does not outlive
            // the manager; the TimeKeeper is touched only if it exists.
            Time.timeScale = 1f;
            if (Singleton<GARLETOR.TimeKeeper>.Exists)
            {
                Singleton<GARLETOR.TimeKeeper>.Instance.globalTimeScale = 1f;
            }
        }

        public static new void ResetStaticVariables()
        {
            SingletonResetStaticVariables();
        }

        public void Initialize()
        {
            NFDontDestroyOnLoadObjects.AddObject(gameObject);

            // Percentages become multipliers, e.g. a setting of 150 gives 1.5f.
            timeSpeeds[0] = GlobalVars.GameplaySpeedPercent1 * 0.01f;
            timeSpeeds[1] = GlobalVars.GameplaySpeedPercent2 * 0.01f;
            timeSpeeds[2] = GlobalVars.GameplaySpeedPercent3 * 0.01f;

            // Only the first step is clamped to at least normal speed; the other steps keep
            // whatever the settings give.
            if (timeSpeeds[0] < 1f)
            {
                timeSpeeds[0] = 1f;
            }
        }

        public void ResetSpeedSetting()
        {
            CurrentSpeedIndex   = 0;
            PlayerPrefs.SetInt(PnpEventConstants.BC_CURRENT_GAMEPLAY_SPEED_INDEX, CurrentSpeedIndex);
        }
        
        private void LoadSpeedSettings(bool isAutoPlay)
        {
            CurrentSpeedIndex   = PlayerPrefs.GetInt(PnpEventConstants.BC_CURRENT_GAMEPLAY_SPEED_INDEX, 0);
            // A saved index past the end is clamped to the last step, e.g. a stored 5 becomes 2.
            if (CurrentSpeedIndex >= timeSpeeds.Length)
            {
                CurrentSpeedIndex = timeSpeeds.Length - 1;
            }

            // This toggles rather than sets: with autoplay requested, the flag turns on only if it
            // was off, so two calls with true leave it off; a false argument always clears it.
            isAutoPlaySpeedApplied = isAutoPlay && !isAutoPlaySpeedApplied;
            ApplySpeed(isAutoPlaySpeedApplied);
        }

        public void SetGameplaySpeedIndex(int speedIndex)
        {
            // An index at or beyond the step count is ignored, with nothing saved or applied.
            if (speedIndex >= timeSpeeds.Length)
            {
                return;
            }

            CurrentSpeedIndex = speedIndex;
            SaveSpeedAndApplySpeed();
        }

        public void ChangeSpeed()
        {
            // Advances one step and wraps to the first, e.g. from 2 the index becomes 3 and is
            // then reset to 0.
            var index   = ++CurrentSpeedIndex;
            if (index >= timeSpeeds.Length)
            {
                CurrentSpeedIndex = 0;
            }
            SaveSpeedAndApplySpeed();
        }

        private void SaveSpeedAndApplySpeed()
        {
            PlayerPrefs.SetInt(PnpEventConstants.BC_CURRENT_GAMEPLAY_SPEED_INDEX, CurrentSpeedIndex);

            // While paused the new index is saved but not applied, so the pause holds until
            // something calls ApplySpeed.
            if (!IsPaused())
            {
                ApplySpeed(isAutoPlaySpeedApplied);
            }
        }

        /// <summary>
        /// The Timescale in between default & max speed
        /// </summary>
        public float GetTimeScale()
        {
            return timeSpeeds[CurrentSpeedIndex];
        }

        public void SetTimeScale(float timeScale)
        {
            Singleton<GARLETOR.TimeKeeper>.Instance.globalTimeScale   = timeScale;
            Time.timeScale          = timeScale;
        }

        public bool IsPaused()
        {
            // Any non-positive scale counts as paused, so Pause and SetTimeScale(0) produce the
            // same state.
            return Time.timeScale <= 0f;
        }

        public void Pause()
        {
            SetTimeScale(0f);
        }

        public void ApplySpeed(bool isAutoPlay = false)
        {
            var autoplayspeed  = GlobalVars.GetGameAutoplaySpeedPercent() * 0.01f;
            // Autoplay multiplies the current step, e.g. a 1.5 step with an autoplay percent of
            // 200 gives 3.0; otherwise the step is used as is.
            float timeScale = isAutoPlay ? timeSpeeds[CurrentSpeedIndex] * autoplayspeed : timeSpeeds[CurrentSpeedIndex];

            SetTimeScale(timeScale);
        }

        public void AdjustAutoplaySpeed(bool autoPlay)
        {
            // When paused, the autoplay flag is left unchanged and no scale is applied.
            if (IsPaused())
            {
                return;
            }

            isAutoPlaySpeedApplied  = autoPlay && !isAutoPlaySpeedApplied;
            ApplySpeed(isAutoPlaySpeedApplied);
        }

        public void OnStartGame(bool isAutoPlay)
        {
            LoadSpeedSettings(isAutoPlay);
        }

        public void ResumeStandardTimeScale()
        {
            //we don't want to apply autoplay speedup when we exit battles
            isAutoPlaySpeedApplied = false;
            // Sets a scale of 1 directly, leaving CurrentSpeedIndex and the saved index untouched.
            SetTimeScale(1);
        }

        public void ResumeStandardGameplaySpeed()
        {
            // Unlike ResumeStandardTimeScale, this also saves index 0, so the next OnStartGame
            // starts at the first step.
            ResetSpeedSetting();
            ApplySpeed(false);
        }
    }
}

/*
 * Keeps four separate time channels (UI, VFX, Camera, Gameplay), each with its own scale,
 * per-frame delta and accumulated elapsed time, all taken from Unity's frame delta. Update must
 * run once per frame to refresh every channel: it multiplies Time.deltaTime by the channel scale
 * and globalTimeScale, clamps the result, then adds it to elapsed time. Callers go through the
 * static helper properties, which create the singleton on first access and forward each read or
 * write to the instance using the channel's enum value. Pause saves the current scale and sets it
 * to zero, and Unpause restores the saved scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GARLETOR
{
    public partial class TimeKeeper : Singleton<TimeKeeper>
    {
        /// <summary>
        /// Each TimeTypes value is cast to int and used as a list index, so channel values must lie
        /// in 0..TIME_TYPES_COUNT-1.
        /// </summary>
        public const int TIME_TYPES_COUNT = 4;

        /// <summary>
        /// The helpers hold only their channel enum, so they keep working when the instance is
        /// recreated. ResetStaticVariables rebuilds them alongside the singleton state.
        /// </summary>
        private static TimeTypeHelper _UI = new TimeTypeHelper(TimeTypes.UI);
        private static TimeTypeHelper _VFX = new TimeTypeHelper(TimeTypes.VFX);
        private static TimeTypeHelper _Camera = new TimeTypeHelper(TimeTypes.Camera);
        private static TimeTypeHelper _Gameplay = new TimeTypeHelper(TimeTypes.Gameplay);

        public partial class TimeTypeHelper
        {
            public TimeTypeHelper(TimeTypes timeType)
            {
                tt = timeType;
            }


            public float deltaTime
            {
                // The instance is looked up on every access rather than cached in the helper.
                get { return Singleton<TimeKeeper>.Instance.GetDeltaTime(tt); }
            }

            public float elaspedTime
            {
                get { return Singleton<TimeKeeper>.Instance.GetElapsedTime(tt); }
            }


            /// <summary>
            /// This property has a setter only, and the value passes through SetTimeScale's clamp.
            /// </summary>
            public float timeScale
            {
                set { Singleton<TimeKeeper>.Instance.SetTimeScale(tt, value); }
            }
            public void Pause()
            {
                Singleton<TimeKeeper>.Instance.Pause(tt);
            }

            public void Unpause()
            {
                Singleton<TimeKeeper>.Instance.Unpause(tt);
            }

            public bool IsPaused()
            {
                 return Singleton<TimeKeeper>.Instance.IsPaused(tt);
            }
        }

        class TimeChannel
        {
            public TimeChannel()
            {
                pausedTimeScale = 1.0f;
                timeScale = 1.0f;
                deltaTime = 0.0f;
                elapsedTime = 0.0f;
            }
		
            /// <summary>
            /// Holds the scale saved by Pause for Unpause to restore. It starts at 1, so calling
            /// Unpause without an earlier Pause sets the scale to 1.
            /// </summary>
            public float pausedTimeScale;
            public float timeScale;
            public float deltaTime;
            public float elapsedTime;
        }

        List<TimeChannel> timeChannels;

        /// <summary>
        /// Multiplies every channel's delta. IsPaused reports all channels as paused when this
        /// value is 0 or below.
        /// </summary>
        public float globalTimeScale = 1.0f;

        /// <summary>
        /// Upper bound on a channel's per-frame delta in Update, while timeScaleClamp bounds the
        /// values accepted by SetTimeScale.
        /// </summary>
        public float deltaTimeClamp = 10.0f;
        public float timeScaleClamp = 3.0f;

        public static TimeTypeHelper UI { 
            get { 
                // Touching a helper makes sure an instance exists, so the helper's forwarding
                // calls can reach Singleton Instance.
                if (!Singleton<TimeKeeper>.Exists)
                {
                    Singleton<TimeKeeper>.Create();
                }
                return _UI; 
            } 
        }

        public static TimeTypeHelper VFX
        {
            get
            {
                if (!Singleton<TimeKeeper>.Exists)
                {
                    Singleton<TimeKeeper>.Create();
                }
                return _VFX;
            }
        }

        public static TimeTypeHelper Camera
        {
            get
            {
                if (!Singleton<TimeKeeper>.Exists)
                {
                    Singleton<TimeKeeper>.Create();
                }
                return _Camera;
            }
        }

        public static TimeTypeHelper Gameplay
        {
            get
            {
                if (!Singleton<TimeKeeper>.Exists)
                {
                    Singleton<TimeKeeper>.Create();
                }
                return _Gameplay;
            }
        }


        public TimeKeeper()
        {
            timeChannels = new List<TimeChannel>();
		
            // Adds one channel per time type, in enum index order.
            for(int i = 0,count = TIME_TYPES_COUNT; i < count; ++i)
            {
                timeChannels.Add(new TimeChannel());
            }
        }


        public static void ResetStaticVariables()
        {
            Singleton<TimeKeeper>.SingletonResetStaticVariables();
            _UI = new TimeTypeHelper(TimeTypes.UI);
            _VFX = new TimeTypeHelper(TimeTypes.VFX);
            _Camera = new TimeTypeHelper(TimeTypes.Camera);
            _Gameplay = new TimeTypeHelper(TimeTypes.Gameplay);

        }

        /// <summary>
        /// Restores only the scales; delta, elapsed time and the saved pause scale keep their
        /// values.
        /// </summary>
        public void Reset()
        {
            for(int i = 0,count = TIME_TYPES_COUNT; i < count; ++i)
            {
                timeChannels[i].timeScale = 1.0f;
            }
        }
	
        public void SetTimeScale(TimeTypes channel, float timeScale)
        {
            // Only values above the cap produce a warning; negative values are raised to 0 without
            // one. For example, a request of 5 with a cap of 3 logs a warning and stores 3.
            if( timeScale > timeScaleClamp )
            {
                Debug.LogWarning( "TimeKeeper: timeScale of " + timeScale + "exceeds the cap of " + timeScaleClamp + " for channel: " + channel.ToString() + ", capping at: " + timeScaleClamp );
            }

            float timeScaleSanitized = Mathf.Clamp( timeScale, 0.0f, timeScaleClamp );
            timeChannels[(int)channel].timeScale = timeScaleSanitized;

        }

        public void Pause(TimeTypes channel)
        {
            // If Pause is called twice, the second call saves 0, and a later Unpause then leaves
            // the channel at 0.
            timeChannels[(int)channel].pausedTimeScale = timeChannels[(int)channel].timeScale;
            SetTimeScale(channel,0.0f);
        }

        public void Unpause(TimeTypes channel)
        {
            // The restored scale goes through the clamp again.
            SetTimeScale(channel, timeChannels[(int)channel].pausedTimeScale);
        }

        public bool IsPaused(TimeTypes channel)
        {
            return timeChannels[(int)channel].timeScale <= 0.0f || globalTimeScale <= 0.0f;
        }

        public float GetDeltaTime(TimeTypes channel)
        {
            return timeChannels[(int)channel].deltaTime;
        }
	
        public float GetElapsedTime(TimeTypes channel)
        {
            return timeChannels[(int)channel].elapsedTime;
        }
	
        // Update is called once per frame
        public void Update() {
            for(int i = 0,count = TIME_TYPES_COUNT; i < count; ++i)
            {
                // For example, a frame delta of 0.016 with a channel scale of 0.5 and a global
                // scale of 1 gives 0.008.
                timeChannels[i].deltaTime = Time.deltaTime * timeChannels[i].timeScale * globalTimeScale;
                if( timeChannels[i].deltaTime > deltaTimeClamp )
                {
                    DebugLog.TraceWarning( "TimeKeeper: deltaTime of " + timeChannels[i].deltaTime + "exceeds the cap of " + deltaTimeClamp + " for channel: " + ( (TimeTypes) i ).ToString() + ", capping at: " + deltaTimeClamp );
                }
                // The lower bound of 0 keeps elapsed time from decreasing, even when a scale is
                // negative.
                timeChannels[i].deltaTime = Mathf.Clamp( timeChannels[i].deltaTime, 0.0f, deltaTimeClamp );
                timeChannels[i].elapsedTime += timeChannels[i].deltaTime;
            }

        }
    }
}

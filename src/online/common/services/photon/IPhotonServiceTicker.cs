using System;

namespace online.common.services.photon
{
    /// <summary>
    /// Public interface for a photon service ticker.
    /// </summary>
    public interface IPhotonServiceTicker
    {
        /// <summary>
        /// Gets and sets the amount of milliseconds to delay between tick durations.
        /// </summary>
        int TickDelayMilliseconds { get; set; }

        /// <summary>
        /// Begins a photon service tick.
        /// </summary>
        void BeginServiceTick();

        /// <summary>
        /// Ends a photon service tick.
        /// </summary>
        void EndServiceTick();

        /// <summary>
        /// Callback to invoke when a server tick occurs.
        /// </summary>
        Action OnServiceTick { get; set; }
    }
}

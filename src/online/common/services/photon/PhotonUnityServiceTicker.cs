using System;
using System.Diagnostics;
using UnityEngine;

namespace online.common.services.photon
{
	/// <summary>
	/// Services Photon from the game's frame loop: OnServiceTick runs in Update once at least
	/// TickDelayMilliseconds have passed since the last tick.
	/// </summary>
	public class PhotonUnityServiceTicker : MonoBehaviour, IPhotonServiceTicker
	{
		private readonly Stopwatch _stopwatch = new Stopwatch();
		private bool _ticking;
		private long _lastTick;

		public PhotonUnityServiceTicker()
		{
			OnServiceTick = () => {};
		}

		public int TickDelayMilliseconds { get; set; }

		public Action OnServiceTick { get; set; }

		public void BeginServiceTick()
		{
			_ticking = true;
			_stopwatch.Reset();
			_stopwatch.Start();
			_lastTick = -TickDelayMilliseconds;
		}

		public void EndServiceTick()
		{
			_ticking = false;
			_stopwatch.Stop();
		}

		private void Update()
		{
			if (!_ticking)
			{
				return;
			}
			long now = _stopwatch.ElapsedMilliseconds;
			if (now - _lastTick >= TickDelayMilliseconds)
			{
				_lastTick = now;
				OnServiceTick();
			}
		}

		private void OnDestroy()
		{
			EndServiceTick();
		}
	}
}

/*
 * Starts gifting either with update and failure callbacks, or from a start response already
 * received.
 */
using System;
using System.Collections.Generic;
using online.client.bootstrap;

namespace online.common.services.gifting
{
	public interface IGiftingController
	{
		void Start(Action<IGiftingInfo> onUpdate, Func<IRequestInfo, int, string, bool> onFailure);
		void Start(StartGiftingSystemResponse resp);
	}
}

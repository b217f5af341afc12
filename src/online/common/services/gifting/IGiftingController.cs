using System;
using System.Collections.Generic;
using online.client.bootstrap;

namespace online.common.services.gifting
{
	public interface IGiftingController
	{
		IGiftingInfo AllGiftInfo { get; }
		IDictionary<int, IGiftingCommand> PendingCommands { get; }
		void Start(Action<IGiftingInfo> onUpdate, Func<IRequestInfo, int, string, bool> onFailure);
		void Start(StartGiftingSystemResponse resp);
		void Refresh(RefreshGiftingSystemResponse resp);
		void Refresh();
		int QueueCollectGift(IGiftItem gift);
		int QueueCollectAndGiftBack(IGiftItem gift, string message, string meta);
		int QueueRespondToGiftRequest(IGiftItem giftRequest, string message, string meta);
		int QueueSendGift(long giftDefId, long toUserId, bool isRequest, string message, string meta);
		int QueueUseGiftCard(long toUserId, long giftCardId, string message, string meta);
		int QueueIgnoreGift(IGiftItem gift);
		void Tick(float delta);
		void CancelCommand(int commandId);
		void ExecutePendingCommands();
		void ClearPendingCommands();
	}
}

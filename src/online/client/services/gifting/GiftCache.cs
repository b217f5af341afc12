/*
 * Keeps the gifting data from the server's replies in dictionaries keyed by id. A start reply
 * rebuilds the definitions, their tags and the gift-back lists, then replaces the user's gifts and
 * cards. A refresh reply replaces only the user's gifts and cards. Gift senders are only added or
 * overwritten here, and the next-send time changes only when a reply carries one.
 */
using System;
using System.Collections.Generic;
using online.common.services;
using online.common.services.gifting;

namespace online.client.services.gifting
{
	/// <summary>
	/// The gifting data last sent by the server: definitions, the user's gifts and gift cards, and
	/// who sent them.
	/// </summary>
	public class GiftCache
	{
		public Dictionary<long, GiftDefDTO> giftDefs = new Dictionary<long, GiftDefDTO>();
		public Dictionary<long, List<GiftDefTagDTO>> giftDefTagsByGiftDefId = new Dictionary<long, List<GiftDefTagDTO>>();
		/// <summary>
		/// Maps a gift definition id to the definition ids that can be sent back for it.
		/// </summary>
		public Dictionary<long, List<long>> giftBacks = new Dictionary<long, List<long>>();
		public Dictionary<long, GiftInstanceDTO> giftInstances = new Dictionary<long, GiftInstanceDTO>();
		public Dictionary<long, GiftCardDTO> giftCards = new Dictionary<long, GiftCardDTO>();
		public Dictionary<string, UserInfo> giftSenders = new Dictionary<string, UserInfo>();
		/// <summary>
		/// Stays at DateTime.MinValue until a reply sets it.
		/// </summary>
		public DateTime nextSendAllowed = DateTime.MinValue;

		public void Update(StartGiftingSystemResponse resp)
		{
			// resp is read without a null check; GiftingClient filters out null replies before
			// calling.
			giftDefs.Clear();
			giftDefTagsByGiftDefId.Clear();
			giftBacks.Clear();
			foreach (GiftDefDTO def in resp.giftDefs ?? new GiftDefDTO[0])
			{
				// A duplicate id keeps the last definition sent.
				giftDefs[def.id] = def;
			}
			foreach (GiftDefTagDTO tag in resp.giftDefTags ?? new GiftDefTagDTO[0])
			{
				List<GiftDefTagDTO> tags;
				if (!giftDefTagsByGiftDefId.TryGetValue(tag.giftDef_id, out tags))
				{
					giftDefTagsByGiftDefId[tag.giftDef_id] = tags = new List<GiftDefTagDTO>();
				}
				tags.Add(tag);
			}
			foreach (GiftBackDTO back in resp.giftBacks ?? new GiftBackDTO[0])
			{
				List<long> backs;
				if (!giftBacks.TryGetValue(back.giftDef_id, out backs))
				{
					giftBacks[back.giftDef_id] = backs = new List<long>();
				}
				backs.Add(back.giftBackDef_id);
			}
			ReplaceUserGifts(resp.giftInstances, resp.giftCards, resp.giftSenders, resp.nextSendAllowed);
		}

		public void Update(RefreshGiftingSystemResponse resp)
		{
			ReplaceUserGifts(resp.giftInstances, resp.giftCards, resp.giftSenders, resp.nextSendAllowed);
		}

		private void ReplaceUserGifts(GiftInstanceDTO[] gifts, GiftCardDTO[] cards, UserInfo[] senders, DateTime? sendAllowed)
		{
			giftInstances.Clear();
			foreach (GiftInstanceDTO gift in gifts ?? new GiftInstanceDTO[0])
			{
				giftInstances[gift.id] = gift;
			}
			giftCards.Clear();
			foreach (GiftCardDTO card in cards ?? new GiftCardDTO[0])
			{
				giftCards[card.id] = card;
			}
			foreach (UserInfo sender in senders ?? new UserInfo[0])
			{
				// Senders without an id are skipped.
				if (sender != null && sender.id != null)
				{
					giftSenders[sender.id] = sender;
				}
			}
			if (sendAllowed.HasValue)
			{
				nextSendAllowed = sendAllowed.Value;
			}
		}

		public void RemoveGifts(IEnumerable<long> giftInstanceIds)
		{
			if (giftInstanceIds == null)
			{
				return;
			}
			foreach (long id in giftInstanceIds)
			{
				// Unknown ids are ignored.
				giftInstances.Remove(id);
			}
		}
	}
}

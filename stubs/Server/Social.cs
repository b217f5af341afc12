// Stand-in for the game's server: the player's friends (relations by type), the pending invitations between the player
// and the server's other users (its rivals), and the gifts sent to and by the player; the users it recommends and finds,
// and their characters for the player to inspect.
// What the other users do reaches the server as done from their own devices (Invite, Answer, Gift).
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.inspect;
using blackcomb.common.services.inventory;
using blackcomb.common.services.players;
using blackcomb.common.services.relation;
using common.x.tinyjson;
using Lornetro.Inventory;
using online.common.services;
using online.common.services.accounts;
using online.common.services.photon;
using online.common.services.social;
using online.common.services.gifting;
using online.common.services.invitation;
using online.common.services.itemtx;
using online.common.services.relation;
using online.db;

namespace StandInServer
{
	public partial class GameServer
	{
		// The relation types (1: friend, 3: trooper); an invitation of a type makes a relation of that type once accepted.
		public static readonly long[] RelationTypes = { 1, 3 };
		public const long RelationLimit = 20;
		public const long InvitationLimit = 5;
		public const long TrooperRelationType = 3;
		// What the game reads in a removal's result when a trooper was let go.
		public const string TrooperFree = "Trooper Free";

		public List<RelationDTO> Relations = new List<RelationDTO>();
		public List<InvitationDTO> Invitations = new List<InvitationDTO>();
		public List<GiftInstanceDTO> Gifts = new List<GiftInstanceDTO>();

		// The gifts there are, and the item definition and quantity that each gift's item transaction grants.
		public readonly List<GiftDefDTO> GiftDefs = new List<GiftDefDTO>();
		public readonly Dictionary<long, long[]> GiftTxItems = new Dictionary<long, long[]>();

		private long lastSocialId;

		private UserDTO Me()
		{
			return new UserDTO { id = Player.UserId, username = "player" + Player.UserId, displayName = "Player " + Player.UserId };
		}

		// Another user as the player sees them: names, and the meta the game reads of a user (last played, level, and the
		// representative character's summary under the character slot's key, which the friends list checks under its own).
		private UserDTO OtherUser(long userId)
		{
			Rival rival = Rivals.FirstOrDefault(r => r.UserId == userId);
			if (rival == null)
			{
				return null;
			}
			string repCharacter = JSON.Dump(Characters(rival).Take(1).ToArray(), EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties);
			return new UserDTO
			{
				id = rival.UserId.ToString(), username = rival.Name, displayName = rival.Name,
				meta = new Dictionary<string, string>
				{
					{ UserMetaKeys.PLAYER_LASTPLAYED, DateTime.UtcNow.ToString("o") }, { UserMetaKeys.PLAYER_LEVEL, rival.Level.ToString() },
					{ SlotTypeDefinitions.CHARACTER_SLOT, repCharacter }, { AuthenticatePhotonClientResponse.StopAllConnections("", 5777), repCharacter }
				}
			};
		}

		// Another user's characters, as others see them: the team's characters in the character slot, the first standing for
		// the user.
		private static IEnumerable<InventoryItemSummaryDto> Characters(Rival rival)
		{
			return rival.Team.assignedEddies.Concat(rival.Team.assignedAllies).Select((character, i) => new InventoryItemSummaryDto
			{
				itemInstance_id = rival.UserId + (i + 1).ToString("00"), itemDef_id = character.characterDefId.ToString(), quantity = "1", level = character.level.ToString(),
				itemSlot_id = SlotId.CHARACTERS.ToString(), itemSlotSequence = (i + 1).ToString(), meta = "{}"
			});
		}

		// The player inspects another user: that user's characters.
		private object RemoteInspect(Route route, object request, object response)
		{
			long userId = ((BlackcombRemoteInspectRequest)request).remoteUserId;
			Rival rival = Rivals.FirstOrDefault(r => r.UserId == userId);
			return new BlackcombRemoteInspectResponse
			{
				result = rival != null ? BlackcombRemoteInspectResponse.Result.SUCCESS : BlackcombRemoteInspectResponse.Result.FAILURE_REMOTE_INSPECT_NO_INSTANCES_FOUND,
				remoteUserId = userId,
				remoteItemSummaries = rival != null ? Characters(rival).ToArray() : new InventoryItemSummaryDto[0],
				remoteUserInfo = OtherUser(userId)
			};
		}

		// Another user invites the player, as done from that user's device.
		public InvitationDTO Invite(long fromUserId, long invitationType)
		{
			InvitationDTO invitation = NewInvitation(OtherUser(fromUserId), Me(), invitationType);
			Invitations.Add(invitation);
			SaveState();
			return invitation;
		}

		// Another user sends the player a gift, as done from that user's device.
		public GiftInstanceDTO Gift(long fromUserId, long giftDefId)
		{
			GiftInstanceDTO gift = new GiftInstanceDTO { id = ++lastSocialId, giftDef_id = giftDefId, sender_user_id = fromUserId, receiver_user_id = long.Parse(Player.UserId), sentOn = DateTime.UtcNow };
			Gifts.Add(gift);
			SaveState();
			return gift;
		}

		// Another user answers the player's invitation, as done from that user's device; an accepted one makes the relation.
		public InvitationDTO Answer(long fromUserId, InvitationStatus status)
		{
			InvitationDTO invitation = Invitations.FirstOrDefault(i => i.src_user.id == Player.UserId && i.dest_user.id == fromUserId.ToString());
			if (invitation != null)
			{
				Invitations.Remove(invitation);
				invitation.status = status;
				if (status == InvitationStatus.Accepted)
				{
					NewRelation(invitation.invitationType, invitation.dest_user);
				}
				SaveState();
			}
			return invitation;
		}

		private RelationDTO NewRelation(long relationType, UserDTO with)
		{
			RelationDTO relation = new RelationDTO { id = ++lastSocialId, relationType = relationType, src_user = Me(), dest_user = with, createdOn = DateTime.UtcNow };
			Relations.Add(relation);
			return relation;
		}

		private InvitationDTO NewInvitation(UserDTO from, UserDTO to, long invitationType)
		{
			return new InvitationDTO
			{
				id = ++lastSocialId,
				invitationType = invitationType,
				invitationTypeName = RelationInvitationConsts.TagValue,
				src_user = from,
				dest_user = to,
				sentTime = DateTime.UtcNow,
				expiryTime = DateTime.UtcNow.AddDays(7),
				status = InvitationStatus.Pending
			};
		}

		// The start's friends, invitations and gifts.
		private object StartSocial(object response)
		{
			blackcomb.common.services.BlackcombStartResponse resp = response as blackcomb.common.services.BlackcombStartResponse;
			if (resp != null)
			{
				resp.relationGetResponse = new RelationGetAllResponse
				{
					responseStatus = RelationResponseStatus.OK,
					relations = Relations.ToArray(),
					relationLimits = RelationTypes.Select(type => new RelationLimit { relationType = type, max = RelationLimit }).ToArray(),
					cacheHashes = new Dictionary<string, string>()
				};
				resp.invitationGetResponse = (InvitationGetResponse)GetInvitations(null, null, null);
				resp.startGiftingSystemResponse = (StartGiftingSystemResponse)StartGifting(null, null, null);
			}
			return response;
		}

		private object GetInvitations(Route route, object request, object response)
		{
			return new InvitationGetResponse
			{
				responseStatus = InvitationResponseStatus.Success,
				invites = Invitations.ToArray(),
				invitationLimits = RelationTypes.Select(type => new InvitationLimit { invitationType = type, max = InvitationLimit }).ToArray(),
				cacheHashes = new Dictionary<string, string>()
			};
		}

		// The player invites another user, while the player's pending invitations of the type are under the limit.
		private object SendInvitation(Route route, object request, object response)
		{
			InvitationSendRequest req = (InvitationSendRequest)request;
			UserDTO to = OtherUser(req.dest_user_id);
			InvitationSendResponse resp = new InvitationSendResponse();
			if (to == null)
			{
				resp.responseStatus = InvitationResponseStatus.Failure_UserNotFound;
			}
			else if (Invitations.Count(i => i.src_user.id == Player.UserId && i.invitationType == req.invitationType_id) >= InvitationLimit)
			{
				resp.responseStatus = InvitationResponseStatus.Failure_InvitationOverflow;
			}
			else
			{
				resp.sentInvite = NewInvitation(Me(), to, req.invitationType_id);
				Invitations.Add(resp.sentInvite);
			}
			return resp;
		}

		// The player accepts or rejects an invitation sent to the player; an accepted one makes the relation of its type.
		private object SetInvitationStatus(Route route, object request, object response)
		{
			InvitationSetStatusRequest req = (InvitationSetStatusRequest)request;
			InvitationDTO invitation = Invitations.FirstOrDefault(i => i.id == req.id && i.dest_user.id == Player.UserId);
			InvitationSetStatusResponse resp = new InvitationSetStatusResponse();
			if (invitation == null)
			{
				resp.responseStatus = InvitationResponseStatus.Failure_InvitationNotFound;
				return resp;
			}
			Invitations.Remove(invitation);
			invitation.status = req.status;
			resp.altered = invitation;
			if (req.status == InvitationStatus.Accepted)
			{
				RelationDTO relation = NewRelation(invitation.invitationType, invitation.src_user);
				resp.invitationHandlerOutput = new InvitationHandlerOutput { invitationId = invitation.id, output = JSON.Dump(relation, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties) };
			}
			return resp;
		}

		private object CancelInvitation(Route route, object request, object response)
		{
			InvitationCancelRequest req = (InvitationCancelRequest)request;
			InvitationDTO invitation = Invitations.FirstOrDefault(i => i.id == req.id && i.src_user.id == Player.UserId);
			InvitationCancelResponse resp = new InvitationCancelResponse();
			if (invitation == null)
			{
				resp.responseStatus = InvitationResponseStatus.Failure_InvitationNotFound;
				return resp;
			}
			Invitations.Remove(invitation);
			invitation.status = InvitationStatus.Canceled;
			resp.canceled = invitation;
			return resp;
		}

		// The player lets relations go; a trooper let go counts against the player's trooper deletes.
		private object RemoveRelations(Route route, object request, object response)
		{
			RelationRemoveRequest[] removes = ((BlackcombRemoveRelationRequest)request).removeRequests ?? new RelationRemoveRequest[0];
			RelationDTO[] removed = removes.Select(remove => Relations.FirstOrDefault(r => r.id == remove.id)).ToArray();
			foreach (RelationDTO relation in removed.Where(r => r != null))
			{
				Relations.Remove(relation);
				Player.TrooperDeletes += relation.relationType == TrooperRelationType ? 1 : 0;
			}
			return new BlackcombRemoveRelationResponse
			{
				removeResponses = removed.Select(r => new RelationRemoveResponse { responseStatus = r != null ? RelationRemoveResponse.ResponseStatus.OK : RelationRemoveResponse.ResponseStatus.Failure_RelationNotFound, deletedRelation = r }).ToArray(),
				results = removed.Select(r => r != null && r.relationType == TrooperRelationType ? TrooperFree : null).ToArray(),
				player = Player.PlayerDto()
			};
		}

		// The users the player has no relation with yet, for the game to pick its recommendations from.
		private object RecommendedFriends(Route route, object request, object response)
		{
			return new BlackcombRecommendedFriendsResponse
			{
				recommendedUserList = Rivals.Where(r => !Relations.Any(relation => relation.dest_user.id == r.UserId.ToString())).Select(r => (UserInfo)OtherUser(r.UserId)).ToList()
			};
		}

		// The friends search: users by id, by username (a part of it, in any case) or by e-mail (the player's own account
		// is the one with an e-mail here).
		private object ReportFriends(Route route, object request, object response)
		{
			UserDTO me = Me();
			ExternalAuthentication email = identities.FirstOrDefault(i => i.provider == ExternalIdentityProvider.Email.ToString() || i.provider == ExternalIdentityProvider.Roadhouse.ToString());
			UserDTO[] users = new[] { me }.Concat(Rivals.Select(r => OtherUser(r.UserId))).ToArray();
			ExternalIdentityLookup[] lookups = ((ReportFriendsRequest)request).friends ?? new ExternalIdentityLookup[0];
			return new UserInfoByExternalIdentityResponse
			{
				externalIdentities = lookups.SelectMany(lookup => users.Where(user =>
					lookup.provider == ExternalIdentityProvider.Roadhouse ? user.id == lookup.id
					: lookup.provider == ExternalIdentityProvider.Username ? lookup.id != null && user.username.IndexOf(lookup.id, StringComparison.OrdinalIgnoreCase) >= 0
					: lookup.provider == ExternalIdentityProvider.Email && user == me && email != null && string.Equals(email.uid, lookup.id, StringComparison.OrdinalIgnoreCase))
					.Select(user => new ExternalIdentityDTO { provider = lookup.provider.ToString(), id = lookup.id, displayName = user.displayName, userInfo = user })).ToArray()
			};
		}

		private GiftInstanceDTO[] GiftsToPlayer()
		{
			return Gifts.Where(g => g.receiver_user_id.ToString() == Player.UserId).ToArray();
		}

		private UserInfo[] GiftSenders()
		{
			return GiftsToPlayer().Select(g => (UserInfo)OtherUser(g.sender_user_id)).Where(u => u != null).ToArray();
		}

		private object StartGifting(Route route, object request, object response)
		{
			return new StartGiftingSystemResponse
			{
				giftDefs = GiftDefs.ToArray(),
				giftDefTags = new GiftDefTagDTO[0],
				giftInstances = GiftsToPlayer(),
				giftCards = new GiftCardDTO[0],
				giftSenders = GiftSenders(),
				giftBacks = new GiftBackDTO[0]
			};
		}

		private object RefreshGifting(Route route, object request, object response)
		{
			return new RefreshGiftingSystemResponse { giftInstances = GiftsToPlayer(), giftCards = new GiftCardDTO[0], giftSenders = GiftSenders() };
		}

		// Sends each gift of a known definition to a user the server has; the player holds no gift cards to use.
		private SendGiftResponse SendGifts(SendGiftDTO[] gifts, SendGiftCardDTO[] giftCards)
		{
			List<GiftResultDTO> results = new List<GiftResultDTO>();
			foreach (SendGiftDTO gift in gifts ?? new SendGiftDTO[0])
			{
				bool sent = GiftDefs.Any(d => d.id == gift.giftDef_id) && OtherUser(gift.to_user_id) != null;
				if (sent)
				{
					Gifts.Add(new GiftInstanceDTO { id = ++lastSocialId, giftDef_id = gift.giftDef_id, sender_user_id = long.Parse(Player.UserId), receiver_user_id = gift.to_user_id, isRequest = gift.isRequest, message = gift.message, meta = gift.meta, sentOn = DateTime.UtcNow });
				}
				results.Add(new GiftResultDTO { result = sent ? GiftResult.SUCCESS : GiftResult.FAILURE_NOT_FOUND, giftDef_id = gift.giftDef_id, to_user_id = gift.to_user_id });
			}
			GiftResultDTO[] cardResults = (giftCards ?? new SendGiftCardDTO[0]).Select(card => new GiftResultDTO { result = GiftResult.FAILURE_NOT_FOUND, to_user_id = card.user_id }).ToArray();
			return new SendGiftResponse { giftResults = results.ToArray(), giftCardResults = cardResults };
		}

		// Takes the player's gifts of the ids out; a collected gift grants what its item transaction grants, a consumed
		// request nothing.
		private CollectGiftResponse CollectGifts(long[] giftInstanceIds, bool grant)
		{
			GiftInstanceDTO[] collected = GiftsToPlayer().Where(g => giftInstanceIds != null && giftInstanceIds.Contains(g.id)).ToArray();
			List<ItemDelta> deltas = new List<ItemDelta>();
			foreach (GiftInstanceDTO gift in collected)
			{
				Gifts.Remove(gift);
				GiftDefDTO def = GiftDefs.FirstOrDefault(d => d.id == gift.giftDef_id);
				long[] grants;
				if (grant && def != null && GiftTxItems.TryGetValue(def.itemTx_id, out grants))
				{
					deltas.Add(Player.Credit(grants[0], (int)grants[1]));
				}
			}
			return new CollectGiftResponse { collectedGiftInstances = collected.Select(g => g.id).ToArray(), txOutput = PlayerState.TxOutput(deltas) };
		}

		private object GiftingBatch(Route route, object request, object response)
		{
			SendCollectIgnoreRequest req = (SendCollectIgnoreRequest)request;
			long[] ignore = req.giftInstancesToIgnore ?? new long[0];
			GiftResult[] ignored = ignore.Select(id => GiftsToPlayer().Any(g => g.id == id) ? GiftResult.SUCCESS : GiftResult.FAILURE_NOT_FOUND).ToArray();
			Gifts.RemoveAll(g => ignore.Contains(g.id) && g.receiver_user_id.ToString() == Player.UserId);
			return new SendCollectIgnoreResponse
			{
				ignoreGiftResponse = new IgnoreGiftResponse { results = ignored },
				sendGiftResponse = SendGifts(req.sendGifts, req.sendGiftCards),
				collectGiftResponse = CollectGifts(req.giftInstancesToCollect, true),
				collectAndGiftBackResponse = new CollectAndGiftBackResponse
				{
					collectionResponse = CollectGifts(req.giftInstancesToCollectAndSendBack, true),
					sendResponse = SendGifts(req.giftsToSendBack, null)
				},
				consumedGiftRequests = CollectGifts(req.giftRequestIdsToConsume, false),
				giftRequestRepliesResponse = SendGifts(req.giftRequestReplies, null)
			};
		}
	}
}

/*
 * Keeps a client-side copy of the user's relations as a map from relation type to a map from
 * relation id to relation, plus a limit per type. The copy is loaded from the persistent cache at
 * construction, replaced by Start or RefreshAllOfType from server responses, and patched by Add,
 * Remove and invitation output. Put and OfType do every insertion, and Save rewrites the whole
 * flat set of relations to the cache after each of these updates. Limits live only in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using common.x.tinyjson;
using online.client.bootstrap;
using online.client.cache;
using online.client.services.invitation;
using online.common.services.relation;

namespace online.client.services.relation
{
	/// <summary>
	/// The user's relations (friends and the like) by relation type and id, and the limit of each
	/// type; relations made by accepted invitations arrive as the invitations' output.
	/// </summary>
	public class RelationClient : AbstractServiceClient, IRelationClient, IInvitationOutputHandler
	{
		/// <summary>
		/// Cache key of the flat array of every relation, written by Save and read by the
		/// constructor.
		/// </summary>
		private const string RelationsKey = "relations";

		private readonly ClientCache _persistentCache;
		/// <summary>
		/// Outer key is relationType, inner key is relation id. Inner maps are created on demand by
		/// OfType and only go away when Start clears everything, so a type can remain with an empty
		/// map.
		/// </summary>
		private readonly Dictionary<long, Dictionary<long, RelationDTO>> _relations = new Dictionary<long, Dictionary<long, RelationDTO>>();
		/// <summary>
		/// Not written by Save. GetRelationLimit reads a missing type as 0.
		/// </summary>
		private readonly Dictionary<long, long> _limits = new Dictionary<long, long>();

		public RelationClient(RequestFactory requestFactory, InvitationClient invitationClient, ClientCache persistentCache)
			: base(requestFactory)
		{
			_persistentCache = persistentCache;
			// Without an invitation client, HandleInvitationOutput is never wired up here.
			if (invitationClient != null)
			{
				invitationClient.AddInvitationOutputHandler(RelationInvitationConsts.TagValue, this);
			}
			if (_persistentCache != null)
			{
				// A null load counts as empty. Loaded relations go through Put without Save, since
				// they came from the cache.
				foreach (RelationDTO relation in _persistentCache.LoadObjectArray<RelationDTO>(RelationsKey) ?? new RelationDTO[0])
				{
					Put(relation);
				}
			}
		}

		/// <summary>
		/// Relations are replaced wholesale only if the response has a relations array; a null
		/// array keeps the current ones. Limits are merged: listed types are overwritten and others
		/// kept. Save runs even when only limits arrived.
		/// </summary>
		public void Start(RelationGetAllResponse response)
		{
			if (response == null)
			{
				return;
			}
			if (response.relations != null)
			{
				// Drops types the response leaves out. For example, with types 1 and 2 cached and
				// a response holding only type 1, type 2 is gone afterwards.
				_relations.Clear();
				foreach (RelationDTO relation in response.relations)
				{
					Put(relation);
				}
			}
			if (response.relationLimits != null)
			{
				foreach (RelationLimit limit in response.relationLimits)
				{
					_limits[limit.relationType] = limit.max;
				}
			}
			Save();
		}

		/// <summary>
		/// Same request and success handling as RefreshAllOfType.
		/// </summary>
		[Obsolete("Use RefreshAllOfType instead. To be removed.")]
		public IServiceRequest<RelationGetAllTypeResponse> GetAllType(long relationTypeId)
		{
			return RefreshAllOfType(relationTypeId);
		}

		public IServiceRequest<RelationGetAllTypeResponse> RefreshAllOfType(long relationTypeId)
		{
			return CreatePostServiceRequest<RelationGetAllTypeRequest, RelationGetAllTypeResponse>()
				.WithPostBody(new RelationGetAllTypeRequest { relationType = relationTypeId })
				.WithSuccessHandler(resp =>
				{
					if (resp == null || resp.responseStatus != RelationResponseStatus.OK)
					{
						return;
					}
					Dictionary<long, RelationDTO> ofType = OfType(relationTypeId);
					// Clearing first makes relations the server no longer lists disappear. Put
					// files each returned relation under its own relationType.
					ofType.Clear();
					foreach (RelationDTO relation in resp.relations ?? new RelationDTO[0])
					{
						Put(relation);
					}
					// Set on any OK response, even when relations is null or empty.
					_limits[relationTypeId] = resp.limit;
					Save();
				});
		}

		public IServiceRequest<RelationAddResponse> Add(long destUserId, long relationTypeId)
		{
			return CreatePostServiceRequest<RelationAddRequest, RelationAddResponse>()
				.WithPostBody(new RelationAddRequest { dest_user_id = destUserId, relationType = relationTypeId })
				.WithSuccessHandler(resp =>
				{
					// Only an OK response with addedRelations changes state. OnRelationReceived
					// saves once per added relation.
					if (resp != null && resp.responseStatus == RelationAddResponse.ResponseStatus.OK && resp.addedRelations != null)
					{
						foreach (RelationDTO relation in resp.addedRelations)
						{
							OnRelationReceived(relation);
						}
					}
				});
		}

		public IServiceRequest<RelationRemoveResponse> Remove(long id)
		{
			return CreatePostServiceRequest<RelationRemoveRequest, RelationRemoveResponse>()
				.WithPostBody(new RelationRemoveRequest { id = id })
				.WithSuccessHandler(resp =>
				{
					// The server's deletedRelation, not the id sent, decides what is removed
					// locally.
					if (resp != null && resp.responseStatus == RelationRemoveResponse.ResponseStatus.OK && resp.deletedRelation != null)
					{
						OnRelationRemoved(resp.deletedRelation);
					}
				});
		}

		public void OnRelationReceived(RelationDTO relation)
		{
			// A null relation is ignored by Put, but Save still rewrites the cache.
			Put(relation);
			Save();
		}

		public void OnRelationRemoved(RelationDTO relation)
		{
			if (relation == null)
			{
				return;
			}
			Dictionary<long, RelationDTO> ofType;
			// With a known type only that map is searched. Otherwise the id is removed from every
			// type's map, e.g. id 7 with unknown type 9 leaves types 1 and 2 without id 7.
			if (_relations.TryGetValue(relation.relationType, out ofType))
			{
				ofType.Remove(relation.id);
			}
			else
			{
				foreach (Dictionary<long, RelationDTO> relations in _relations.Values)
				{
					relations.Remove(relation.id);
				}
			}
			Save();
		}

		public void OnRelationLimitChanged(long relationTypeId, long limit)
		{
			// Memory only; no Save.
			_limits[relationTypeId] = limit;
		}

		public RelationDTO[] GetRelations(long relationTypeId)
		{
			Dictionary<long, RelationDTO> ofType;
			// Returns a new array, so later changes don't show in it. Unknown types give an empty
			// array.
			return _relations.TryGetValue(relationTypeId, out ofType) ? ofType.Values.ToArray() : new RelationDTO[0];
		}

		public Dictionary<long, Dictionary<long, RelationDTO>> GetAllRelations()
		{
			// The live map itself: callers' edits change this client's state and reach the cache
			// only at the next Save.
			return _relations;
		}

		public RelationDTO GetRelation(long relationId)
		{
			// Linear over all types; if one id sat under two types, the first type enumerated
			// wins.
			foreach (Dictionary<long, RelationDTO> ofType in _relations.Values)
			{
				RelationDTO relation;
				if (ofType.TryGetValue(relationId, out relation))
				{
					return relation;
				}
			}
			return null;
		}

		public long GetRelationLimit(long relationTypeId)
		{
			long limit;
			// 0 for any type never received.
			return _limits.TryGetValue(relationTypeId, out limit) ? limit : 0;
		}

		/// <summary>
		/// An accepted relation invitation's output: the relation it made, in JSON.
		/// </summary>
		public void HandleInvitationOutput(string invitationHandlerOutput)
		{
			if (string.IsNullOrEmpty(invitationHandlerOutput))
			{
				return;
			}
			try
			{
				// Any exception from parsing or from storing the relation is logged as a warning,
				// and the cached relations stay as they were.
				OnRelationReceived(JSON.Load(invitationHandlerOutput).Make<RelationDTO>());
			}
			catch (Exception e)
			{
				Logger.Warn("Could not read the relation of an invitation: " + e.Message);
			}
		}

		private Dictionary<long, RelationDTO> OfType(long relationTypeId)
		{
			Dictionary<long, RelationDTO> ofType;
			if (!_relations.TryGetValue(relationTypeId, out ofType))
			{
				// Get-or-create, so callers always receive a map they can write into.
				_relations[relationTypeId] = ofType = new Dictionary<long, RelationDTO>();
			}
			return ofType;
		}

		private void Put(RelationDTO relation)
		{
			if (relation != null)
			{
				// Keyed by id within the type, so a repeated id replaces the earlier relation of
				// that type.
				OfType(relation.relationType)[relation.id] = relation;
			}
		}

		private void Save()
		{
			if (_persistentCache != null)
			{
				// Flattening loses nothing, because each RelationDTO carries its own relationType
				// and the constructor regroups by it.
				_persistentCache.SaveObjectArray(RelationsKey, _relations.Values.SelectMany(x => x.Values).ToArray());
			}
		}
	}
}

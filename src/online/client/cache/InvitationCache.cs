/*
 * Holds the user's invitations in memory, grouped first by invitation type and then by id,
 * together with a limit per type and the server's cache hashes. The constructor fills all three
 * from the client cache. Every change that reaches Save writes all three back in full: the
 * invitations as one flat array, the limits as type/max pairs, and the hashes under the
 * invitations key with "-hash" added. Without a client cache the data lives in memory only.
 */
using System.Collections.Generic;
using System.Linq;
using online.client.bootstrap;
using online.common.services.invitation;

namespace online.client.cache
{
	/// <summary>
	/// The user's invitations by type and id, the limit of each type, and the server's hashes of
	/// them; kept in the client cache between sessions.
	/// </summary>
	public class InvitationCache
	{
		private const string InvitationsKey = "invitations";
		private const string LimitsKey = "invitation-limits";

		private readonly ClientCache _persistentCache;
		private readonly IServiceLogger _logger;
		/// <summary>
		/// Maps an invitation type to its maximum; a type with no entry reads as limit 0.
		/// </summary>
		private readonly Dictionary<long, long> _limits = new Dictionary<long, long>();
		/// <summary>
		/// Never null: the constructor falls back to this empty dictionary, and Start only swaps in
		/// a non-null copy.
		/// </summary>
		private Dictionary<string, string> _cacheHashes = new Dictionary<string, string>();

		public InvitationCache(ClientCache persistentCache, IServiceLogger logger)
		{
			_persistentCache = persistentCache;
			_logger = logger;
			Invitations = new Dictionary<long, Dictionary<long, InvitationDTO>>();
			if (_persistentCache != null)
			{
				// Put skips any null entry in the stored array.
				foreach (InvitationDTO invitation in _persistentCache.LoadObjectArray<InvitationDTO>(InvitationsKey) ?? new InvitationDTO[0])
				{
					Put(invitation);
				}
				foreach (InvitationLimit limit in _persistentCache.LoadObjectArray<InvitationLimit>(LimitsKey) ?? new InvitationLimit[0])
				{
					_limits[limit.invitationType] = limit.max;
				}
				_cacheHashes = _persistentCache.LoadSingleObject<Dictionary<string, string>>(InvitationsKey + "-hash") ?? _cacheHashes;
			}
		}

		public Dictionary<long, Dictionary<long, InvitationDTO>> Invitations { get; private set; }

		/// <summary>
		/// Takes the server's invitations (null: unchanged since the hashes sent), limits and hashes.
		/// </summary>
		public void Start(InvitationDTO[] invitations, Dictionary<long, long> limits, Dictionary<string, string> cacheHashes)
		{
			// Each part is replaced only when it is sent. A null part keeps what the cache already
			// holds, and Save still runs.
			if (invitations != null)
			{
				Invitations.Clear();
				foreach (InvitationDTO invitation in invitations)
				{
					Put(invitation);
				}
			}
			if (limits != null)
			{
				_limits.Clear();
				foreach (KeyValuePair<long, long> limit in limits)
				{
					_limits[limit.Key] = limit.Value;
				}
			}
			if (cacheHashes != null)
			{
				// Copied, so later changes to the caller's dictionary don't reach the cache.
				_cacheHashes = new Dictionary<string, string>(cacheHashes);
			}
			Save();
		}

		public Dictionary<string, string> GetCacheHashes()
		{
			// Returns a copy, so callers can't change the hashes that Save writes.
			return new Dictionary<string, string>(_cacheHashes);
		}

		private void Put(InvitationDTO invitation)
		{
			if (invitation == null)
			{
				return;
			}
			Dictionary<long, InvitationDTO> ofType;
			// The type's inner dictionary is made on first use. An invitation whose id is already
			// under that type replaces the old one.
			if (!Invitations.TryGetValue(invitation.invitationType, out ofType))
			{
				Invitations[invitation.invitationType] = ofType = new Dictionary<long, InvitationDTO>();
			}
			ofType[invitation.id] = invitation;
		}

		public void AddOrUpdate(InvitationDTO invitation)
		{
			Put(invitation);
			Save();
		}

		public void AddOrUpdate(IEnumerable<InvitationDTO> invitations)
		{
			// A null sequence still saves the unchanged state.
			foreach (InvitationDTO invitation in invitations ?? new InvitationDTO[0])
			{
				Put(invitation);
			}
			Save();
		}

		public void Remove(IEnumerable<InvitationDTO> invitations)
		{
			foreach (InvitationDTO invitation in invitations ?? new InvitationDTO[0])
			{
				// Each removed invitation triggers its own full Save.
				Remove(invitation);
			}
		}

		public void Remove(InvitationDTO invitation)
		{
			if (invitation == null)
			{
				return;
			}
			Dictionary<long, InvitationDTO> ofType;
			// Only an actual removal is saved. A missing type or id logs a warning when a logger
			// is present.
			if (Invitations.TryGetValue(invitation.invitationType, out ofType) && ofType.Remove(invitation.id))
			{
				Save();
			}
			else if (_logger != null)
			{
				_logger.WarnFormat("No cached invitation {0} to remove", invitation.id);
			}
		}

		public InvitationDTO[] GetInvitations(long invitationTypeId)
		{
			Dictionary<long, InvitationDTO> ofType;
			return Invitations.TryGetValue(invitationTypeId, out ofType) ? ofType.Values.ToArray() : new InvitationDTO[0];
		}

		public InvitationDTO GetInvitation(long invitationId)
		{
			// The id is looked up across every type, and the first match found is returned.
			foreach (Dictionary<long, InvitationDTO> ofType in Invitations.Values)
			{
				InvitationDTO invitation;
				if (ofType.TryGetValue(invitationId, out invitation))
				{
					return invitation;
				}
			}
			return null;
		}

		public long GetInvitationLimit(long invitationTypeId)
		{
			long limit;
			return _limits.TryGetValue(invitationTypeId, out limit) ? limit : 0;
		}

		public void UpdateLimit(long invitationTypeId, long limit)
		{
			_limits[invitationTypeId] = limit;
			Save();
		}

		private void Save()
		{
			if (_persistentCache == null)
			{
				return;
			}
			// Flattens type, id and invitation into one array; the constructor regroups it through
			// Put.
			_persistentCache.SaveObjectArray(InvitationsKey, Invitations.Values.SelectMany(x => x.Values).ToArray());
			_persistentCache.SaveObjectArray(LimitsKey, _limits.Select(x => new InvitationLimit { invitationType = x.Key, max = x.Value }).ToArray());
			_persistentCache.SaveSingleObject(InvitationsKey + "-hash", _cacheHashes);
		}
	}
}

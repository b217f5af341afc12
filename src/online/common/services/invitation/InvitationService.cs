/*
 * Messages of the invitation service: route-tagged requests to fetch, send, cancel and set the
 * status of invitations, and an admin route for per-user limits, each paired with a response
 * class. InvitationDTO is the only type here with a binary form; it is written and read field by
 * field with marker bytes for its nullable members and nests UserDTO for both sender and
 * recipient. Four of the five response classes inherit responseStatus and debug from
 * InvitationResponseBase, while the admin response declares its own result and debug.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DordaLia;
using online.db;

namespace online.common.services.invitation
{
	public partial class InvitationDTO : ICustomSerializer<InvitationDTO>
	{
		public InvitationDTO ()
		{}

		public long id { get; set; }
		public string invitationTypeName { get; set; }
		public UserDTO src_user { get; set; }
		public UserDTO dest_user { get; set; }
		public DateTime sentTime { get; set; }
		public DateTime expiryTime { get; set; }
		public string secret { get; set; }
		public string meta { get; set; }
		public long invitationType { get; set; }

		/// <summary>
		/// Order: id, type name, src_user, dest_user, sentTime and expiryTime as Ticks, secret,
		/// meta, invitationType, then status; nested users and strings carry a 0/1 marker.
		/// </summary>
		public virtual void Serialize(BinaryWriter s)
		{
			s.Write (id);
			if (invitationTypeName == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (invitationTypeName);
			}
			if (src_user == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				src_user.Serialize(s);
			}
			if (dest_user == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				dest_user.Serialize(s);
			}
			s.Write (sentTime.Ticks);
			s.Write (expiryTime.Ticks);
			if (secret == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (secret);
			}
			if (meta == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (meta);
			}
			s.Write (invitationType);
			// The enum goes out as its Int32 value, so renumbering InvitationStatus members
			// changes what earlier streams decode to.
			s.Write ((int)status);
		}

		/// <summary>
		/// Users are read only when their marker is exactly 1, times come back with Kind
		/// Unspecified because only ticks were stored, and the status cast does no range check, so
		/// an unlisted number yields an undefined enum value.
		/// </summary>
		public virtual void Deserialize(BinaryReader s)
		{
			id = s.ReadInt64();
			if (s.ReadByte() == 0) invitationTypeName = null;
			else invitationTypeName = s.ReadString();
			src_user = new UserDTO ();
			if (s.ReadByte() == 1)
				src_user.Deserialize(s);
			else
				src_user = null;
			dest_user = new UserDTO ();
			if (s.ReadByte() == 1)
				dest_user.Deserialize(s);
			else
				dest_user = null;
			sentTime = new DateTime (s.ReadInt64());
			expiryTime = new DateTime (s.ReadInt64());
			if (s.ReadByte() == 0) secret = null;
			else secret = s.ReadString();
			if (s.ReadByte() == 0) meta = null;
			else meta = s.ReadString();
			invitationType = s.ReadInt64 ();
			status = (InvitationStatus)s.ReadInt32();
		}
	}

	public class InvitationResponseBase
	{
		public static class ResponseStatus
		{
			/// <summary>
			/// Lets callers write ResponseStatus.OK for InvitationResponseStatus.Success.
			/// </summary>
			public const InvitationResponseStatus OK = InvitationResponseStatus.Success;
		}

		public InvitationResponseBase ()
		{}
		public InvitationResponseStatus responseStatus { get; set; }
		public string debug { get; set; }
	}

	#region /inviteget
	[RhRoute("/inviteget", "POST")]
	[RhAuthenticated]
	public class InvitationGetRequest
	{
		public InvitationGetRequest ()
		{}
		// Cache hashes sent from client. CacheStepper will return InvitationDTO if the server has a new hash, e.g. content changes
		// Hashes are keyed by the cacheId in ItemTypeDefinition. See CacheHelper.cs
		public Dictionary<string, string> cacheHashes { get; set; }
		// dummy to register message, will not be called
		public static void RefreshAllInvitations()
		{}
	}

	/// <summary>
	/// Per-type cap returned in InvitationGetResponse.invitationLimits, with the type and the
	/// maximum as long values.
	/// </summary>
	public class InvitationLimit
	{
		public InvitationLimit() { }

		public long invitationType { get; set; }

		public long max { get; set; }
	}

	public class InvitationGetResponse : InvitationResponseBase
	{
		public InvitationGetResponse ()
		{}
		public Dictionary<string, string> cacheHashes { get; set; }
		public InvitationDTO[] invites { get; set; }
		public InvitationHandlerOutput[] invitationHandlerOutputs { get; set; }
		public InvitationLimit[] invitationLimits { get; set; }
	}
	#endregion

	#region /invitesend
	[RhRoute("/invitesend", "POST")]
	[RhAuthenticated]
	public class InvitationSendRequest
	{
		public InvitationSendRequest () { }
		public long dest_user_id { get; set; }
		public long invitationType_id { get; set; }
	}

	public class InvitationSendResponse : InvitationResponseBase
	{
		public InvitationSendResponse () {}

		// successfully created invitation
		public InvitationDTO sentInvite { get; set; }
	}
	#endregion

	#region /invitecancel
	[RhRoute("/invitecancel", "POST")]
	[RhAuthenticated]
	public class InvitationCancelRequest
	{
		public InvitationCancelRequest() { }

		// id of invitation to cancel
		public long id { get; set; }
	}

	public class InvitationCancelResponse : InvitationResponseBase
	{
		public InvitationCancelResponse () {}

		// successfully updated invitation
		public InvitationDTO canceled { get; set; }

		public InvitationHandlerOutput invitationHandlerOutput { get; set; }
	}
	#endregion

	#region /invitesetstatus
	[RhRoute("/invitesetstatus", "POST")]
	[RhAuthenticated]
	public class InvitationSetStatusRequest
	{
		public InvitationSetStatusRequest () {}
		// id of invitation to alter
		public long id { get; set; }
		public InvitationStatus status { get; set; }
	}						 
	public class InvitationSetStatusResponse : InvitationResponseBase
	{
		public InvitationSetStatusResponse () {}

		// successfully updated invitation
		public InvitationDTO altered { get; set; }

		public InvitationHandlerOutput invitationHandlerOutput { get; set; }
	}

	#endregion

	/// <summary>
	/// Ties a handler's output string to the invitation it came from by invitationId.
	/// </summary>
	public class InvitationHandlerOutput
	{
		public InvitationHandlerOutput() { }
		public long invitationId { get; set; }
		public string output { get; set; }
	}

	#region /invitesetlimit
	[RhRoute("/invitesetlimit", "POST")]
	[RhAuthenticated(IsAdminRequired = true)]
	public class InvitationSetUserLimitsAdminRequest
	{
		public InvitationSetUserLimitsAdminRequest() { }
		public string userId { get; set; }
		/// <summary>
		/// Ids and limits arrive as string arrays, matching the string fields of
		/// InvitationUserPolicyAdminDTO, whereas InvitationLimit uses long for both.
		/// </summary>
		public string[] invitationTypeIds { get; set; }
		public string[] max { get; set; }
	}

	public class InvitationSetUserLimitsAdminResponse
	{
		/// <summary>
		/// Entry of userPolicyResults pairing one policy with its own result string, separate from
		/// the outer result.
		/// </summary>
		public class SetUserPolicyAdminResponse
		{
			public SetUserPolicyAdminResponse() { }

			public InvitationUserPolicyAdminDTO invitationUserPolicy { get; set; }
			public string result { get; set; }
		}

		public InvitationSetUserLimitsAdminResponse() { }

		public SetUserPolicyAdminResponse[] userPolicyResults { get; set; }
		public string result { get; set; }
		public string debug { get; set; }
	}

	public class InvitationUserPolicyAdminDTO
	{
		public InvitationUserPolicyAdminDTO() { }

		public string id { get; set; }
		public string userId { get; set; }
		public string invitationTypeId { get; set; }
		public string max { get; set; }
	}
	#endregion
}

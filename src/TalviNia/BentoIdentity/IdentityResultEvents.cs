/*
 * Plain result holders for identity operations: login, link, switch, invite, logout and unlink.
 * Each one pairs its own Code enum with a free-text debugReason. Login and link results can also
 * carry the Id and AuthToken pair in IdentityAuthData, and the link result also holds the server's
 * link response. None of these types contain logic.
 */
using online.common.services.accounts;


namespace TalviNia.BentoIdentity
{

    public class IdentityLoginResult
    {
        /// <summary>
        /// Unknown is the first member and so the default value; a result created without setting
        /// code reads as Unknown.
        /// </summary>
        public enum Code
        {
            Unknown,
            Success,
            Success_RequireLink,
            Failed_IdentityInvalid,
            Failed_ServerUnreachable,
        }

        /// <summary>
        /// Public mutable fields: whoever produces the result fills them in after construction.
        /// </summary>
        public Code code;
        public string debugReason;
        public IdentityAuthData identityAuthData;
    }
    public class IdentityLinkResult
    {
        public enum Code
        {
            Unknown,
            Success,
            Success_RequireResolve,
            Failed_IdentityInvalid,
            Failed_ServerUnreachable,
        }

        public Code code;
        public string debugReason;
        public IdentityAuthData identityAuthData;
        /// <summary>
        /// Set alongside code for link attempts; nothing in this class ties its presence to a
        /// particular code.
        /// </summary>
        public LinkExternalIdentityResponse linkExternalIdentityResponse;
    }
    public class IdentitySwitchResult
    {
        public enum Code
        {
            Unknown,
            Success,
            Failed_IdentityInvalid,
            Failed_ServerUnreachable,
        }

        public Code code;
        public string debugReason;
    }
    public class IdentityInviteResult
    {
        public enum Code
        {
            Unknown,
            Success,
        }

        public Code code;
        public string debugReason;
    }
    public class IdentityLogoutResult
    {
        public enum Code
        {
            Unknown,
            Success,
        }

        public Code code;
        public string debugReason;
    }
    public class IdentityUnlinkResult
    {
        public enum Code
        {
            Unknown,
            Success,
            Failed_ServerUnreachable,
        }

        public Code code;
        public string debugReason;
    }

    /// <summary>
    /// Both values are fixed by the constructor, because the setters are private and nothing else
    /// in the class assigns them.
    /// </summary>
    public class IdentityAuthData
    {
		public IdentityAuthData(string id, string authToken)
		{
			Id = id;
			AuthToken = authToken;
		}

        /// <summary>
        /// Stored exactly as passed, with no validation, so null or empty values are accepted.
        /// </summary>
        public string Id
        {
            get;
            private set;
        }

        public string AuthToken
        {
            get;
            private set;
        }
    }

}

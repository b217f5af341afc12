/*
 * HTTP header names used by requests and responses: standard headers first, then custom X- headers
 * for client identity, authentication, sessions, checksums and error reporting.
 */
namespace online.common
{
    public static class Headers
    {
        public const string UserAgent = "User-Agent";
        public const string AcceptEncoding = "Accept-Encoding";
        public const string ContentEncoding = "Content-Encoding";
        public const string ContentType = "Content-Type";
        public const string LastModified = "Last-Modified";
        /// <summary>
        /// Pairs with LastModified for conditional requests, as in standard HTTP caching.
        /// </summary>
        public const string IfModifiedSince = "If-Modified-Since";
        public const string XClientType = "X-Client-Type";
        public const string XClientVersion = "X-Client-Version";
        /// <summary>
        /// Constant names do not always match the header text: the XExt... constants drop "Ext" on
        /// the wire, and the XRenewSession... constants become X-Session-Renew-.
        /// </summary>
        public const string XExtAuthProvider = "X-Auth-Provider";
        public const string XExtAuthUid = "X-Auth-Uid";
        public const string XExtAuthToken = "X-Auth-Token";
        public const string XSessionToken = "X-Session-Token";
        public const string XSessionExpiry = "X-Session-Expiry";
        public const string XSessionSalt = "X-Session-Salt";
        public const string XRenewSessionUid = "X-Session-Renew-Uid";
        public const string XRenewSessionToken = "X-Session-Renew-Token";
        public const string XAccountSecret = "X-Account-Secret";
        public const string XServerVersion = "X-Server-Version";
        public const string XChecksum = "X-Checksum";
        public const string XHttpErrorsMute = "X-Http-Errors-Mute";
        public const string XHttpErrorStatus = "X-Http-Error-Status";
        public const string XHttpErrorReason = "X-Http-Error-Reason";
        public const string XHttpErrorDescription = "X-Http-Error-Description";
        public const string XHttpMethodOverride = "X-Http-Method-Override";
        /// <summary>
        /// The constant name contains Http, but the header text does not.
        /// </summary>
        public const string XHttpDeviceUniqueIdentifier = "X-Device-Unique-Identifier";
    }
}

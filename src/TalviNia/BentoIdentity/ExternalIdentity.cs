/*
 * Adapts one social-network login wrapper, chosen at construction, to the identity interface. It
 * turns platform events and account-server responses into result objects passed to caller
 * callbacks. Login subscribes to the wrapper's logged-in event and sends the auth data through
 * CheckAuthDataLinkage, which decides whether the identity needs linking, has succeeded or has
 * failed. Link and Switch send the id and token from a login result to the account manager and map
 * its result codes. Logout reports success on every path, and Unlink fails only when the server is
 * unreachable.
 */
using UnityEngine;
using System;
using online.common.services.accounts;
using online.common.services.social;
using online.common;
using online.common.services.photon;

namespace TalviNia.BentoIdentity
{
	public sealed partial class ExternalIdentity : IIdentity
	{
		//--------------------------------------
		// Constructor
		//--------------------------------------
		public ExternalIdentity(BentoSocial.WrapperType wrapperType)
		{
			// The wrapper type decides which social wrapper every query, login, link, switch,
			// logout and unlink acts on.
			this.WrapperType = wrapperType;
		}
		//--------------------------------------
		// PUBLIC METHODS
		//--------------------------------------
		// Query Info
		public bool IsLoggedIn()
		{
			// This reflects only the platform-side login state; IsAuthenticatedLoggedIn asks the
			// account manager whether the server accepts the identity.
			return BentoSocial.IsLoggedIn(this.WrapperType);
		}
		public bool IsAuthenticatedLoggedIn()
		{
			return GameAccountManager.Instance.IsValiedExternalIdentityLoggedIn(this.WrapperType);
		}
		public bool IsLinked()
		{
			return GameAccountManager.Instance.IsLinkedWithWrapper(this.WrapperType);
		}

		// Login
		public void Login(System.Action<IdentityLoginResult> onComplete)
		{
			// The event handler cannot reach onComplete, so it is stored here for
			// HandleOnSocialNetworkLoggedIn and CheckAuthDataLinkage to report through.
			_onLoginComplete = onComplete;
			// We need to listen to external system callbacks for the login.
			BentoSocialWrapper.onLoggedIn += HandleOnSocialNetworkLoggedIn;
			// Because the handler is subscribed first, a logged-in event raised during this call
			// still reaches it.
			bool loginResult = BentoSocial.Login(this.WrapperType);
			// The result arrives through the logged-in callback.
			if(loginResult == true){
				return;
			}else{
				// The login has failed, try manually to get the auth data.

				// no need to make a callback to wait again.
				BentoSocialWrapper.onLoggedIn -= HandleOnSocialNetworkLoggedIn;
				// With the handler removed, a later event cannot report a second result for this
				// attempt. Auth data found anyway goes through the same linkage check as the event
				// path.
				AuthData authData = BentoSocial.GetAuthData(this.WrapperType);
				if(authData != null){
					this.CheckAuthDataLinkage(authData);
				}else{
					// This path reports Unknown, while missing auth data after the event reports
					// Failed_IdentityInvalid.
					onComplete(new IdentityLoginResult(){code = IdentityLoginResult.Code.Unknown, debugReason = "BentoIdentity login: AuthData is invalid after BentoSocial.Login() return false."});
				}
			}
		}

		// Link / Switch
		public void Link(System.Action<IdentityLinkResult> onComplete, IdentityAuthData identityAuthData, bool allowMove)
		{
			// The server's answer is read only from the first entry of its results array.
			GameAccountManager.Instance.LinkAccount(
				this.WrapperType,
				identityAuthData.Id,
				identityAuthData.AuthToken,
				allowMove,
				(LinkExternalIdentityResponse resp)=>{
					// Null or empty results are reported as Unknown instead of being indexed,
					// since results[0] would throw on an empty array.
					if(resp == null || resp.results.Length == 0){
						onComplete(new IdentityLinkResult{code = IdentityLinkResult.Code.Unknown, debugReason = "BentoIdentity Link: response invalid, received null or this response has no results."});
						return;
					}

					switch(resp.results[0].result){
					case LinkExternalIdentityResult.Result.SUCCESS:
						// Both success codes carry the auth data and raw response back to the
						// caller; the failure codes carry neither.
						onComplete(new IdentityLinkResult{code = IdentityLinkResult.Code.Success, debugReason = "BentoIdentity Link: Success, identity is linked.", identityAuthData = identityAuthData, linkExternalIdentityResponse = resp});
						break;

					case LinkExternalIdentityResult.Result.ACCOUNT_ALREADY_IN_USE:
						// The identity already belongs to another account, so this is reported as
						// a success that still needs resolving, not as a failure.
						onComplete(new IdentityLinkResult{code = IdentityLinkResult.Code.Success_RequireResolve, debugReason = "BentoIdentity Link: Not success, identity is already in use, you should move the device progress or give up login with this identity.", identityAuthData = identityAuthData, linkExternalIdentityResponse = resp});
						break;
							
					case LinkExternalIdentityResult.Result.AUTHENTICATION_FAILED:
					case LinkExternalIdentityResult.Result.INVALID_EMAIL_ADDRESS:
						onComplete(new IdentityLinkResult{code = IdentityLinkResult.Code.Failed_IdentityInvalid, debugReason = "BentoIdentity Link: Not success, identity is invalid."});
						break;

					// Any other server result ends up here as Unknown.
					default:
						onComplete(new IdentityLinkResult{code = IdentityLinkResult.Code.Unknown, debugReason = "BentoIdentity Link: Not success, error occured when server processing your request."});
						break;
					}
				}, 
				(appCode)=>{
					// This is a transport-level failure; the app code appears only in the debug
					// text.
					onComplete(new IdentityLinkResult{code = IdentityLinkResult.Code.Failed_ServerUnreachable, debugReason = "BentoIdentity Link: Not success, server is not reachable. AppCode: " + appCode.ToString()});
				}
			);
		}

		public void Switch(System.Action<IdentitySwitchResult> onComplete, IdentityAuthData identityAuthData)
		{
			// RoadhouseSocial and any unlisted wrapper type map to Error. For example, a
			// RoadhouseSocial identity gets Failed_IdentityInvalid at once, with no server call.
			ExternalIdentityProvider provider;
			switch(this.WrapperType){
			case BentoSocial.WrapperType.Facebook:
				provider = ExternalIdentityProvider.Facebook;
				break;
			case BentoSocial.WrapperType.GameCenter:
				provider = ExternalIdentityProvider.GameCenter;
				break;
			case BentoSocial.WrapperType.GooglePlay:
				provider = ExternalIdentityProvider.GooglePlay;
				break;
			case BentoSocial.WrapperType.Steam:
				provider = ExternalIdentityProvider.Steam;
				break;
			case BentoSocial.WrapperType.RoadhouseSocial:
			default:
				provider = ExternalIdentityProvider.Error;
				break;
			}
			if(provider == ExternalIdentityProvider.Error){
				onComplete(new IdentitySwitchResult{code = IdentitySwitchResult.Code.Failed_IdentityInvalid, debugReason = "BentoIdentity Switch: failed, wrappertype invalid: " + this.WrapperType.ToString()});
				return;
			}

			GameAccountManager.Instance.SwitchAccountByExternalIdentityProvider(
				provider,
				identityAuthData.Id,
				identityAuthData.AuthToken,
				(LoginResponse resp)=>{
					// A null response is reported as Unknown.
					if(resp == null){
						onComplete(new IdentitySwitchResult{code = IdentitySwitchResult.Code.Unknown, debugReason = "BentoIdentity Switch: response invalid, received null."});
						return;
					}

					// The result is compared as a string, so any value not listed, including a
					// different casing, falls to default. The cases listed with default give the
					// same Unknown outcome.
					switch(resp.result){
					case "SUCCESS":
						onComplete(new IdentitySwitchResult{code=IdentitySwitchResult.Code.Success, debugReason = "BentoIdentity Switch: Success, identity switched."});
						break;

					// Credential and account-state results map to Failed_IdentityInvalid.
					case "INVALID_EMAIL_ADDRESS":
					case "AUTHENTICATION_FAILED":
					case "PENDING_EMAIL_AUTHENTICATION_REQUIRED":
					case "DISABLED":
					case "INSUFFICIENT_AUTHORIZATION":
					case "UNSUPPORTED_AUTH_METHOD":
					case "INVALID_AUTH_METHOD":
						onComplete(new IdentitySwitchResult{code=IdentitySwitchResult.Code.Failed_IdentityInvalid, debugReason = "BentoIdentity Switch: failed, identity is invalid to switch."});
						break;

					case "EXTERNAL_AUTHENTICATION_FAILED":
					case "INVALID_ITEM_FORMAT":
					case "SERVER_ERROR":
					case "INVALID_SUB_ACCOUNT_FORMAT":
					case "INVALID_SUB_ACCOUNT_AUTH_METHODS":
					case "MALFORMED_REQUEST":
					case "MISSING_PARAMETER":
					case "UNIMPLEMENTED_COMMAND":
					default:
						onComplete(new IdentitySwitchResult{code=IdentitySwitchResult.Code.Unknown, debugReason = "BentoIdentity Switch: Not success, error occured when server processing your request."});
						break;
					}
				},
				(appCode)=>{
					onComplete(new IdentitySwitchResult{code = IdentitySwitchResult.Code.Failed_ServerUnreachable, debugReason = "BentoIdentity Switch: Not success, server is not reachable. AppCode: " + appCode.ToString()});
				}
			);
		}

		// Invite Friends
		public void Invite(Action<IdentityInviteResult> onComplete)
		{
			// The invite always goes through the Facebook wrapper, whatever this instance's
			// wrapper type. Its text comes from two localization keys.
			_onInviteComplete = onComplete;
			BentoSocial.onFriendsInvited += OnFriendsInvited;
			SendMessageData invitationData = new SendMessageData(content: LocManager.Instance.GetLocString("str_fb_title"), additionalMessage: LocManager.Instance.GetLocString("str_fbfriend_invite"), to: null, data: null);
			BentoSocial.InviteFriendsToGame(BentoSocial.WrapperType.Facebook, invitationData);
		}

		private void OnFriendsInvited(BentoSocial.WrapperType wrapperType)
		{
			// The handler unsubscribes on the first event, so each invite gets one result. Unlike
			// the login handler, it does not compare the event's wrapper type, and it only ever
			// reports Success.
			BentoSocial.onFriendsInvited -= OnFriendsInvited;
			_onInviteComplete(new IdentityInviteResult(){code = IdentityInviteResult.Code.Success, debugReason = "BentoIdentity Invite: Success, identity has invited some friends to play with."});
			return;
		}
			
		// Unlink / Logout
		public void Logout(System.Action<IdentityLogoutResult> onComplete)
		{
			// A wrapper that is absent, or present but not logged in, counts as already logged
			// out.
			if(!BentoSocial.instance.activeWrappers.ContainsKey(this.WrapperType)){
                onComplete(new IdentityLogoutResult(){code = IdentityLogoutResult.Code.Success, debugReason = "BentoIdentity Logout: Success, wrapper type is not in the ActiveWrapper list in BentoSocial."});
                return;
            }
            BentoSocialWrapper wrapper = BentoSocial.instance.activeWrappers[this.WrapperType];
            if(wrapper.connectionState != BentoSocialWrapper.State.LoggedIn){
                onComplete(new IdentityLogoutResult(){code = IdentityLogoutResult.Code.Success, debugReason = "BentoIdentity Logout: Success, wrapper is in the ActiveWrapper list, but wrapper is not logged in yet."});
                return;
            }
            // LogoutBase runs and completion is reported straight away, without waiting for any
            // wrapper event.
            wrapper.LogoutBase();
			onComplete(new IdentityLogoutResult(){code = IdentityLogoutResult.Code.Success, debugReason = "BentoIdentity Logout: Success, identity is logged out."});

		}

		public void Unlink(System.Action<IdentityUnlinkResult> onComplete)
		{
			// The response content is not inspected, so any response counts as a successful
			// unlink.
			GameAccountManager.Instance.UnlinkAccount(
				this.WrapperType,
				(UnlinkExternalIdentityResponse resp)=>{
					onComplete(new IdentityUnlinkResult{code = IdentityUnlinkResult.Code.Success, debugReason = "BentoIdentity Unlink: Success, identity has been unlinked."});
				},
				(appCode)=>{
					onComplete(new IdentityUnlinkResult{code = IdentityUnlinkResult.Code.Failed_ServerUnreachable, debugReason = "BentoIdentity Unlink: Not success, server is not reachable. AppCode: " + appCode.ToString()});
				}
			);
		}

		//--------------------------------------
		// Callbacks
		//--------------------------------------
		private void HandleOnSocialNetworkLoggedIn(BentoSocialWrapper wrapper, string accountID)
		{
			// Events for other wrapper types are ignored and the handler stays subscribed. A null
			// wrapper passes this check and is handled as this identity's.
			if(wrapper != null && wrapper.type != this.WrapperType){
				return;
			}
            // Unsubscribing before reporting delivers the result only once per subscription.
            BentoSocialWrapper.onLoggedIn -= HandleOnSocialNetworkLoggedIn;
            AuthData authData = BentoSocial.GetAuthData(this.WrapperType);
            if(authData != null){
                this.CheckAuthDataLinkage(authData);
            }else{
                _onLoginComplete(new IdentityLoginResult(){code = IdentityLoginResult.Code.Failed_IdentityInvalid, debugReason = "BentoIdentity login: AuthData is invalid after OnLoggedIn callback."});
            }
		}

		private void CheckAuthDataLinkage(AuthData authData)
		{
			// The link check comes first: an unlinked identity gets Success_RequireLink with its
			// id and token for a later Link, and only linked identities reach the authentication
			// check.
			if(!this.IsLinked()){
				_onLoginComplete(new IdentityLoginResult(){code = IdentityLoginResult.Code.Success_RequireLink, debugReason = "BentoIdentity login: Success, but identity is not linked with online.common.", identityAuthData = new IdentityAuthData(authData.id,authData.authToken)});
				return;
			}

			// An identity that is linked but not validly logged in on the server gets
			// Failed_IdentityInvalid.
			if(this.IsAuthenticatedLoggedIn()){
				_onLoginComplete(new IdentityLoginResult(){code = IdentityLoginResult.Code.Success, debugReason = "BentoIdentity login: Success, identity is linked with online.common."});
			}else{
				_onLoginComplete(new IdentityLoginResult(){code = IdentityLoginResult.Code.Failed_IdentityInvalid, debugReason = "BentoIdentity login: Success, but authentication failed."});
			}
		}

		//--------------------------------------
		// Private members
		//--------------------------------------
		private System.Action<IdentityLoginResult> _onLoginComplete;
		/// <summary>
		/// Each field holds only the most recent caller's callback. _onLoginComplete is shared by
		/// the event handler and CheckAuthDataLinkage.
		/// </summary>
		private System.Action<IdentityInviteResult> _onInviteComplete;
	}
}

/*
 * Runs login, account linking, link-conflict resolution, invites, logout and unlinking for an
 * external identity. It wraps each IIdentity call in a blocking or loading screen and popups, and
 * reports one IdentityFlowResult to the caller's callback. Each public entry stores the identity
 * and callback in shared fields and finishes at once when the identity's state already matches the
 * goal; otherwise it pushes a screen and calls the identity with a private completion handler,
 * which pops that screen and reports. The flows chain: a login that needs a link enters Link, a
 * link that needs resolving enters Resolve, and Invite runs Login first when needed.
 */
using System;
using online.common.services;
using online.common.services.accounts;
using online.common.services.photon;

namespace TalviNia.BentoIdentity
{
    /// <summary>
    /// Implements IIdentityFlow. Each outcome reaches the caller only through the stored callback,
    /// often after the user dismisses a popup, so callers must not expect a synchronous return
    /// value.
    /// </summary>
    public sealed class ExternalIdentityFlow : IIdentityFlow
    {
        /// <summary>
        /// Shared instance. Every flow started on it reads and writes the same two fields below.
        /// </summary>
        public static ExternalIdentityFlow Instance = new ExternalIdentityFlow();

        /// <summary>
        /// Set by every public entry and read by the handlers, which cast it to ExternalIdentity to
        /// get WrapperType for messages. Any other IIdentity makes those casts throw
        /// InvalidCastException.
        /// </summary>
        private IIdentity _currentIdentity;
        /// <summary>
        /// Callback for the flow in progress. A second flow started before the first finishes
        /// overwrites it, so only one flow may be pending at a time.
        /// </summary>
        private Action<IdentityFlowResult> _onComplete;

        /// <summary>
        /// Leaves Instance null, and nothing in this class recreates it, so any later use of
        /// Instance needs it reassigned first.
        /// </summary>
        public static void ResetStaticVariables()
        {
            Instance = null;
        }

        public void Login(IIdentity identity, Action<IdentityFlowResult> onComplete)
        {
            _currentIdentity = identity;
            _onComplete = onComplete;
            // An identity that is already authenticated succeeds at once, with no screen or popup
            // and no call to identity.Login.
            if (identity.IsAuthenticatedLoggedIn())
            {
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Success, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 9484) });
                return;
            }
            // Blocks input while the login runs. OnLoginComplete pops this screen as its first
            // step, so the push and the pop must stay paired.
            BentoSocialUI.PushScreen<UserInputBlocker>();
            identity.Login(OnLoginComplete);
        }

        private void OnLoginComplete(IdentityLoginResult result)
        {
            // Pops the blocker pushed by Login, or by Link's not-logged-in branch, before any
            // popup is shown or any further flow starts.
            ScreenManager.Instance.PopScreen<UserInputBlocker>();
            string errorMsg;
            string errorMsg2;
            IdentityFlowResult flowResult;
            switch (result.code)
            {
                case IdentityLoginResult.Code.Success:
                    // On success the dismissible popup is filled with a substituted message built
                    // from the identity's WrapperType, which is inserted for the single
                    // placeholder named in the first array.
                    errorMsg = LocManager.Instance.GetSubstitutedLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 6644), new[] { AuthenticatePhotonClientResponse.StopAllConnections("", 5519) }, new object[] { ((ExternalIdentity)_currentIdentity).WrapperType.ToString() }, true);
                    errorMsg2 = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 9532));
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Success, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 6911) };
                    break;
                // When the login needs a link, the flow hands over to Link with the auth data from
                // the result and allowMove false. No popup is shown here, and the stored callback
                // is passed on so Link reports to the same caller.
                case IdentityLoginResult.Code.Success_RequireLink:
                    Link(_currentIdentity, _onComplete, result.identityAuthData, false);
                    return;
                case IdentityLoginResult.Code.Failed_ServerUnreachable:
                    errorMsg = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 7508));
                    errorMsg2 = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 8331));
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_ServerUnreachable, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 5950) };
                    break;
                case IdentityLoginResult.Code.Failed_IdentityInvalid:
                    errorMsg = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 5456));
                    errorMsg2 = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 5269));
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_InvalidLogin, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 8700) };
                    break;
                default:
                    errorMsg = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 6133));
                    errorMsg2 = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 7045));
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Unknown, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 6299) };
                    break;
            }
            // Each case that breaks shows a single-button popup. The caller's callback runs only
            // when the user presses the button, with the flowResult chosen in the switch.
            GenericPopupOne popupOne = BentoSocialUI.PopupOneButton();
            popupOne.Fill(errorMsg, errorMsg2, delegate
            {
                _onComplete(flowResult);
            }, true, false);
        }

        /// <summary>
        /// Links the identity to the account. allowMove is passed to identity.Link unchanged; only
        /// Resolve's keep path passes true.
        /// </summary>
        public void Link(IIdentity identity, Action<IdentityFlowResult> onComplete, IdentityAuthData identityAuthData, bool allowMove)
        {
            _currentIdentity = identity;
            _onComplete = onComplete;
            // An already linked identity succeeds at once without calling the identity.
            if (identity.IsLinked())
            {
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Success, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 9112) });
                return;
            }
            // A logged-in identity links right away behind a loading screen that OnLinkComplete
            // pops. Otherwise a login runs first and completes through OnLoginComplete; on Success
            // that handler only reports success and does not retry the link, while
            // Success_RequireLink brings control back here.
            if (identity.IsLoggedIn())
            {
                BentoSocialUI.PushScreen<BentoLoadingScreen>();
                identity.Link(OnLinkComplete, identityAuthData, allowMove);
            }
            else
            {
                BentoSocialUI.PushScreen<UserInputBlocker>();
                identity.Login(OnLoginComplete);
            }
        }

        /// <summary>
        /// Completion for identity.Link, reached directly or through the IdentityLinkResult
        /// overload of OnResolveComplete. It pops the loading screen pushed before every link call.
        /// </summary>
        public void OnLinkComplete(IdentityLinkResult result)
        {
            ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
            string errorMsg;
            string errorMsg2;
            IdentityFlowResult flowResult;
            switch (result.code)
            {
                // Success shows the picture popup and returns early, so the shared single-button
                // popup at the end is skipped. The callback fires when its button is pressed.
                case IdentityLinkResult.Code.Success:
                    string title = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 6893));
                    string message = LocManager.Instance.GetSubstitutedLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 5526), new[] { AuthenticatePhotonClientResponse.StopAllConnections("", 5943) }, new object[] { ((ExternalIdentity)_currentIdentity).WrapperType.ToString() }, true);
                    string buttonText = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 6193));
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Success, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 5764) };
                    GenericPopupFour popup = BentoSocialUI.PopupOneButtonWithPicture();
                    popup.FillTemp(title, message, true, buttonText, delegate
                    {
                        _onComplete(flowResult);
                    });
                    return;
                // A conflict moves to Resolve with the result's auth data and response. The
                // loading screen is already popped, so Resolve can show its own screen.
                case IdentityLinkResult.Code.Success_RequireResolve:
                    Resolve(_currentIdentity, _onComplete, result.identityAuthData, result.linkExternalIdentityResponse);
                    return;
                // Unlike the login handler, the failure branches here pass the strings to Fill
                // without a LocManager lookup.
                case IdentityLinkResult.Code.Failed_ServerUnreachable:
                    errorMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 6140);
                    errorMsg2 = AuthenticatePhotonClientResponse.StopAllConnections("", 9111);
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_ServerUnreachable, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 6133) };
                    break;
                case IdentityLinkResult.Code.Failed_IdentityInvalid:
                    errorMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 8373);
                    errorMsg2 = AuthenticatePhotonClientResponse.StopAllConnections("", 5357);
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_InvalidLink, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 9967) };
                    break;
                default:
                    errorMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 7957);
                    errorMsg2 = AuthenticatePhotonClientResponse.StopAllConnections("", 8597);
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Unknown, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 5291) };
                    break;
            }
            GenericPopupOne popupOne = BentoSocialUI.PopupOneButton();
            popupOne.Fill(errorMsg, errorMsg2, delegate
            {
                _onComplete(flowResult);
            }, true, false);
        }

        /// <summary>
        /// Lets the user settle a link conflict on a DataTransferScreen. The user can cancel,
        /// switch to the other account, or keep the current one by linking with allowMove true.
        /// </summary>
        public void Resolve(IIdentity identity, Action<IdentityFlowResult> onComplete, IdentityAuthData identityAuthData, LinkExternalIdentityResponse response)
        {
            _currentIdentity = identity;
            _onComplete = onComplete;
            // A missing response or an empty results array cannot be resolved, so the flow ends
            // with Failed_InvalidSwitch before any screen is pushed.
            if (response == null || response.results.Length == 0)
            {
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_InvalidSwitch, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 6137) });
                return;
            }
            // Only the first result is shown on the DataTransferScreen. Any further entries in
            // results are ignored.
            UserInfo existingUser = response.results[0].existingUserWithExternalIdentity;
            SaveGameDescription saveGameDesc = response.results[0].saveGameDesc;
            // The three actions run later, when the user presses a button. Each first pops the
            // DataTransferScreen that Init opens below.
            Action onCancel = delegate
            {
                ScreenManager.Instance.PopScreen<DataTransferScreen>();
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_UserCanceled, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 7487) });
            };
            // Switching completes through the IdentitySwitchResult overload of OnResolveComplete.
            // The compiler picks the overload from the parameter type of the delegate that
            // identity.Switch expects.
            Action onSwitch = delegate
            {
                ScreenManager.Instance.PopScreen<DataTransferScreen>();
                ScreenManager.Instance.PushScreen<BentoLoadingScreen>(null);
                identity.Switch(OnResolveComplete, identityAuthData);
            };
            // Keeping relinks with allowMove true and completes through the IdentityLinkResult
            // overload, which defers to OnLinkComplete. A repeated conflict would therefore open
            // Resolve again.
            Action onKeep = delegate
            {
                ScreenManager.Instance.PopScreen<DataTransferScreen>();
                ScreenManager.Instance.PushScreen<BentoLoadingScreen>(null);
                identity.Link(OnResolveComplete, identityAuthData, true);
            };
            BentoSocialUI.PushScreen<DataTransferScreen>().Init(existingUser, saveGameDesc, onCancel, onSwitch, onKeep);
        }

        /// <summary>
        /// Completion for identity.Switch. It pops the loading screen pushed by the switch action.
        /// </summary>
        private void OnResolveComplete(IdentitySwitchResult result)
        {
            ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
            string errorMsg;
            string errorMsg2;
            IdentityFlowResult flowResult;
            switch (result.code)
            {
                // A successful switch is reported as Failed_UserLogout with no popup, so the
                // caller learns of the switch only through that code.
                case IdentitySwitchResult.Code.Success:
                    _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_UserLogout, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 5913) });
                    return;
                case IdentitySwitchResult.Code.Failed_ServerUnreachable:
                    errorMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 9038);
                    errorMsg2 = AuthenticatePhotonClientResponse.StopAllConnections("", 6583);
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_ServerUnreachable, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 8144) };
                    break;
                // An invalid identity maps to Failed_InvalidSwitch. Every other code that is not
                // handled above maps to Unknown.
                case IdentitySwitchResult.Code.Failed_IdentityInvalid:
                    errorMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 7996);
                    errorMsg2 = AuthenticatePhotonClientResponse.StopAllConnections("", 9827);
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_InvalidSwitch, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 7043) };
                    break;
                default:
                    errorMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 9024);
                    errorMsg2 = AuthenticatePhotonClientResponse.StopAllConnections("", 7327);
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Unknown, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 8690) };
                    break;
            }
            GenericPopupOne popupOne = BentoSocialUI.PopupOneButton();
            popupOne.Fill(errorMsg, errorMsg2, delegate
            {
                _onComplete(flowResult);
            }, true, false);
        }

        /// <summary>
        /// Sends link results from the keep path through the same handling as a direct link,
        /// including the success popup and further resolution.
        /// </summary>
        private void OnResolveComplete(IdentityLinkResult result)
        {
            OnLinkComplete(result);
        }

        /// <summary>
        /// Invites through the identity. An identity that is not yet authenticated goes through
        /// Login first, and Invite runs again once the login succeeds.
        /// </summary>
        public void Invite(IIdentity identity, Action<IdentityFlowResult> onComplete)
        {
            _currentIdentity = identity;
            _onComplete = onComplete;
            if (identity.IsAuthenticatedLoggedIn())
            {
                // The blocker pushed here is popped by OnInviteComplete after the callback runs.
                BentoSocialUI.PushScreen<UserInputBlocker>();
                identity.Invite(OnInviteComplete);
                return;
            }
            // Login replaces _onComplete with this lambda, so the lambda uses the captured
            // onComplete parameter, not the field. The retry passes the caller's callback to
            // Invite, which stores it again before the invite runs.
            Login(identity, delegate (IdentityFlowResult loginResult)
            {
                switch (loginResult.code)
                {
                    case IdentityFlowResult.Code.Success:
                        Invite(identity, onComplete);
                        break;
                    // Failed_UserLogout ends the flow quietly: no popup is shown and onComplete is
                    // never called.
                    case IdentityFlowResult.Code.Failed_UserLogout:
                        break;
                    // Other login failures have already shown OnLoginComplete's popup. A second
                    // popup follows, and onComplete receives the login result unchanged when its
                    // button is pressed.
                    default:
                        GenericPopupOne popupOne = BentoSocialUI.PopupOneButton();
                        popupOne.Fill(AuthenticatePhotonClientResponse.StopAllConnections("", 5666), AuthenticatePhotonClientResponse.StopAllConnections("", 7740), delegate { onComplete(loginResult); }, true, false);
                        break;
                }
            });
        }

        /// <summary>
        /// Any code other than Success is reported as Unknown, with no popup.
        /// </summary>
        private void OnInviteComplete(IdentityInviteResult result)
        {
            if (result.code == IdentityInviteResult.Code.Success)
            {
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Success, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 7393) });
            }
            else
            {
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Unknown, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 7264) });
            }
            // The blocker is removed only after the callback returns, so any screen the callback
            // pushes is pushed while the blocker is still on the stack.
            ScreenManager.Instance.PopScreen<UserInputBlocker>();
        }

        public void Logout(IIdentity identity, Action<IdentityFlowResult> onComplete)
        {
            _currentIdentity = identity;
            _onComplete = onComplete;
            // An identity that is not logged in counts as already logged out and succeeds at once.
            if (!identity.IsLoggedIn())
            {
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Success, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 5133) });
                return;
            }
            BentoSocialUI.PushScreen<BentoLoadingScreen>();
            identity.Logout(OnLogoutComplete);
        }

        /// <summary>
        /// A successful logout reports without a popup. Any other code shows an error popup and
        /// then reports Unknown.
        /// </summary>
        private void OnLogoutComplete(IdentityLogoutResult result)
        {
            ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
            if (result.code == IdentityLogoutResult.Code.Success)
            {
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Success, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 9155) });
                return;
            }
            IdentityFlowResult flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Unknown, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 8654) };
            GenericPopupOne popupOne = BentoSocialUI.PopupOneButton();
            popupOne.Fill(AuthenticatePhotonClientResponse.StopAllConnections("", 5634), AuthenticatePhotonClientResponse.StopAllConnections("", 7739), delegate
            {
                _onComplete(flowResult);
            }, true, false);
        }

        /// <summary>
        /// Unlinks only after the user confirms in a two-button popup. Cancelling reports
        /// Failed_UserCanceled and never calls the identity.
        /// </summary>
        public void Unlink(IIdentity identity, Action<IdentityFlowResult> onComplete)
        {
            _currentIdentity = identity;
            _onComplete = onComplete;
            // An identity that is not linked succeeds at once, with no confirmation popup.
            if (!identity.IsLinked())
            {
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Success, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 5147) });
                return;
            }
            Action onCancel = delegate
            {
                _onComplete(new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_UserCanceled, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 9819) });
            };
            // The loading screen pushed on confirm is popped by OnUnlinkComplete.
            Action onConfirm = delegate
            {
                BentoSocialUI.PushScreen<BentoLoadingScreen>();
                identity.Unlink(OnUnlinkComplete);
            };
            GenericPopupTwo popupTwo = BentoSocialUI.PopupTwoButton();
            // Each button label is placed in front of its own action: onCancel for the first
            // button and onConfirm for the second. The message substitutes the identity's
            // WrapperType into its single placeholder.
            popupTwo.FillTemp(LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 5270)), LocManager.Instance.GetSubstitutedLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 9670), new[] { AuthenticatePhotonClientResponse.StopAllConnections("", 5317) }, new object[] { ((ExternalIdentity)_currentIdentity).WrapperType.ToString() }, true), LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 5795)), onCancel, LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 8789)), onConfirm, 0);
        }

        /// <summary>
        /// Mirrors OnLinkComplete. Success shows the picture popup and returns early, while the
        /// failure codes share the single-button popup at the end.
        /// </summary>
        private void OnUnlinkComplete(IdentityUnlinkResult result)
        {
            ScreenManager.Instance.PopScreen<BentoLoadingScreen>();
            string errorMsg;
            string errorMsg2;
            IdentityFlowResult flowResult;
            switch (result.code)
            {
                case IdentityUnlinkResult.Code.Success:
                    string title = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 8639));
                    string message = LocManager.Instance.GetSubstitutedLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 7025), new[] { AuthenticatePhotonClientResponse.StopAllConnections("", 8447) }, new object[] { ((ExternalIdentity)_currentIdentity).WrapperType.ToString() }, true);
                    string buttonText = LocManager.Instance.GetLocString(AuthenticatePhotonClientResponse.StopAllConnections("", 9506));
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Success, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 8365) };
                    GenericPopupFour popup = BentoSocialUI.PopupOneButtonWithPicture();
                    popup.FillTemp(title, message, true, buttonText, delegate
                    {
                        _onComplete(flowResult);
                    });
                    return;
                case IdentityUnlinkResult.Code.Failed_ServerUnreachable:
                    errorMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 8501);
                    errorMsg2 = AuthenticatePhotonClientResponse.StopAllConnections("", 8670);
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Failed_ServerUnreachable, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 6301) };
                    break;
                // There is no separate branch for an invalid identity here, so every code other
                // than Success and Failed_ServerUnreachable is reported as Unknown.
                default:
                    errorMsg = AuthenticatePhotonClientResponse.StopAllConnections("", 6890);
                    errorMsg2 = AuthenticatePhotonClientResponse.StopAllConnections("", 5307);
                    flowResult = new IdentityFlowResult { code = IdentityFlowResult.Code.Unknown, debugReason = AuthenticatePhotonClientResponse.StopAllConnections("", 5389) };
                    break;
            }
            GenericPopupOne popupOne = BentoSocialUI.PopupOneButton();
            popupOne.Fill(errorMsg, errorMsg2, delegate
            {
                _onComplete(flowResult);
            }, true, false);
        }
    }
}

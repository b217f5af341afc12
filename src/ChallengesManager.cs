/*
 * Collects challenge rewards through the online client while input is blocked behind a loading
 * overlay. CollectRewards disables input, shows the overlay and sends the end-challenge-management
 * request. The success and failure handlers each start by restoring input and hiding the overlay.
 * A non-success result or a failed request shows an error popup chain that ends in ResetApp and
 * raises onCollectRewardFailure. A successful result raises onCollectRewardSuccess and then runs
 * the optional transition.
 */
using blackcomb.common.services.challenges;
using System;
using UnityEngine;
using online.client.bootstrap;
using TalviNia;

public class ChallengesManager : Singleton<ChallengesManager>
{
    public event Action onCollectRewardSuccess;
    public event Action onCollectRewardFailure;

    /// <summary>
    /// transition runs only after a SUCCESS result, and after the success event has been raised; no
    /// error path calls it.
    /// </summary>
    public void CollectRewards(Action transition = null)
    {
        // DisableInput is called only when input is currently enabled; both handlers mirror this
        // check before calling EnableInput.
        if (ScreenManager.Instance.InputEnabled)
        {
            ScreenManager.Instance.DisableInput();
        }

        ScreenManager.Instance.ShowScreenOverlay<LoadingScreen>();

        BlackcombOnlineManager.Instance.Client.ChallengesClient.EndChallengeManagement()
            .WithSuccessHandler(delegate(CollectChallengeRewardsResponse resp) {
                if (!ScreenManager.Instance.InputEnabled)
                {
                    ScreenManager.Instance.EnableInput();
                }

                ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();

                Singleton<NotificationService>.Instance.UpdateFragments();

                // A response that arrives but reports a non-SUCCESS result is treated as an error:
                // it shows the popup, raises the failure event and returns early, which skips the
                // success event and the transition.
                if (resp.result != CollectChallengeRewardsResponse.Result.SUCCESS)
                {
                    ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(
                        "RESULT_ERROR_POPUP_TITLE",
                        "RESULT_ERROR_DESCRIPTION",
                        () =>
                        {
                            ScreenManager.Instance.PushScreen<GenericTimerPopup>().FillTemp(
                                LocManager.Instance.GetLocString("RESULT_ERROR_POPUP_TITLE"),
                                LocManager.Instance.GetLocString("RESULT_ERROR_MANAGING"),
                                true,
                                null,
                                Utility.GameFlowHelpers.ResetApp);
                        });

                    if (onCollectRewardFailure != null)
                    {
                        onCollectRewardFailure();
                    }
                    return;
                }

                if (onCollectRewardSuccess != null)
                {
                    onCollectRewardSuccess();
                }

                if (transition != null)
                {
                    transition();
                }
            })
            .WithFailureHandler(delegate(IRequestInfo failedRequest, int reason, string description) {
                if (!ScreenManager.Instance.InputEnabled)
                {
                    ScreenManager.Instance.EnableInput();
                }

                ScreenManager.Instance.HideScreenOverlay<LoadingScreen>();

                    // Uses the same popup chain as the result-error path but with connection keys;
                    // Fill receives the keys directly, while FillTemp receives strings already
                    // localized through LocManager.
                    ScreenManager.Instance.PushScreen<GenericPopupOne>().Fill(
                        "RESULT_ERROR_POPUP_CONNECT_TITLE",
                        "RESULT_ERROR_MANAGING",
                        () =>
                        {
                            ScreenManager.Instance.PushScreen<GenericTimerPopup>().FillTemp(
                                LocManager.Instance.GetLocString("RESULT_ERROR_POPUP_CONNECT_TITLE"),
                                LocManager.Instance.GetLocString("RESULT_ERROR_RETRY"),
                                true,
                                null,
                                Utility.GameFlowHelpers.ResetApp);
                        });

                GARLETORDebug.LogError(string.Format("CollectRewards: {0} {1}", reason.ToString(), description.ToString()));

                if (onCollectRewardFailure != null)
                {
                    onCollectRewardFailure();
                }

                return true;
            })
            .Execute(120);
    }
}

/*
 * Wraps Unity's Social authentication with a "user cancelled" flag kept in PlayerPrefs.
 * Authenticate stores the caller's callback in one static slot and starts the login.
 * HandleAuthenticateComplete records the outcome in the flag, raises LoginSucceeded on success,
 * then invokes and clears the stored callback. A second Authenticate before completion replaces
 * the pending callback.
 */
using System;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class SocialLoginHelper
{
    public static event Action LoginSucceeded = () => { };

    private const string PREF_KEY = "userCancelledLogin";

    private static Action<bool> lastOnComplete;

    public static void ResetStaticVariables()
    {
        LoginSucceeded = () => { };
        lastOnComplete = null;
    }

    public static bool ShouldAttemptSocialLogin
    {
        get
        {
            // If they've cancelled their login
            bool hasCancelled = PlayerPrefs.GetInt(PREF_KEY, 0) == 1;
            return !hasCancelled;
        }
    }

    public static void AuthenticateIfPreviouslySignedIn(Action<bool> onComplete = null)
    {
        // Without this stored key, no login is attempted and the callback receives false at once.
        if (PlayerPrefs.HasKey(".MSAA.1.0"))
        {
            Authenticate(onComplete, false);
        }
        else
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
        }
    }

    public static void Authenticate(Action<bool> onComplete, bool ignoreUserCancelled = false)
    {
        bool hasUserCancelled = PlayerPrefs.GetInt(PREF_KEY, 0) == 1;
        // Passing ignoreUserCancelled forces a login attempt even after a cancel or logout.
        if (!hasUserCancelled || ignoreUserCancelled)
        {
            lastOnComplete = onComplete;
            Social.localUser.Authenticate(HandleAuthenticateComplete);
        }
        else if (onComplete != null)
        {
            onComplete(false);
        }
    }

    private static void HandleAuthenticateComplete(bool success)
    {
        // A failed attempt sets the flag to 1, so later automatic attempts are skipped until a
        // login succeeds.
        PlayerPrefs.SetInt(PREF_KEY, success ? 0 : 1);
        if (success && LoginSucceeded != null)
        {
            LoginSucceeded();
        }

        if (lastOnComplete != null)
        {
            lastOnComplete(success);
            lastOnComplete = null;
        }
    }

    public static void LogOut()
    {
        // On other platforms nothing happens, and the flag is left unchanged.
        if (Social.Active is PlayGamesPlatform)
        {
            (Social.Active as PlayGamesPlatform).SignOut();

            //Set the "has logged out" flag which will cause the app to prompt the user to log back in
            //the next time the game is launched.
            PlayerPrefs.SetInt(PREF_KEY, 1);
        }
    }
}

/*
 * Plays a full-screen movie after the loading screen closes and memory cleanup finishes, then
 * marks the movie seen and runs the tutorials, going to the home screen only if the tutorial
 * manager hasn't taken over navigation.
 */
using System.Collections;
using UnityEngine;
using online.common.services.photon;

public class ScenePlayMovieScreen : UIScreen
{
    public override void OnPush()
    {
        base.OnPush();
        Singleton<AudioManager>.Instance.StopMusic(false);
        StartCoroutine(PlayMovie());
    }

    public IEnumerator PlayMovie()
    {
        SceneLoadingScreen loadingScreen = ScreenManager.Instance.GetScreenInstance<SceneLoadingScreen>(null, false);
        // Checks once per frame; if no loading screen is found, there is no wait.
        while (loadingScreen != null && loadingScreen.isActiveAndEnabled)
        {
            yield return null;
        }
        yield return StartCoroutine(Singleton<SceneTransitioner>.Instance.CleanupMemory(false));

        ScenePlayMovieScreenModelPayload scenePlayMovieScreenModelPayload = Singleton<ScreenTransitioner>.Instance.GetScreenModelPayload() as ScenePlayMovieScreenModelPayload;
        // Without this payload no movie plays, but the movie is still marked seen and the
        // tutorials still run.
        if (scenePlayMovieScreenModelPayload != null)
        {
            string fileName = scenePlayMovieScreenModelPayload.movieFileName + AuthenticatePhotonClientResponse.StopAllConnections("ᒰᓳᓮᒪ", 5278);
            Handheld.PlayFullScreenMovie(fileName, Color.black, FullScreenMovieControlMode.CancelOnInput);
        }

        LandingScreen.SetMovieSeen();

        BlackcombTutorialManager blackcombTutorialSequenceManager = ServiceLocator.Get<BlackcombTutorialManager>();
        yield return StartCoroutine(blackcombTutorialSequenceManager.StartTutorials());

        if (!blackcombTutorialSequenceManager.IsHandlingNavigation)
        {
            Singleton<ScreenTransitioner>.Instance.TransitionToMainScreen<HomeScreen>(null, true);
        }
        // Clearing the flag here means the next run starts with it set to false.
        blackcombTutorialSequenceManager.IsHandlingNavigation = false;
    }
}

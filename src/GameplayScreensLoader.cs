/*
 * Loads the gameplay scene behind the scene-loading screen once the match's start info has
 * arrived.
 */
using TalviNia;

public static class GameplayScreensLoader
{
    public static void LoadGameplaySceneIfReady()
    {
        // Without start info, nothing loads.
        if (BlackcombOnlineManager.Instance.Client.MatchClient.MatchStartInfo == null)
        {
            return;
        }

        Singleton<SceneTransitioner>.Instance.LoadScene<SceneLoadingScreen, GameplayScreen>(Loading.SceneLoadingScreen, SceneIDs.GAMEPLAY_SCENE);
    }
}

/*
 * Keeps one persistent GameObject with this handler and reports achievement progress through
 * Unity's Social API. Instance() builds the object on first use and registers it with
 * NFDontDestroyOnLoadObjects. OnDestroy and ResetStaticVariables clear the static reference, so
 * the next Instance() call builds a new object. The parameterless update walks every achievement
 * definition and reports 100 for each one whose quest the online quest client marks as cleared.
 */
using Lornetro;
using DordaLia;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementsHandler : MonoBehaviour
{
    private static AchievementsHandler _instance = null;

    public static void ResetStaticVariables()
    {
        _instance = null;
    }

    public static AchievementsHandler Instance()
    {
        if (_instance == null)
        {
            StartAchievementHandler();
        }

        return _instance;
    }

    /// <summary>
    /// Any earlier instance has its coroutines stopped and its object destroyed before the
    /// replacement is made; Instance() only calls this when _instance is null.
    /// </summary>
    private static void StartAchievementHandler()
    {
        if (_instance != null)
        {
            _instance.StopAllCoroutines();
            Destroy(_instance.gameObject);
        }

        GameObject go = new GameObject();
        go.name = "AchievementsHandler";

        _instance = go.AddComponent<AchievementsHandler>();

        NFDontDestroyOnLoadObjects.AddObject(go);
    }

    private void OnDestroy()
    {
        _instance.StopAllCoroutines();
        _instance = null;
    }

    private void OnAchievementCallComplete()
    {
    }

    public void UpdateAchievementProgress(int achievementId, int progress)
    {
        // Nothing is sent for an unauthenticated user or for a progress of zero or less, so a
        // progress of 0 is dropped here.
        if (Social.localUser.authenticated && progress > 0)
        {
            // Get Achievement Info
            SimAchievementDefinition sad = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Achievements,
                achievementId, 1) as SimAchievementDefinition;

            string achievementKey = string.Empty;
            // The report key is the definition's androidId, looked up by id in the Achievements
            // data.
            achievementKey = sad.androidId;

            Social.ReportProgress(achievementKey, progress, (success) =>
            {
                if (success)
                {
                    OnAchievementCallComplete();
                }
            });
        }
    }

    public void UpdateAchievementProgress()
    {
        // Loop through all achievement
        foreach (var kp in GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Achievements, 1))
        {
            SimAchievementDefinition quest = kp.Value as SimAchievementDefinition;

            if (BlackcombOnlineManager.Instance.Client.QuestClient.IsCleared(quest.questId))
            {
                // Goes through Instance(), which creates the handler first if none exists.
                Instance().UpdateAchievementProgress(quest.id, 100);
            }
        }
    }
}

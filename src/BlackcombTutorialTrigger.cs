/// <summary>
/// Matches a trigger against a tested one: after the base check passes, a set questId must equal
/// the tested trigger's questId, and that result is returned without looking at
/// requireCompletionId. Without a questId, a positive requireCompletionId must be a completed
/// tutorial. Otherwise the trigger matches.
/// </summary>
public class BlackcombTutorialTrigger : TutorialTrigger
{
    public int? questId = null;
    public int? requireCompletionId = null;

    public override bool MeetCriteria(TutorialManager tutorialManager, TutorialTrigger testTrigger)
    {
        if (!base.MeetCriteria(tutorialManager, testTrigger))
            return false;

        BlackcombTutorialTrigger testTriggerClass = testTrigger as BlackcombTutorialTrigger;

        if (questId != null)
        {
            int id1 = questId ?? 0;
            int id2 = testTriggerClass.questId ?? 0;

            return (id1 == id2) && (questId.HasValue == testTriggerClass.questId.HasValue);
        }

        // Filter by Tutorial ID
        if (requireCompletionId != null && requireCompletionId > 0)
        {
            return tutorialManager.IsTutorialCompleted((int)requireCompletionId);
        }

        return true;
    }
}

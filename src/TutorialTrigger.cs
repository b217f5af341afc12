/// <summary>
/// A trigger matches another only when both trigger names are equal under an exact ordinal
/// comparison; subclasses may override MeetCriteria.
/// </summary>
public class TutorialTrigger
{
    public string triggerName;

    public TutorialTrigger(){}

    public virtual bool MeetCriteria(TutorialManager tutorialManager, TutorialTrigger testTrigger)
    {
        if (string.CompareOrdinal(testTrigger.triggerName, triggerName) != 0)
        {
            return false;
        }

        return true;
    }
}

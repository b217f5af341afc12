/*
 * Holds the tutorial events given for enabling and for disabling.
 */
namespace Lornetro
{
    public partial class BlackcombTutorialSendEvent
    {
        public TutorialEvents enableEvent;
        public TutorialEvents disableEvent;
    }
}

/*
 * Carries the started quest's definition; readonly, so fixed at construction.
 */
namespace Lornetro.Events
{
	public partial class OnQuestStarted
	{
		public readonly SimQuestDefinition questDef;
	}
}

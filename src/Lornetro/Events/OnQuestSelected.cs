/*
 * Carries the selected quest's definition; readonly, so fixed at construction.
 */
namespace Lornetro.Events
{
	public partial class OnQuestSelected
	{
		public readonly SimQuestDefinition questDef;
	}
}

/*
 * Carries the selected story's definition; readonly, so fixed at construction.
 */
namespace Lornetro.Events
{
	public partial class OnStorySelected
	{
		public readonly SimStoryDefinition storyDef;
	}
}

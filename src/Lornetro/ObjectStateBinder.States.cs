namespace Lornetro
{
	public partial class ObjectStateBinder
	{
		// Which of the component's enable and disable the bound objects follow.
		public enum States
		{
			OnEnableAndDisable,
			OnlyOnEnable,
			OnlyOnDisable,
		}

		public States onStateChange;
	}
}

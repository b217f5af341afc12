// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool enabledFlag = true;
		internal bool awoken;
		internal bool enabledState;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				Refresh();
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && !destroyed && owner != null && owner.activeInHierarchy; }
		}

		// Brings Awake/OnEnable/OnDisable up to date with the active flags.
		internal void Refresh()
		{
			if (destroyed || owner == null)
				return;
			bool activeNow = owner.activeInHierarchy;
			if (activeNow && !awoken)
			{
				awoken = true;
				OnAwake();
				if (destroyed)
					return;
			}
			bool want = activeNow && enabledFlag && awoken;
			if (want == enabledState)
				return;
			enabledState = want;
			if (want)
				OnEnabled();
			else
				OnDisabled(!activeNow);
		}

		internal void TearDown()
		{
			if (enabledState)
			{
				enabledState = false;
				OnDisabled(true);
			}
			if (awoken)
				OnDestroyed();
		}

		internal virtual void OnAwake()
		{
		}

		internal virtual void OnEnabled()
		{
		}

		internal virtual void OnDisabled(bool objectInactive)
		{
		}

		internal virtual void OnDestroyed()
		{
		}

		internal override void AfterClone(Object source)
		{
			base.AfterClone(source);
			awoken = false;
			enabledState = false;
		}
	}
}

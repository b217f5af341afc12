using System;
using UnityEngine;

namespace GARLETOR.DebugConsole
{
	/// <summary>
	/// A button with a label per state; its action decides the state it shows next (SetState).
	/// </summary>
	public class DebugConsoleActionStateButton : DebugConsoleActionButton
	{
		readonly string[] labels;

		public DebugConsoleActionStateButton(int id, string[] labels, Action<int> action, Rect drawArea)
			: base(id, labels != null && labels.Length > 0 ? labels[0] : string.Empty, action, drawArea)
		{
			this.labels = labels ?? new string[0];
		}

		public int State { get; private set; }

		public void SetState(int state)
		{
			if (labels.Length == 0)
			{
				return;
			}
			State = Mathf.Clamp(state, 0, labels.Length - 1);
			label = labels[State];
		}
	}
}

using System;
using System.Collections.Generic;
using common.x.tinyjson;

namespace Lornetro
{
	/// <summary>
	/// An immunity buff: while it lasts, the listed effects (specificEffectImmunity) and, for the
	/// ignore-passives kind, the passives of the listed behaviour classes do not take hold.
	/// </summary>
	[Serializable]
	public class SimApplyExtendedImmunityBuffBehaviour : SimEffectBehaviour
	{
		public string buffStatus;
		public List<SimEffectBundle> specificEffectImmunity = new List<SimEffectBundle>();
		public List<string> classImmunity = new List<string>();

		public SimApplyExtendedImmunityBuffBehaviour() : base()
		{
			effectCategory = SimEffectCategory.BUFF;
		}

		public SimApplyExtendedImmunityBuffBehaviour(SimApplyExtendedImmunityBuffBehaviour copyFrom) : base(copyFrom)
		{
			buffStatus = copyFrom.buffStatus;
			specificEffectImmunity = copyFrom.specificEffectImmunity.Clone() ?? new List<SimEffectBundle>();
			classImmunity = copyFrom.classImmunity != null ? new List<string>(copyFrom.classImmunity) : new List<string>();
		}

		public override SimEventBehaviour Clone()
		{
			return new SimApplyExtendedImmunityBuffBehaviour(this);
		}

		public bool HasClassImmunity(SimEffectBehaviour effect)
		{
			if (effect == null || classImmunity == null)
			{
				return false;
			}
			string typeName = effect.GetType().Name;
			for (int i = 0; i < classImmunity.Count; i++)
			{
				if (classImmunity[i] == typeName)
				{
					return true;
				}
			}
			return false;
		}
	}
}

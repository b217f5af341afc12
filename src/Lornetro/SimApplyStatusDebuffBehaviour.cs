using System;
using common.x.tinyjson;

namespace Lornetro
{
	/// <summary>
	/// Puts a condition (stun, taunt, silence ...) on the affected agent for the effect's duration.
	/// conditionValue holds the condition's number: for a taunt, the id of the agent that taunted.
	/// </summary>
	[Serializable]
	public class SimApplyStatusDebuffBehaviour : SimEffectBehaviour
	{
		public string debuffStatus;

		[Exclude]
		public int conditionValue { get; private set; }

		public SimApplyStatusDebuffBehaviour() : base()
		{
			effectCategory = SimEffectCategory.DEBUFF;
		}

		public SimApplyStatusDebuffBehaviour(SimApplyStatusDebuffBehaviour copyFrom) : base(copyFrom)
		{
			debuffStatus = copyFrom.debuffStatus;
			conditionValue = copyFrom.conditionValue;
		}

		public override SimEventBehaviour Clone()
		{
			return new SimApplyStatusDebuffBehaviour(this);
		}

		public override void Initialize(BlackSimManager simManager, int selfId, int selfTargetId)
		{
			base.Initialize(simManager, selfId, selfTargetId);

			if (debuffStatus == SimBaseStatUtils.CONDITION_STATUS_DEBUFF__CONDITION_STATUS_TAUNT)
			{
				conditionValue = instance.sourceId;
			}
			else if (parameters != null)
			{
				conditionValue = parameters.effectValue == 0 ? 1 : parameters.effectValue;
			}
			else
			{
				conditionValue = 1;
			}
			ShowKicker(simManager);
		}
	}
}

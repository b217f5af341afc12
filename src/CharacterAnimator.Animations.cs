using System.Collections.Generic;

public partial class CharacterAnimator
{
	// The layer each ability animation plays on.
	private static Dictionary<AbilityAnimation, Layer> animationToLayerMap;

	public void PlayAbilityAnimation(AbilityAnimation animationType, int layer)
	{
		PlayAbilityAnimation(animationType.ToString(), layer);
	}

	// The ability animations a character plays; their names are the animator states.
	public enum AbilityAnimation
	{
		INVALID = -1,
		None = 0,
		Basic_cycle,
		Attack_single_01,
		Attack_single_02,
		Attack_single_03,
		Attack_single_04,
		Attack_multiple_01,
		Cast_01,
		Cast_02,
		Buff_01,
		Debuff_01,
		Victory_buff,
		Special_01,
		Special_02,
		BossIntro,
	}

	// The animator layers, by index.
	public enum Layer
	{
		INVALID = -1,
		BASE = 0,
		ATTACK_SINGLE = 1,
		ATTACK_MULTIPLE = 2,
		CASTS = 3,
		BUFF_DEBUFF = 4,
		ATTACK_SPECIAL = 5,
	}
}

/*
 * Spawns this effect's prefab on either the caster or the target of an interaction through the
 * VFXManager, picking an XL prefab variant and an optional named sub-effect.
 */
using System;
using Lornetro;
using GARLETOR;
using UnityEngine;

/// <summary>
/// Spawns a visual effect
/// </summary>
[Serializable]
public partial class InteractionVFX : InteractionFX
{
    public VFXInfo vfxInfo;
    public override void FireFX(AbstractInteraction interaction)
    {
        if (vfxInfo != null && vfxInfo.prefab != null)
        {
            // VFX_AGENT_CASTER spawns on the interaction's agent, and any other value spawns on
            // its target.
            VisualPlayerAgent targetAgent = (agent == VFXAgent.VFX_AGENT_CASTER) ? interaction.Agent : interaction.Target;
            if(targetAgent != null && targetAgent.BattleData != null)
            {
                SkillData data = SkillRepoAccess.GetSkillDataFromIdentifier(targetAgent.BattleData.baseUnit, (BattleCommon.eActionID)interaction.Agent.Targetable.CurrentState.FireSkillActionID);
                string effectSelected = null;
                // BandSkillSetIndexMember is one-based from 1 to 5, so 3 reads SetBonus[2].
                // Outside that range effectSelected stays null, and VFXManager then enables every
                // particle emitter instead of one ObjectSwitch.
                if ((data != null) && (data.BandSkillSetIndexMember >= 1) && (data.BandSkillSetIndexMember <= 5))
                {
                    effectSelected = data.SetBonus[data.BandSkillSetIndexMember-1].Effect;                   
                }
                Transform spawnTransform = targetAgent.RequiresXLAnimCamera && vfxInfo.XLPrefab != null ? vfxInfo.XLPrefab : vfxInfo.prefab;
                GameplayServiceLocatorHelper.Get<VFXManager>().SpawnVFX(spawnTransform, targetAgent, vfxInfo.joint, true, effectSelected);
            }
        }
    }
}

/*
 * Holds seven integer combat stats for one player and builds them in layers. A constructor seeds
 * them from a character definition or copies another instance. One overload adds a talisman's flat
 * bonuses, and another replaces stats with values computed by SimModifierHelper for a target.
 * Nothing here enforces the order of these calls.
 */
using UnityEngine;
using System;
using ExitGames.Client.Photon;

namespace Lornetro
{
    [Serializable]
    public class SimPlayerParameters
    {
        public int HP;
        public int ATK;
        public int DEF;
        public int AP;
        public int MR;
        public int SP;
        public int CD;

        public SimPlayerParameters()
        {
        }

        /// <summary>
        /// Copies field by field; since every field is an int, later changes to either instance
        /// never affect the other.
        /// </summary>
        public SimPlayerParameters(SimPlayerParameters pp)
        {
            HP = pp.HP;
            ATK = pp.ATK;
            DEF = pp.DEF;
            AP = pp.AP;
            MR = pp.MR;
            SP = pp.SP;
            CD = pp.CD;
        }

        public SimPlayerParameters(SimCharacterDefinition scd)
        {
            HP = scd.hp;
            ATK = scd.atk;
            DEF = scd.def;
            AP = scd.ap;
            MR = scd.mr;
            SP = scd.sp;
            CD = scd.coolDown;
        }
        
        public void AdjustParams(SimTalismanDefinition std)
        {
            // A null talisman leaves every stat unchanged.
            if(std != null)
            {
                HP += std.hp;
                ATK += std.atk;
                DEF += std.def;
                AP += std.ap;
                MR += std.mr;
                SP += std.sp;
                CD += std.coolDown;
            }
        }

        /// <summary>
        /// Six stats are each replaced by the helper's result for their domain, with the current
        /// value passed in; CD is not passed through the helper and keeps its value.
        /// </summary>
        public void AdjustParams(SimModifierTarget target, SimModifierHelper helper)
        {
            HP = helper.CalculateFinalValue(target, SimModifierDomain.HP, HP);
            AP = helper.CalculateFinalValue(target, SimModifierDomain.AP, AP);
            MR = helper.CalculateFinalValue(target, SimModifierDomain.MR, MR);
            SP = helper.CalculateFinalValue(target, SimModifierDomain.SP, SP);

            ATK = helper.CalculateFinalValue(target, SimModifierDomain.ATK, ATK);
            DEF = helper.CalculateFinalValue(target, SimModifierDomain.DEF, DEF);

        }
    }
}

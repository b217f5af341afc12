/*
 * Declares a passive effect behaviour. Its constructor builds effect parameters flagged as a
 * passive spawn with duration -1. It adds an importance level, a flag for applying to all
 * teammates, and an empty ProvokeInitialEffects hook.
 */
using GARLETOR;

using common.x.tinyjson;
using Lornetro;

namespace Lornetro
{
    [System.Serializable]
    public class SimPassiveBehaviour : SimEffectBehaviour
    {
        public int passiveImportanceLevel;
        public bool applyAllTeammates;

        public SimPassiveBehaviour() : base()
        {
            this.parameters = new SimEffectVariables();
            this.parameters.isPassiveSpawn = true;
            this.parameters.effectDuration = -1;
            // ParentIsDOT takes isDOT's value at construction, so later changes to isDOT do not
            // reach the parameters.
            this.parameters.ParentIsDOT = isDOT;
        }

        //copy constructor
        public SimPassiveBehaviour(SimPassiveBehaviour copyFrom) : base(copyFrom)
        {
            // Only the two passive fields are copied here, and everything else comes through the
            // base copy constructor.
            passiveImportanceLevel = copyFrom.passiveImportanceLevel;
            applyAllTeammates = copyFrom.applyAllTeammates;
        }

        public override SimEventBehaviour Clone()
        {
            // The override keeps the passive type and its fields when cloning.
            return new SimPassiveBehaviour(this);
        }

        public virtual void ProvokeInitialEffects(BlackSimManager simManager)
        {
        }
    }
}

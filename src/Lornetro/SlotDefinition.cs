using UnityEngine;

namespace Lornetro
{
    public class SlotDefinition : MonoBehaviour
    {
        public int id;

        public FactionType factionType = FactionType.Team1;

        public SlotTypes slotType = SlotTypes.Any;

        public VisualObject activeAgent;
    }
}

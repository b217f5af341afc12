/*
 * Every time-period parameter here defaults to SimTimePeriods.Present, and Initialize's panelType
 * defaults to "Default", so callers that leave them out get the present-time default panel.
 */
using Lornetro;

// The bar over (or beside) an agent in battle: its health, status effects
// and armour.
public interface IAgentInfoPanel
{
    int AgentObjectId { get; }
    string PanelLocation { get; }

    void EnableUpdates(bool updatesEnabled);
    void Initialize(VisualPlayerAgent vAgent, string panelType = "Default", SimTimePeriods timePeriod = SimTimePeriods.Present);
    void SetActive(VisualPlayerAgent vAgent, SimTimePeriods timePeriod = SimTimePeriods.Present);
    void Reset();
    void UpdatePanel(SimTimePeriods timePeriod = SimTimePeriods.Present);
    void UpdateHealth(int displayHealthAmount);
    void UpdateStatusIcons(EventBehaviourScriptableObject effect, int effectInstanceId, int roundsRemaining);
    void RemoveAllStatusIcons();
    /// <summary>
    /// Armour is addressed by the string armorType in both EnableArmor and UpdateArmor; the start
    /// value is an int, later values are floats.
    /// </summary>
    void EnableArmor(string armorType, bool enable, int startValue = 0);
    void UpdateArmor(string armorType, float currentValue);
}

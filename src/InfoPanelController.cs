/*
 * Creates, looks up, shows, hides and destroys one info panel per visual agent, and forwards
 * health, armor and status icon updates to it. Panels are built from prefab definitions matched on
 * the agent's panel type, with a fallback to the default definition. Each new panel is
 * initialized, stored and then hidden until ShowInfoBar activates it, and lookups through
 * GetAgentInfoPanel create a panel on demand. When panels are added or removed, active world
 * panels get a fixed vertical screen offset and are ordered by agent object id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Lornetro;


/// <summary>
/// Create, fetch and remove Info Panels for every agent and deal with adding and removing status icons from them.
/// </summary>
public class InfoPanelController : MonoBehaviour {

  [SerializeField]
  List<PanelDef> panelDefinitions = new List<PanelDef>();

  /// <summary>
  /// Vertical offset given to every active world panel's follower whenever panels are re-sorted.
  /// </summary>
  [SerializeField]
  float minWorldOffsetY = 1.5f;

  [System.Serializable]
  public class PanelDef {
    public GameObject panelPrefab;
    public Transform panelParent;
    [StringDropDownAttribute(typeof(AgentInfoPanelType))]
    public string agentDisplayPanelType = AgentInfoPanelType.Default;
  }

  Dictionary<VisualPlayerAgent, IAgentInfoPanel> panelsByAgent = new Dictionary<VisualPlayerAgent, IAgentInfoPanel>();
  /// <summary>
  /// Active world panels ordered by agent object id, rebuilt by UpdateSortedPanels.
  /// </summary>
  List<IAgentInfoPanel> sortedPanels = new List<IAgentInfoPanel>();
  /// <summary>
  /// Freezes or unfreezes the health bars of all panels at once.
  /// </summary>
  public void SetUpdatableHealthStatus(bool updatable){
    foreach(IAgentInfoPanel panel in panelsByAgent.Values){
      panel.EnableUpdates(updatable);
    }
  }

  public bool HasAgentInfoPanel(VisualPlayerAgent vpa) {
    return panelsByAgent.ContainsKey(vpa);
  }

  /// <summary>
  /// A missing panel is created for the present period, and a panel made this way starts hidden.
  /// </summary>
  public IAgentInfoPanel GetAgentInfoPanel(VisualPlayerAgent agent) {
    IAgentInfoPanel panel = null;
    if (!panelsByAgent.TryGetValue(agent, out panel)) {
      panel = CreateAgentInfoPanel(agent, SimTimePeriods.Present);
    }
    return panel;
  }

  /// <summary>
  /// Returns the existing panel if there is one, ignoring timePeriod. Returns null when no
  /// definition matches or the prefab has no IAgentInfoPanel component.
  /// </summary>
  public IAgentInfoPanel CreateAgentInfoPanel(VisualPlayerAgent agent, SimTimePeriods timePeriod) {
    IAgentInfoPanel infoPanel = null;
    if (panelsByAgent.TryGetValue(agent, out infoPanel)) {
      return infoPanel;
    }

    var panelDef = GetPanelDefinition(agent.InfoPanelType);
    if (panelDef == null) {
      GARLETORDebug.LogError("Missing agent panel type: " + agent);
      return null;
    }

    if(infoPanel == null) {
      var panelInstance = Instantiate(panelDef.panelPrefab);
      panelInstance.transform.parent = panelDef.panelParent ?? this.transform;
      panelInstance.transform.localScale = Vector3.one;
      panelInstance.transform.localPosition = Vector3.zero;
      infoPanel = panelInstance.GetComponent<IAgentInfoPanel>();
    }

    if(infoPanel != null){
      // The panel is stored before HideInfoBar so that HideInfoBar's lookup finds it instead of
      // starting another creation.
      panelsByAgent.Add(agent, infoPanel);
      infoPanel.Initialize(agent, panelDef.agentDisplayPanelType, timePeriod);

      HideInfoBar(agent);

    } else {
      GARLETORDebug.LogError("Panel type does not have related component: " + agent);
      return null;
    }

    UpdateSortedPanels(true);

    return infoPanel;
  }

  /// <summary>
  /// Refreshes only agents whose sim object is visible and alive; panels of hidden or dead agents
  /// keep their last values.
  /// </summary>
  public void UpdatePanels(SimTimePeriods timePeriod) {
    
    if(panelsByAgent == null){
      return;
    }

    //Update these here so that it does not occur on time and instead is updated for all on the same update frame
    foreach (var vAgent_panel in panelsByAgent) {
      var visAgent = vAgent_panel.Key;

      if(visAgent.simObject.isVisible && !visAgent.simObject.isDead){
        var panel = vAgent_panel.Value;
        panel.UpdatePanel(timePeriod);
      }
    }
  }

  /// <summary>
  /// Unknown agents are ignored here, whereas the armor methods create a panel.
  /// </summary>
  public void UpdateHealthBar(VisualPlayerAgent agent, int displayHealthAmount){
    if(panelsByAgent.ContainsKey(agent)){
      panelsByAgent[agent].UpdateHealth(displayHealthAmount);
    }

  }

  /// <summary>
  /// A new agent's panel is created hidden and then activated. An existing panel is activated and
  /// rebound to the agent, which redraws its level, health, class mark and position.
  /// </summary>
  public void ShowInfoBar(VisualPlayerAgent agent){

    if(!panelsByAgent.ContainsKey(agent)){
      var panel = CreateAgentInfoPanel(agent, SimTimePeriods.Present);
      var panelMonoBehaviour = panel as MonoBehaviour;
      panelMonoBehaviour.gameObject.SetActive(true);
    }else{
      var panelMonoBehaviour = panelsByAgent[agent] as MonoBehaviour;
      panelMonoBehaviour.gameObject.SetActive(true);

      panelsByAgent[agent].SetActive(agent);
    }
  }

  /// <summary>
  /// Creates a panel first if the agent has none, so hiding an unknown agent leaves a hidden panel
  /// behind.
  /// </summary>
  public void HideInfoBar(VisualPlayerAgent agent){
    var info = GetAgentInfoPanel(agent);
    if(info != null){
      var infoMonoBehaviour = info as MonoBehaviour;
      infoMonoBehaviour.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Removes the info bar permanently for this agent.
  /// </summary>
  public void RemoveInfoBar(VisualPlayerAgent agent){
    // Icons are despawned to the pool before the panel object is destroyed and its entry dropped.
    if(panelsByAgent.ContainsKey(agent)){
      panelsByAgent[agent].RemoveAllStatusIcons();
      var panelMonoBehaviour = panelsByAgent[agent] as MonoBehaviour;
      if(panelMonoBehaviour != null){
        Destroy(panelMonoBehaviour.gameObject);
      }
      panelsByAgent.Remove(agent);
      UpdateSortedPanels(false);
    }
  }

  /// <summary>
  /// Clears the info bar status icon so we can reuse it.
  /// </summary>
  public void ClearInfoBar(VisualPlayerAgent agent){
    // The panel and its entry are kept; only its status icons are returned to the pool.
    if(panelsByAgent.ContainsKey(agent)){
      panelsByAgent[agent].RemoveAllStatusIcons();
      UpdateSortedPanels(false);
    }
  }

  /// <summary>
  /// A startValue above zero turns the armor bar on, with startValue as the segment count; zero or
  /// less turns it off.
  /// </summary>
  public void EnableArmor(VisualPlayerAgent agent, string armorType, int startValue){
    var info = GetAgentInfoPanel(agent);
    if(info != null){
      info.EnableArmor(armorType, startValue > 0, startValue);
    }
  }

  public void UpdateArmor(VisualPlayerAgent agent, string armorType, float currentArmorPercent){
    var info = GetAgentInfoPanel(agent);
    if(info != null){
      info.UpdateArmor(armorType, currentArmorPercent);
    }
  }

  /// <summary>
  /// Primary agents get a panel created on demand, hidden if the agent's component is not active
  /// and enabled. Icons are passed on only for agent-type-based or agent-damage linkages; null
  /// effects and other linkage types are ignored.
  /// </summary>
  public void UpdateStatusIcons(VisualPlayerAgent targetAgent, EventBehaviourScriptableObject ebso, int effectInstanceId, int roundsRemaining){
    if(panelsByAgent != null){

      if(targetAgent != null && targetAgent.simObject.isPrimaryAgent){
        if(!panelsByAgent.ContainsKey(targetAgent)){
          CreateAgentInfoPanel(targetAgent, SimTimePeriods.Present);
          if(!targetAgent.isActiveAndEnabled){
            HideInfoBar(targetAgent);
          }
        }
      }

      if(ebso != null){
        if(targetAgent != null && panelsByAgent.ContainsKey(targetAgent)){

          if(ebso.assetLinkage.type == UIAssetLinkage.UIAssetLinkageType.AgentTypeBasedLinkage ||
             ebso.assetLinkage.type == UIAssetLinkage.UIAssetLinkageType.AgentDamageLinkage){
              panelsByAgent[targetAgent].UpdateStatusIcons(ebso, effectInstanceId, roundsRemaining);
          }
        } 
      } 
    }
  }

  /// <summary>
  /// An unknown type logs an error and retries once with the default type. If the default is
  /// missing too, null is returned after a second error.
  /// </summary>
  private InfoPanelController.PanelDef GetPanelDefinition(string panelType) {
    var panelDef = panelDefinitions.FirstOrDefault(x => x.agentDisplayPanelType.Equals(panelType));

    if(panelDef == null){
      GARLETORDebug.LogError("Missing Panel Definition for: " + panelType);
      if(panelType != AgentInfoPanelType.Default){
        return GetPanelDefinition(AgentInfoPanelType.Default); //Always has default, will error if not.
      }
    }

    return panelDef;
  }

  /// <summary>
  /// Does nothing with fewer than two panels. Only world-location AgentInfoPanelWorld panels whose
  /// own object is active are included. Each one gets a follower if it lacks one, and its vertical
  /// offset is reset before the list is sorted by ascending agent object id.
  /// </summary>
  private void UpdateSortedPanels(bool resetPosition = true){
    if(panelsByAgent.Count < 2){
      return;
    }

    sortedPanels.Clear();

    //orientate panels based on "depth" which relates to ID base
    foreach(var kvp in panelsByAgent){
      if(kvp.Value.PanelLocation != AgentInfoPanelLocation.World){
        continue;
      }

      var worldPanel = kvp.Value as AgentInfoPanelWorld;
      if(worldPanel != null && worldPanel.gameObject.activeSelf){
        var wtsp = worldPanel.GetComponent<GARLETOR.WorldToScreenPosition>();
        if(wtsp == null){
          wtsp = worldPanel.gameObject.AddComponent<GARLETOR.WorldToScreenPosition>();
        }
        wtsp.offsets.y = minWorldOffsetY;

        sortedPanels.Add(worldPanel);
      }
    }

    sortedPanels.Sort((a,b)=>{
      return a.AgentObjectId.CompareTo(b.AgentObjectId);
    });
  }
}

/*
 * A world-space info panel floats over one agent and shows its class sprite, level, health bar, an
 * optional armor bar and status icons. Initialize or SetActive binds the panel to a visual agent's
 * sim object. It then pins the panel to a body joint through a world-to-screen follower and
 * offsets widget depths by that joint's depth. Health is either read from the sim agent or pushed
 * in, but it is written only while updates are enabled. Armor arrives as a segmented or a
 * continuous bar, and every armor change reruns the layout that picks which bar shows and resizes
 * the health background.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using TalviNia.Tags;
using Lornetro;

public class AgentInfoPanelWorld : MonoBehaviour, IAgentInfoPanel {
   
  /// <summary>
  /// Health background height when no armor bar shows; the expanded height is used when one does.
  /// </summary>
  private const int BAR_BG_NORMAL_HEIGHT = 18;
  private const int BAR_BG_EXPANDED_HEIGHT = 26;

  /// <summary>
  /// Offset given to the health bar container while an armor bar is shown, moving it down 4 units;
  /// zero is restored when neither armor bar has a value.
  /// </summary>
  private Vector3 BAR_HEALTH_EXPAND_SHIFT = new Vector3(0, -4f, 0);
  private const float BAR_TOTAL_WIDTH = 100; //should be the same as the width used for seed damage. It is floored accordingly in that case.

  [RagTag("ClassSprite")] private UISprite classSprite;
  [RagTag("Character_Level_Lbl")] private UILabel levelLabel;
  [SerializeField] private Transform statusIndicatorContainer;
  [RagTag("Status_Container")] private UIGrid statusIndicatorGrid;
  [RagTag("HealthBar_Container")] private GameObject healthBarContainer;
  [RagTag("Bar_Health")] private UIProgressBar progressBar;
  [RagTag("Bar_Shield_Full")] private UIProgressBar armorBarFull;
  [RagTag("Bar_Shield_Segment")] private UIProgressBar armorBarSegment;
  [RagTag("Shield_Divider")] private UISprite armorDivider;
  /// <summary>
  /// Divider sprites cloned from armorDivider for the segmented bar; they are kept across calls and
  /// only toggled on or off.
  /// </summary>
  private List<UISprite> armorSegSpawns = new List<UISprite>();

  string panelType = default;
  SimPlayerAgent simAgent     = null;

  /// <summary>
  /// Spawned status indicators per effect instance id, one per sprite of that effect.
  /// </summary>
  Dictionary<long, List<StatusIndicator>> statusIndicators = new Dictionary<long, List<StatusIndicator>>();
  UIWidget[] widgets;
  /// <summary>
  /// Each widget's depth as first seen, so repeated SetDepths calls offset from the original value
  /// instead of accumulating.
  /// </summary>
  Dictionary<UIWidget, int> baseDepths = new Dictionary<UIWidget, int>();


  /// <summary>
  /// Zero when no sim agent is bound; the controller sorts panels by this id.
  /// </summary>
  public int AgentObjectId { get { return simAgent != null ? simAgent.GetObjectId() : 0; } }
  public string PanelType { get { return panelType; } }
  public string PanelLocation { get { return AgentInfoPanelLocation.World; } }

  public bool UpdatesEnabled { get; private set; }
  /// <summary>
  /// While disabled, health values sent to the bar are dropped, so the bar stays frozen; turning
  /// updates back on immediately redraws from the sim agent's current health.
  /// </summary>
  public void EnableUpdates(bool updatesEnabled){
    UpdatesEnabled = updatesEnabled;
    UpdateBars();
  }
  /// <summary>
  /// Takes the first UISprite found under this object, inactive children included, as the class
  /// sprite, and caches all widgets for depth sorting.
  /// </summary>
  private void Awake() {
    this.classSprite = GetComponentInChildren<UISprite>(true);
    widgets = GetComponentsInChildren<UIWidget>(true);
  }

  /// <summary>
  /// Reset runs first so the bar values are zero and updates are enabled before SetActive binds the
  /// agent and redraws.
  /// </summary>
  public void Initialize(VisualPlayerAgent vAgent, string panelType = AgentInfoPanelType.Default, SimTimePeriods timePeriod = SimTimePeriods.Present) {
    Reset();

    SetActive(vAgent, timePeriod);

    this.panelType = panelType;
  }

  /// <summary>
  /// Requires vAgent.simObject to be set, since its level and health are read at once. The armor
  /// layout runs last so the bar heights match the armor values currently held.
  /// </summary>
  public void SetActive(VisualPlayerAgent vAgent, SimTimePeriods timePeriod = SimTimePeriods.Present) {
    this.simAgent = vAgent.simObject;
    levelLabel.text = simAgent.primaryCharacterDefinition.level.ToString();
    UpdatesEnabled = true;
    UpdateBars();
    UpdateClassMark(timePeriod);
    AttachToModel(vAgent);
    UpdateArmorBarVisibility();
  }

  /// <summary>
  /// Zeroes health and both armor bars and re-enables updates; the armor layout is not rerun here.
  /// </summary>
  public void Reset() {
    UpdatesEnabled = true;
    progressBar.value = 0;
    armorBarSegment.value = 0;
    armorBarFull.value = 0;
  }

  /// <summary>
  /// Follows the healthbar joint, or the torso when the agent has none. If the target ends up null,
  /// depths are left as they were.
  /// </summary>
  private void AttachToModel(VisualPlayerAgent vAgent){
    GARLETOR.WorldToScreenPosition wtsp = GetComponent<GARLETOR.WorldToScreenPosition>();
    if(wtsp == null){
      wtsp = gameObject.AddComponent<GARLETOR.WorldToScreenPosition>();
    }

    if(wtsp != null){
      Transform spawnTransform;
      if(vAgent.GetJoint(AgentJoint.HEALTHBAR_JOINT) != null){
        spawnTransform = vAgent.GetJoint(AgentJoint.HEALTHBAR_JOINT);
      }else{
        spawnTransform = vAgent.GetJoint(AgentJoint.TORSO);
      }

      float ballspawnOffset = 0f;

      wtsp.offsets.y += ballspawnOffset;
      wtsp.targetTransform = spawnTransform;
      if(spawnTransform != null){
        // The widget list is refreshed because children may have changed since Awake; depths are
        // then shifted by the joint's floored z.
        widgets = GetComponentsInChildren<UIWidget>(true);
        SetDepths(Mathf.FloorToInt(spawnTransform.position.z));
      }
    }
  }
  /// <summary>
  /// Update external info for prompt. Does not reposition. Do not use in Update.
  /// </summary>
  public void UpdatePanel(SimTimePeriods timePeriod = SimTimePeriods.Present) {
    if(simAgent != null) {
      UpdateClassMark(timePeriod);
    }
    UpdateBars();
    this.gameObject.SetActive(true);
  }

  /// <summary>
  /// Clamps the amount into 0..maxHP before dividing, so with maxHP 100 a value of 150 gives 1 and
  /// -20 gives 0. Requires a bound sim agent.
  /// </summary>
  public void UpdateHealth(int displayHealthAmount) {
    UpdateHealthBar(Mathf.Clamp01((float)Mathf.Clamp(displayHealthAmount, 0, simAgent.maxHP) / (float)simAgent.maxHP));
  }

  private void UpdateClassMark(SimTimePeriods timePeriod) {
    // Uses the character definition for the given time period, so the class mark can differ
    // between periods.
    SimCharacterClassTypes classType = simAgent.GetCurrentCharacterDefinition(timePeriod).classType;
    classSprite.spriteName = UIConstants.classLevelIndicatorSprite[classType];
  }

  private void UpdateBars() {
    // Does nothing until an agent is bound.
    if(simAgent == null)
      return;
    UpdateHealthBar(Mathf.Clamp01((float)Mathf.Clamp(simAgent.CurrentHealthPoints, 0, simAgent.maxHP) / (float)simAgent.maxHP));
  }

  private void UpdateHealthBar(float percent) {
    if(UpdatesEnabled)
      progressBar.value = percent;
  }

  /// <summary>
  /// A roundsRemaining of zero removes that effect's icons. Any other value creates or refreshes
  /// them, and each indicator is configured with roundsRemaining.
  /// </summary>
  public void UpdateStatusIcons(EventBehaviourScriptableObject effect, int effectInstanceId, int roundsRemaining){

    if (IsExpiredStatusIcons(roundsRemaining, effectInstanceId)){
      return;
    }

    CreateStatusIconsDict(effectInstanceId);
    var usedIndicators = statusIndicators.ContainsKey(effectInstanceId) ? statusIndicators[effectInstanceId] : null;

    var sprites = effect.assetLinkage.agentTypeBasedUILinkage.GetSpritesForAgent();
    var atlas = effect.assetLinkage.agentTypeBasedUILinkage.GetAtlasForAgent();

    AddStatusIcons(atlas, sprites, usedIndicators, effectInstanceId, roundsRemaining);
  }

  /// <summary>
  /// Existing indicators are reused in order only when their count equals the number of sprites.
  /// Otherwise a new pooled indicator is spawned under the container for each sprite and appended
  /// to the effect's list, with its scale and position reset.
  /// </summary>
  private void AddStatusIcons(UIAtlas atlas, List<string> sprites, List<StatusIndicator> usedIndicators, int effectInstanceId, int roundsRemaining){
    int index = 0;
    foreach(var sprite in sprites){
      StatusIndicator statusIndicatorInstance;
      if(usedIndicators.Count == sprites.Count){
        statusIndicatorInstance = usedIndicators[index];
      } else {
        statusIndicatorInstance = PoolManager.Pools["UI_Pool"].Spawn("Indicator_Container", statusIndicatorContainer).GetComponent<StatusIndicator>();
        statusIndicatorInstance.transform.localScale = Vector3.one;
        statusIndicatorInstance.transform.localPosition = Vector3.zero;
        statusIndicators[effectInstanceId].Add(statusIndicatorInstance);
      }
      statusIndicatorInstance.Configure(atlas, sprite, roundsRemaining);
      index++;
    }
    statusIndicatorGrid.enabled = true;
  }

  private bool IsExpiredStatusIcons(int roundsRemaining, int effectInstanceId){
    if(roundsRemaining == 0){
      RemoveStatusIcons(effectInstanceId);
      statusIndicatorGrid.enabled = true;
      return true;
    }
    return false;
  }

  /// <summary>
  /// Despawns each indicator back under the pool's own transform and drops the effect's entry;
  /// unknown ids are ignored.
  /// </summary>
  private void RemoveStatusIcons(int effectInstanceId){
    if(statusIndicators.ContainsKey(effectInstanceId)){
      foreach(var indicator in statusIndicators[effectInstanceId]){
        PoolManager.Pools["UI_Pool"].Despawn(indicator.transform, PoolManager.Pools["UI_Pool"].transform);
      }
      statusIndicators.Remove(effectInstanceId);
    }
  }

  /// <summary>
  /// Despawns every effect's indicators and leaves the dictionary empty.
  /// </summary>
  public void RemoveAllStatusIcons(){
    foreach(var indicators in statusIndicators){
      foreach(var indicator in indicators.Value){
        PoolManager.Pools["UI_Pool"].Despawn(indicator.transform, PoolManager.Pools["UI_Pool"].transform);
      }
    }
    statusIndicators.Clear();
  }

  private void CreateStatusIconsDict(int effectInstanceId){
    if(!statusIndicators.ContainsKey(effectInstanceId)){
      statusIndicators.Add(effectInstanceId, new List<StatusIndicator>());
    }
  }

  /// <summary>
  /// A larger z gives a lower depth. For example, a widget with base depth 10 and a joint at z 3.7
  /// gets 10 - 3 = 7.
  /// </summary>
  private void SetDepths(int zPosition) {
    for (int i = 0; i < widgets.Length; i++){
        if(!baseDepths.ContainsKey(widgets[i])){
          baseDepths.Add(widgets[i], widgets[i].depth);
        }
        widgets[i].depth = baseDepths[widgets[i]] - zPosition;
    }
  }

  /// <summary>
  /// Only "segment" and "amount" are handled; any other type is ignored. For segments, startValue
  /// is the number of segments.
  /// </summary>
  public void EnableArmor(string armorType, bool enable, int startValue = 0){
    switch(armorType) {
      case ("segment"): EnableArmorSegmentBar(enable, startValue); break;
      case ("amount"): EnableArmorAmountBar(enable); break;
    }
  }

  public void UpdateArmor(string armorType, float currentValue){
    switch(armorType) {
      case ("segment"): UpdateArmorSegmentBar(currentValue); break;
      case ("amount"): UpdateArmorAmountBar(currentValue); break;
    }
  }

  /// <summary>
  /// With 4 segments the bar gets 5 steps and 3 dividers at x 25, 50 and 75 of the 100-unit width.
  /// Dividers beyond those needed stay hidden, and missing ones are cloned and parented to the
  /// segment bar.
  /// </summary>
  private void EnableArmorSegmentBar(bool enable, int segments){
    armorBarSegment.value = enable ? 1 : 0;
    armorBarSegment.numberOfSteps = segments + 1;
    for(int i = 0; i < armorSegSpawns.Count; i++){
      armorSegSpawns[i].gameObject.SetActive(false);
    }
    
    for(int i = 0; i < segments - 1; i++){
      if(i < armorSegSpawns.Count){
        armorSegSpawns[i].gameObject.SetActive(true);
      } else {
        var segSprite = Object.Instantiate(armorDivider);
        segSprite.transform.parent = armorBarSegment.transform;
        armorSegSpawns.Add(segSprite);
      }
      armorSegSpawns[i].transform.localScale = armorDivider.transform.localScale;
      armorSegSpawns[i].transform.localPosition = new Vector3(BAR_TOTAL_WIDTH/segments * (i + 1), armorDivider.transform.localPosition.y, armorDivider.transform.localPosition.z);
    }
    UpdateArmorBarVisibility();
  }
  /// <summary>
  /// A value of 0 makes the following layout pass hide the segment bar.
  /// </summary>
  private void UpdateArmorSegmentBar(float armorPercent){
    armorBarSegment.value = armorPercent;
    UpdateArmorBarVisibility();
  }

  private void EnableArmorAmountBar(bool enable){
    armorBarFull.value = enable ? 1 : 0;
    UpdateArmorBarVisibility();
  }
  private void UpdateArmorAmountBar(float armorPercent){
    armorBarFull.value = armorPercent;
    UpdateArmorBarVisibility();
  }

  /// <summary>
  /// The segment bar wins when both bars have a value, so at most one armor bar is active. Either
  /// bar expands the health background and shifts the health bar. With no armor value, both bars
  /// are hidden and the normal layout returns.
  /// </summary>
  private void UpdateArmorBarVisibility(){
    if(armorBarSegment.value > 0){
      armorBarSegment.gameObject.SetActive(true);
      armorBarFull.gameObject.SetActive(false);
      progressBar.backgroundWidget.height = BAR_BG_EXPANDED_HEIGHT;
      healthBarContainer.transform.localPosition = BAR_HEALTH_EXPAND_SHIFT;
    }
    else if(armorBarFull.value > 0) {
      armorBarSegment.gameObject.SetActive(false);
      armorBarFull.gameObject.SetActive(true);
      progressBar.backgroundWidget.height = BAR_BG_EXPANDED_HEIGHT;
      healthBarContainer.transform.localPosition = BAR_HEALTH_EXPAND_SHIFT;
    }
    else {
      armorBarSegment.gameObject.SetActive(false);
      armorBarFull.gameObject.SetActive(false);
      progressBar.backgroundWidget.height = BAR_BG_NORMAL_HEIGHT;
      healthBarContainer.transform.localPosition = Vector3.zero;
    }
  }
}

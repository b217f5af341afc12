/*
 * Drives a boss-style status panel that shows one agent's level, class sprite, health bar, a
 * single armor bar and pooled status-effect icons. Initialize clears the bars and calls SetActive,
 * which binds the simulated agent that the health and class updates then read. Armor state is
 * cached per armor type and redrawn by UpdateArmorBarVisibility, which shows physical armor ahead
 * of adaptive armor. Health and armor bar changes go through SetProgressBarValue: a lerp component
 * animates rises, and drops flash a colour and shake. Status icons are spawned from and returned
 * to the "statusIndicators" pool, grouped by effect instance id.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using TalviNia.Tags;
using UnityEngine;
using PathologicalGames;

public class AgentInfoPanelBossAnchored : MonoBehaviour, IAgentInfoPanel
{
    [SerializeField] private Transform statusIndicatorContainer = null;
    [SerializeField] private GameObject shakeContainer = null;

    [RagTag("ClassSprite")] private UISprite classSprite = null;
    [RagTag("Character_Level_Lbl")] private UILabel levelLabel = null;
    [RagTag("Status_Container")] private UIGrid statusIndicatorGrid = null;
    [RagTag("Bar_HealthValue")] private UIProgressBar progressBarHealth = null;
    [RagTag("Bar_HealthSpringed")] private UIProgressBar progressBarHealthSpringed = null;
    [RagTag("Bar_ArmorSingle")] private UIProgressBar progressBarArmorSingle = null;
    [RagTag("Bar_ArmorSpringedSingle")] private UIProgressBar progressBarArmorSpringedSingle = null;
    [RagTag("Bar_ArmorSegmentDividerSingle")] private UISprite progressBarArmorDividerSingle = null;

    [SerializeField] private float progressBarArmorWidth = 200.0f; // px (total progress amount excluding edges)
    /// <summary>
    /// Starts empty; Initialize adds the scene's template divider as entry 0, so the first divider
    /// reuses it and any further ones are clones made in EnableArmorBarSegments.
    /// </summary>
    private List<UISprite> armorSegments = new List<UISprite>(); //Backup dividers for those more than max armor segments available

    private SimPlayerAgent simAgent = default(SimPlayerAgent);
    private UIWidget[] widgets = null;

    /// <summary>
    /// Only the physical and adaptive armor names get in, because EnableArmor and UpdateArmor
    /// return early for every other type.
    /// </summary>
    private Dictionary<string, AgentInfoArmorState> armorInfoByType = new Dictionary<string, AgentInfoArmorState>();
    //<id of effect event instance, status indicator icon>
    private Dictionary<long, List<StatusIndicator>> statusIndicators = new Dictionary<long, List<StatusIndicator>>();

    private string panelType = "Default";

    /// <summary>
    /// Reports 0 while no agent has been bound by SetActive.
    /// </summary>
    public int AgentObjectId { get { return this.simAgent != null ? this.simAgent.GetObjectId() : 0; } }
    public string PanelType { get { return this.panelType; } }
    public string PanelLocation { get { return "status_panel_anchor"; } }
    public bool UpdatesEnabled { get; private set; }

    /// <summary>
    /// Redraws health at once; while updates are off UpdateHealthBar drops incoming values, so the
    /// health bar stays where it was.
    /// </summary>
    public void EnableUpdates(bool updatesEnabled)
    {
        this.UpdatesEnabled = updatesEnabled;
        this.UpdateBars();
    }

    #region - Unity Callbacks -

    private void Awake()
    {
        // Replaces the tagged reference with the first UISprite found on this object or its
        // children, inactive ones included.
        this.classSprite = GetComponentInChildren<UISprite>(true);
        this.widgets = GetComponentsInChildren<UIWidget>(true);
    }

    #endregion

    #region - IAgentInfoPanel Implementation -

    /// <summary>
    /// Reset runs first so the bars start at zero for the new agent. SetActive then sets
    /// UpdatesEnabled to true, and the divider list is seeded only on the first call.
    /// </summary>
    public void Initialize(VisualPlayerAgent vAgent, string panelType = "Default", SimTimePeriods timePeriod = SimTimePeriods.Present)
    {
        Reset();
        this.SetActive(vAgent, timePeriod);

        this.panelType = panelType;

        if (this.armorSegments.Count == 0)
        {
            this.armorSegments.Add(this.progressBarArmorDividerSingle);
        }
    }

    public void SetActive(VisualPlayerAgent vAgent, SimTimePeriods timePeriod = SimTimePeriods.Present)
    {
        this.simAgent = vAgent.simObject;
        // The level comes from the primary character definition, while the class sprite uses the
        // definition for the given time period.
        this.levelLabel.text = this.simAgent.primaryCharacterDefinition.level.ToString();

        this.UpdatesEnabled = true;

        this.UpdateBars();
        this.UpdateClassMark(timePeriod);
        // Reset has just cleared the armor cache, so when called through Initialize this hides the
        // armor bar.
        this.UpdateArmorBarVisibility();
    }

    /// <summary>
    /// Bar values are written directly rather than through SetProgressBarValue, so resetting causes
    /// no shake or colour flash. Status icons are left in place.
    /// </summary>
    public void Reset()
    {
        this.UpdatesEnabled = true;
        this.progressBarHealth.value = 0.0f;
        this.progressBarHealthSpringed.value = 0.0f;
        this.progressBarArmorSingle.value = 0.0f;
        this.progressBarArmorSpringedSingle.value = 0.0f;

        this.armorInfoByType.Clear();
    }

    public void UpdatePanel(SimTimePeriods timePeriod = SimTimePeriods.Present)
    {
        // With no agent bound the class sprite is skipped and UpdateBars returns early, but the
        // panel is still activated.
        if ((this.simAgent != null))
        {
            this.UpdateClassMark(timePeriod);
        }
        this.UpdateBars();
        this.gameObject.SetActive(true);
    }

    #endregion

    #region - Public Methods -

    public void UpdateHealth(int displayHealthAmount)
    {
        // The amount is clamped to 0..maxHP before dividing; with maxHP 500, 250 gives 0.5, 620
        // gives 1.0 and -10 gives 0.
        UpdateHealthBar(Mathf.Clamp01((float)Mathf.Clamp(displayHealthAmount, 0, this.simAgent.maxHP) / (float)this.simAgent.maxHP));
    }
    #endregion

    #region - Private -

    private void UpdateClassMark(SimTimePeriods timePeriod)
    {
        SimCharacterClassTypes classType = this.simAgent.GetCurrentCharacterDefinition(timePeriod).classType;
        // Looks up the sprite name for the class type in UIConstants.classLevelIndicatorSprite.
        this.classSprite.spriteName = UIConstants.classLevelIndicatorSprite[classType];
    }

    // bars

    private void UpdateBars()
    {
        if (this.simAgent == null)
            return;

        // health
        UpdateHealthBar(Mathf.Clamp01((float)Mathf.Clamp(this.simAgent.CurrentHealthPoints, 0, this.simAgent.maxHP) / (float)this.simAgent.maxHP));
    }

    /// <summary>
    /// While updates are disabled the value is discarded, not queued.
    /// </summary>
    private void UpdateHealthBar(float percent)
    {
        if (this.UpdatesEnabled)
        {
            SetProgressBarValue(this.progressBarHealth, percent);
        }
    }

    #endregion - status indicators -

    /// <summary>
    /// A roundsRemaining of 0 removes every icon for that effect instance and stops there; any
    /// other value creates or refreshes the icons.
    /// </summary>
    public void UpdateStatusIcons(EventBehaviourScriptableObject effect, int effectInstanceId, int roundsRemaining)
    {
        if (IsExpiredStatusIcons(roundsRemaining, effectInstanceId))
            return;
        

        CreateStatusIconsDict(effectInstanceId);

        // CreateStatusIconsDict has just ensured an entry, so this list is not null here.
        var usedStatusIcons = this.statusIndicators.ContainsKey(effectInstanceId) ? this.statusIndicators[effectInstanceId] : null;

        var spriteNames = effect.assetLinkage.agentTypeBasedUILinkage.GetSpritesForAgent();
        var atlas = effect.assetLinkage.agentTypeBasedUILinkage.GetAtlasForAgent();

        this.AddStatusIcons(atlas, spriteNames, usedStatusIcons, effectInstanceId, roundsRemaining);
    }
    /// <summary>
    /// Existing indicators are reused by position only when their count equals the sprite count.
    /// Otherwise each sprite gets a newly spawned indicator appended to the instance's list. For
    /// example, the first call with 2 sprites spawns 2, and a later call with the same 2 sprites
    /// reconfigures both with the new rounds.
    /// </summary>
    private void AddStatusIcons(UIAtlas atlas, List<String> sprites, List<StatusIndicator> usedIndicators, int effectInstanceId, int roundsRemaining)
    {
        var count = 0;
        foreach(var spriteName in sprites)
        {
            StatusIndicator indicator;
            if(usedIndicators.Count == sprites.Count)
                indicator = usedIndicators[count];

            else
            {
                indicator = PoolManager.Pools["statusIndicators"].Spawn("AttributeBar_StatusIndicator_Boss", this.statusIndicatorContainer).GetComponent<StatusIndicator>();
                // Sets scale and position right after spawning under the container, so each icon
                // starts from unit scale at the container's origin.
                indicator.transform.localScale = Vector3.one;
                indicator.transform.localPosition = Vector3.zero;

                this.statusIndicators[effectInstanceId].Add(indicator);
            }
            
            indicator.Configure(atlas, spriteName, roundsRemaining);

            count++;
        }
        // The grid is enabled after icons are added here and after they are removed in
        // IsExpiredStatusIcons.
        this.statusIndicatorGrid.enabled = true;
    }
    private bool IsExpiredStatusIcons(int roundsRemaining, int effectInstanceId)
    {
        if (roundsRemaining == 0)
        {
            RemoveStatusIcons(effectInstanceId);
            this.statusIndicatorGrid.enabled = true;
            return true;
        }
        return false;
    }

    private void RemoveStatusIcons(int effectInstanceId)
    {
        // Unknown ids are ignored.
        if (statusIndicators.ContainsKey(effectInstanceId))
        {
            foreach (var indicator in this.statusIndicators[effectInstanceId])
            {
                // Each indicator is returned to the pool under the pool's own transform.
                PoolManager.Pools["statusIndicators"].Despawn(indicator.transform, PoolManager.Pools["statusIndicators"].transform);
            }

            this.statusIndicators.Remove(effectInstanceId);
        }
    }

    public void RemoveAllStatusIcons()
    {
        foreach (var indicatorsList in this.statusIndicators)
        {
            foreach (var indicator in indicatorsList.Value)
            {
                PoolManager.Pools["statusIndicators"].Despawn(indicator.transform, PoolManager.Pools["statusIndicators"].transform);
            }
        }

        // Clearing afterwards keeps the dictionary from holding indicators that were already
        // despawned.
        this.statusIndicators.Clear();
    }

    private void CreateStatusIconsDict(int effectInstanceId)
    {
        if (!this.statusIndicators.ContainsKey(effectInstanceId))
        {
            this.statusIndicators.Add(effectInstanceId, new List<StatusIndicator>());
        }
    }
    /// <summary>
    /// The subtraction builds on the current depth, so calls add up; a depth of 10 becomes 7 after
    /// SetDepths(3) and 4 after a second call.
    /// </summary>
    private void SetDepths(int zPosition)
    {
        for (int i = 0; i < widgets.Length; i++)
        {
            widgets[i].depth -= zPosition;
        }
    }

    #region - Cache -

    /// <summary>
    /// startValue is used only when a new entry is created; an existing entry is returned
    /// unchanged. A new entry starts full (1) for a nonzero start value and empty (0) for zero.
    /// </summary>
    private AgentInfoArmorState GetArmorState(string armorType, int startValue = 0)
    {
        AgentInfoArmorState info;
        if (!armorInfoByType.TryGetValue(armorType, out info))
        {
            info = new AgentInfoArmorState()
            {
                armorType = armorType,
                startValue = startValue,
                currentValue = startValue,
                currentPercent = startValue == 0 ? 0f : 1f,
                enabled = true,
            };

            armorInfoByType.Add(armorType, info);
        }
        return info;
    }
    #endregion

    #region - Bar Updates -

    private bool IsVisibleArmorType(string armorType)
    {
        switch (armorType)
        {
            case GARLETOR_MayhemGameStage.PhysicalArmorSpringName:
            case GARLETOR_MayhemGameStage.AdaptiveArmorSpringName:
                return true;
        }
        return false;
    }

    /// <summary>
    /// The fields are overwritten here because GetArmorState leaves existing entries untouched. For
    /// physical armor, startValue also serves as the number of bar segments.
    /// </summary>
    public void EnableArmor(string armorType, bool enable, int startValue = 0)
    {
        if (!IsVisibleArmorType(armorType))
            return;

        var armorState = GetArmorState(armorType, startValue);
        armorState.startValue = startValue;
        armorState.currentValue = startValue;
        armorState.currentPercent = startValue == 0 ? 0f : 1f;
        armorState.enabled = enable;

        UpdateArmorBarVisibility();
    }

    /// <summary>
    /// The value is stored as currentPercent, so callers pass a fraction; 0.5 draws a half-full
    /// bar. An unseen type is created with start value 0.
    /// </summary>
    public void UpdateArmor(string armorType, float currentValue)
    {
        if (!IsVisibleArmorType(armorType))
            return;

        var armorState = GetArmorState(armorType);
        armorState.currentPercent = currentValue;

        UpdateArmorBarVisibility();
    }

    /// <summary>
    /// With segmentCount 4 and width 200, numberOfSteps is 5 and three dividers are placed at x =
    /// -50, -100 and -150. A count of 0 or 1 shows no dividers.
    /// </summary>
    private void EnableArmorBarSegments(UIProgressBar progressBar, int segmentCount)
    {
        this.progressBarArmorSingle.numberOfSteps = segmentCount > 0 ? segmentCount + 1 : 0;

        // All dividers are hidden first, so a smaller segment count than last time leaves no extra
        // ones visible.
        for (int i = 0; i < armorSegments.Count; i++)
        {
            armorSegments[i].gameObject.SetActive(false);
        }

        // p is the number of dividers, one fewer than the number of segments.
        for (int p = segmentCount - 1, i = 0; i < p; i++)
        {
            if (i < armorSegments.Count)
            {
                armorSegments[i].gameObject.SetActive(true);
            }
            else
            {
                // Create a new sprite
                var newSprite = GameObject.Instantiate(this.progressBarArmorDividerSingle);
                // Parenting to the armor bar puts the localPosition set below in the bar's space.
                newSprite.transform.parent = this.progressBarArmorSingle.transform;
                armorSegments.Add(newSprite);
            }

            armorSegments[i].transform.localScale = this.progressBarArmorDividerSingle.transform.localScale;
            // Each divider copies the template's scale, y and z, and steps left by one segment
            // width per index.
            armorSegments[i].transform.localPosition = new Vector3(
                    -(progressBarArmorWidth / segmentCount * (i + 1)),
                this.progressBarArmorDividerSingle.transform.localPosition.y,
                this.progressBarArmorDividerSingle.transform.localPosition.z);
        }
    }

    private void UpdateArmorBarVisibility()
    {
        AgentInfoArmorState physicalArmor;
        this.armorInfoByType.TryGetValue(GARLETOR_MayhemGameStage.PhysicalArmorSpringName, out physicalArmor);
        
        AgentInfoArmorState adaptiveArmor;
        this.armorInfoByType.TryGetValue(GARLETOR_MayhemGameStage.AdaptiveArmorSpringName, out adaptiveArmor);

        // enable correct bar
        if (physicalArmor != null && physicalArmor.enabled && physicalArmor.currentPercent > 0.0f)
        {
            this.progressBarArmorSingle.gameObject.SetActive(true);
            this.EnableArmorBarSegments(this.progressBarArmorSingle, physicalArmor.startValue);
            SetProgressBarValue(this.progressBarArmorSingle, physicalArmor.currentPercent);
        }
        else if (adaptiveArmor != null && adaptiveArmor.enabled && adaptiveArmor.currentPercent > 0.0f)
        {
            this.progressBarArmorSingle.gameObject.SetActive(true);
            EnableArmorBarSegments(this.progressBarArmorSingle, 0);
            SetProgressBarValue(this.progressBarArmorSingle, adaptiveArmor.currentPercent);
        }
        else
        {
            // Assigned directly rather than through SetProgressBarValue, so hiding the bar does
            // not flash or shake.
            this.progressBarArmorSingle.value = 0;
            this.progressBarArmorSingle.gameObject.SetActive(false);
        }
    }

    #endregion

    #region - Progress Bars -

    /// <summary>
    /// Set the value.  if value is increased, do a positive sprinkle effect (progress bar with alpha).  If value is decreased,
    /// do a negative "rumbling" effect
    /// </summary>
    private void SetProgressBarValue(UIProgressBar progressBar, float value)
    {

        // let the lerp drive the bar when the value increases
        if (progressBar.value < value)
        {
            // On a rise, a lerp component takes over with a 1.0 argument and the method returns
            // without setting the value here; with no lerp the value is assigned below.
            UIProgressBarValueLerp lerp = progressBar.GetComponent<UIProgressBarValueLerp>();
            if (lerp != null)
            {
                lerp.ProgressTo(value, 1.0f);
                return;
            }
        }
        if (progressBar.value > value)
        {
            // On a drop, a colour-over-time component on the bar runs if present, before the shake
            // below.
            UIWidgetColorOverTime cLerp = progressBar.GetComponent<UIWidgetColorOverTime>();
            if (cLerp != null)
            {
                cLerp.Execute(0);
            }
        }

        // is value decreasing?
        if (progressBar.value > value)
        {
            // do shaking since value decreased
            CameraShakeGeneric shaker = this.shakeContainer != null ? this.shakeContainer.GetComponent<CameraShakeGeneric>() : null;
            // The shaker is looked up on shakeContainer each time and skipped when either is
            // missing.
            if (shaker != null)
            {
                shaker.Activate();
            }
        }

        // Reached for drops, equal values, and rises on bars without a lerp component.
        progressBar.value = value;
    }

    #endregion
}

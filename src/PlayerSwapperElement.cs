/*
 * Drives one avatar entry in a player swapper list, bound to a visual agent and its simulation
 * agent. Initialize activates the object, caches its transform, collider and tween, disables the
 * collider, then calls Configure, which fills the character view, cooldown display and health bar
 * from the agent. Clicks either send a tutorial tap event when blocked or pass this element to the
 * stored callback. Deactivate hides the object and clears the initialized flag, so it can be
 * initialized again later.
 */
using UnityEngine;
using System;
using TalviNia.Tags;

public class PlayerSwapperElement : MonoBehaviour
{
    [RagTag("Avatar_Frame")]
    private UISprite frame;
    [RagTag("Avatar_Background")]
    private UISprite background;
    [RagTag("HealthBar_Sprite_Bg")]
    private UIProgressBar healthBar;
    [RagTag("CoolDownLabel")]
    private UILabel cooldownLabel;
    [RagTag("CoolDownBG")]
    private UISprite cooldownBG;
    [RagTag("CharacterView")]
    private CharacterView characterView;

    [HideInInspector]
    public Transform cachedTransform;
    [HideInInspector]
    public GameObject go;
    [HideInInspector]
    public Collider cachedCollider;
    public int agentId;
    [HideInInspector]
    public Lornetro.SimPlayerAgent agent;

    [HideInInspector]
    public Action<PlayerSwapperElement> onClickAction;

    public bool clickBlockedOverride { get; set; }

    public bool IsInitialized { get { return isInitialized; } }
    private bool isInitialized = false;

    private VisualPlayerAgent visualAgent;

    private UITweener disabledTapTween;

    public void Initialize(VisualPlayerAgent vAgent, Action<PlayerSwapperElement> OnClickAction = null)
    {
        gameObject.SetActive(true);

        cachedTransform = gameObject.transform;
        go = gameObject;
        cachedCollider = GetComponentInChildren<Collider>();

        visualAgent = vAgent;
        agent = vAgent.simObject;
        // The id is read from the simulation object, so vAgent and its simObject must be non-null
        // here.
        agentId = vAgent.simObject.GetObjectId();

        if (cachedCollider != null)
            cachedCollider.enabled = false;

        onClickAction = OnClickAction;

        // cooldownBG must be assigned before Initialize, since its tween is fetched here; a
        // missing tween leaves PlayDisabledTapTween doing nothing.
        disabledTapTween = cooldownBG.GetComponent<UITweener>();

        Configure();

        isInitialized = true;
    }

    public void Configure()
    {
        Reset();

        characterView.Configure(new CharacterViewModel(visualAgent.simObject.primaryCharacterDefinition));

        // Only Conjuror agents with a positive cooldown show the remaining count; every other case
        // clears the label and hides its background.
        if (agent.agentType == AgentTypes.Conjuror&&agent.CurrentCoolDown>0)
        {
            cooldownLabel.text = agent.CurrentCoolDown.ToString();
            cooldownBG.enabled = true;
        }
        else
        {
            cooldownLabel.text=string.Empty;
            cooldownBG.enabled = false;
        }

        UpdateHealthBar();
    }

    private void Reset()
    {

    }

    public void OnClick()
    {
        // While the override is set, the tap goes to the tutorial instead of the click callback.
        if (clickBlockedOverride)
        {
            BlackcombTutorialManager tutorialManger = BlackcombServiceLocator.Get<BlackcombTutorialManager>();
            tutorialManger.SendTutorialEvent(TutorialEvents.TAP);
        }
        else
        {
            if (onClickAction != null)
                onClickAction(this);
        }
    }

    public void SetDepth(int depth)
    {

    }

    public void Deactivate()
    {
        if (!isInitialized)
            return;

        Reset();

        go.SetActive(false);
        isInitialized = false; ;
    }

    void UpdateHealthBar()
    {
        if (healthBar == null)
            return;

        if (agent.isPrimaryAgent)
        {
            healthBar.gameObject.SetActive(true);
            // The agent reports health as a percent, so 75 becomes 0.75 for the bar.
            healthBar.value = agent.CurrentHealthPointPercent/100f;
        }
        else if (healthBar != null)
        {
            healthBar.gameObject.SetActive(false);
        }
    }

    public void PlayDisabledTapTween()
    {
        if (disabledTapTween != null)
        {
            // Rewinding first lets repeated taps replay the tween from its start.
            disabledTapTween.ResetToBeginning();
            disabledTapTween.enabled = true;
            disabledTapTween.PlayForward();
        }
    }
}

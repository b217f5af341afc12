/*
 * Shows one agent's health as a filled, colored UITexture. Initialize stores the agent and sets
 * the fill straight to its current health fraction. After that, Update eases the shown fraction
 * toward the live fraction and recolors the bar as the fraction crosses thresholds.
 * UpdateBarColors only picks currentColor, and UpdateFloatingHealthBar is what writes both fill
 * and color to the texture.
 */
using Lornetro;
using GARLETOR;
using UnityEngine;

public class AgentHealthBar : MonoBehaviour
{
    public Color32 highHealthColor = new Color32(146, 255, 0, 255);

    public Color32 midHealthColor = new Color32(241, 255, 0, 255);

    public Color32 lowHealthColor = new Color32(255, 37, 14, 255);

    private Color32 currentColor;

    private SimPlayerAgent agent;

    private UITexture barTexture;

    private float currentHealthPercent;

    /// <summary>
    /// Fraction of the full bar the displayed value may move per second of UI time.
    /// </summary>
    private float slideSpeed = 1f;

    private float midHealthPercent = 0.5f;

    private float lowHealthPercent = 0.25f;

    private void Awake()
    {
        currentColor = highHealthColor;
    }

    public void Initialize(SimPlayerAgent agent)
    {
        this.agent = agent;
        barTexture = base.GetComponent<UITexture>();
        // Clamp01 keeps the fraction in 0..1 even if points exceed maxHP or go negative; for
        // example, 30 of 120 points gives 0.25.
        currentHealthPercent = Mathf.Clamp01((float)agent.CurrentHealthPoints / (float)agent.maxHP);
        UpdateFloatingHealthBar();
        UpdateBarColors();
    }

    private void Update()
    {
        if (agent != null)
        {
            float targetHealthPercent = Mathf.Clamp01((float)agent.CurrentHealthPoints / (float)agent.maxHP);
            if (currentHealthPercent != targetHealthPercent)
            {
                // MoveTowards never overshoots, so the equality test above eventually holds and
                // updates stop. At slideSpeed 1, a drop from 1.0 to 0.25 takes about 0.75 seconds.
                currentHealthPercent = Mathf.MoveTowards(currentHealthPercent, targetHealthPercent, slideSpeed * TimeKeeper.UI.deltaTime);
                UpdateBarColors();
                UpdateFloatingHealthBar();
            }
        }
    }

    public void UpdateHealthBars()
    {
        UpdateFloatingHealthBar();
    }

    private void UpdateFloatingHealthBar()
    {
        if (barTexture != null)
        {
            barTexture.fillAmount = currentHealthPercent;
            barTexture.color = currentColor;
        }
    }

    private void UpdateBarColors()
    {
        // Thresholds are inclusive: 0.25 is low, 0.5 is mid, and 0.51 is high.
        if (currentHealthPercent <= lowHealthPercent)
        {
            currentColor = lowHealthColor;
        }
        else if (currentHealthPercent <= midHealthPercent)
        {
            currentColor = midHealthColor;
        }
        else
        {
            currentColor = highHealthColor;
        }
    }
}

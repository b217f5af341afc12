/// <summary>
/// Per-agent armor bar state: type, start and current values, percent and an enabled flag.
/// </summary>
public class AgentInfoArmorState {
  public string armorType;
  public int startValue;
  public int currentValue;
  public float currentPercent;
  public bool enabled = true;
}

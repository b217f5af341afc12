using UnityEngine;

public class TimeShiftIndicator : MonoBehaviour
{
  private bool disabled;

  public bool Disabled
  {
    get
    {
      return this.disabled;
    }
    set
    {
      this.disabled = value;
      this.gameObject.SetActive(!value);
    }
  }
}

using UnityEngine;

/// <summary>
/// While enabled, moves the object from where it was enabled along a curve over time (a dead
/// character sinking away).
/// </summary>
public class ControlPositionFromCurve : MonoBehaviour
{
    public AnimationCurve curve = new AnimationCurve();
    public Vector3 direction = Vector3.down;
    public float duration = 1f;

    private Vector3 startPosition;
    private float elapsed;

    void OnEnable()
    {
        startPosition = transform.localPosition;
        elapsed = 0f;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        transform.localPosition = startPosition + direction * curve.Evaluate(t);
    }
}

/*
 * Shifts and tilts a transform away from its starting pose using device acceleration. Each frame
 * the acceleration is scaled per axis, added to the accumulated offset and clamped per axis. That
 * offset is eased toward, applied on top of the pose captured in Start, and then decayed toward
 * zero. Because rotationConstraints defaults to zero, only translation responds unless it is
 * changed.
 */
using UnityEngine;

public class MotionSensorTiltShiftImage : MonoBehaviour
{
    private Vector3 originalPosition;

    private Vector3 originalRotation;

    public Vector3 translationConstraints = Vector3.one;

    public Vector3 translationLimits = new Vector3(0.5f, 0.5f, 0.5f);

    public Vector3 rotationConstraints = Vector3.zero;

    public Vector3 rotationLimits = new Vector3(45f, 45f, 45f);

    public float easeInRate = 0.01f;

    public float easeOutRate = 0.01f;

    private Vector3 currentPosition = Vector3.zero;

    private Vector3 currentRotation = Vector3.zero;

    private void Start()
    {
        // Captured once; later frames overwrite position and rotation absolutely, so outside moves
        // of this transform do not persist.
        originalPosition = base.transform.position;
        originalRotation = base.transform.rotation.eulerAngles;
    }

    /// <summary>
    /// Clamps each axis into [-limit, limit] separately, unlike a length clamp. With limits of 0.5,
    /// (0.8, -0.2, 0) becomes (0.5, -0.2, 0).
    /// </summary>
    private Vector3 ClampMagnitude(Vector3 value, Vector3 limits)
    {
        Vector3 result = default(Vector3);
        result.x = Mathf.Clamp(value.x, 0f - limits.x, limits.x);
        result.y = Mathf.Clamp(value.y, 0f - limits.y, limits.y);
        result.z = Mathf.Clamp(value.z, 0f - limits.z, limits.z);
        return result;
    }

    private void Update()
    {
        Vector3 acceleration = Input.acceleration;
        Vector3 translationDelta = Vector3.Scale(acceleration, translationConstraints);
        Vector3 rotationDelta = Vector3.Scale(acceleration, rotationConstraints);
        Vector3 targetPosition = ClampMagnitude(currentPosition + translationDelta, translationLimits);
        Vector3 targetRotation = ClampMagnitude(currentRotation + rotationDelta, rotationLimits);
        // The rates are fractions per frame, not scaled by time: 0.01 moves one percent of the way
        // to the target each frame.
        currentPosition = Vector3.Lerp(currentPosition, targetPosition, easeInRate);
        currentRotation = Vector3.Lerp(currentRotation, targetRotation, easeInRate);
        // Applied before the decay below, so the displayed pose includes this frame's ease-in. The
        // decay then pulls the offset back, and with no further acceleration it fades out.
        base.transform.position = originalPosition + currentPosition;
        base.transform.rotation = Quaternion.Euler(originalRotation + currentRotation);
        currentPosition = Vector3.Lerp(currentPosition, Vector3.zero, easeOutRate);
        currentRotation = Vector3.Lerp(currentRotation, Vector3.zero, easeOutRate);
    }
}

using UnityEngine;

// Class: RotateXYZBehaviour
//
// Spins its object by the given speeds (degrees a second) about X, Y and Z.
//
public class RotateXYZBehaviour : MonoBehaviour
{
    public float Xspeed;
    public float Yspeed;
    public float Zspeed;

    private void Update()
    {
        transform.Rotate(Xspeed * Time.deltaTime, Yspeed * Time.deltaTime, Zspeed * Time.deltaTime);
    }
}

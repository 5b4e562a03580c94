using UnityEngine;

public class PlatformMovement : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Rotates device acceleration 90 degrees about x so the phone's tilt maps onto the floor's
        // axes.
        Vector3 v = Quaternion.Euler(90, 0, 0) * Input.acceleration;
        Debug.DrawRay(Vector3.zero,Input.acceleration);
        Debug.DrawRay(Vector3.zero, v, Color.red);

        Quaternion target = Quaternion.LookRotation(v, Vector3.forward);
        // Moves halfway to the target each frame, smoothing sensor noise at a frame-rate-dependent
        // speed.
        transform.rotation = Quaternion.Slerp(transform.rotation, target, 0.5f);
    }
}

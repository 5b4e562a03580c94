using UnityEngine;

/// <summary>
/// Turns the camera with the mouse while active.
/// </summary>
public class FreeCamMouseLook : MonoBehaviour
{
    public bool active;
    public float sensitivity = 2f;

    void Update()
    {
        if (active)
        {
            transform.Rotate(Vector3.up, Input.GetAxis("Mouse X") * sensitivity, Space.World);
            transform.Rotate(Vector3.right, -Input.GetAxis("Mouse Y") * sensitivity, Space.Self);
        }
    }
}

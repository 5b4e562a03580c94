/*
 * Pulls objects on layer 15 inside this trigger 0.3 units toward its centre on each physics step
 * they stay there.
 */
using UnityEngine;

public class MagnetForce : MonoBehaviour
{
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == 15)
        {
            other.transform.Translate((transform.position - other.transform.position).normalized * 0.3f, Space.World);
        }
    }
}

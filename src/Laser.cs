/*
 * Draws an aiming line from this object along the player's steering direction. The line stops at
 * the first hit within range, reaches out to range on a miss, and collapses to a point when there
 * is no input.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
    private LineRenderer lr;
    private Vector3 direction;
    private float range;

    void Start()
    {
        lr = GetComponent<LineRenderer>();
        // Reaches 52% of the auto-aim range: 10 gives 5.2.
        range = AutoAim.range * 0.52f;
    }

    void FixedUpdate()
    {
        lr.SetPosition(0, transform.position);
        direction = LevelManager.plyrCntrl.forceAxis;
        if (direction != Vector3.zero)
        {
            if (Physics.Raycast(transform.position, direction, out RaycastHit hit, range))
            {
                if (hit.collider) { lr.SetPosition(1, hit.point); }
            }
            else { lr.SetPosition(1, transform.position + direction * range); }
        }
        else { lr.SetPosition(1, transform.position); }
    }
}

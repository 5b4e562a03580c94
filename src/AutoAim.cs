/*
 * Picks an auto-aim target for the player. While an object on layers 11 through 15 stays inside
 * this trigger and lies within autoAimAngle of the player's force axis, it is stored in
 * fixedBubble. The lock is cleared when the target leaves the trigger or falls outside the angle,
 * and after it has been held for 2 seconds. Start publishes the sphere collider's radius as the
 * static range.
 */
using UnityEngine;

public class AutoAim : MonoBehaviour
{
    public LineRenderer lr;
    public float autoAimAngle, fixTimer;
    public static float range;

    private void Start()
    {
        // range is static, so the last AutoAim to start sets it for every reader.
        AutoAim.range = GetComponent<SphereCollider>().radius;
    }

    // Update is called once per frame
    private void Update()
    {
        if (LevelManager.plyrCntrl.fixedBubble)
        {
            // fixTimer only accumulates while a target is held and restarts with each new lock; at
            // 2 seconds the lock is dropped.
            if (fixTimer >= 2f)
            {
                LevelManager.plyrCntrl.fixedBubble = null;
                return;
            }
            else
                fixTimer += Time.deltaTime;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer==13 || other.gameObject.layer==15 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
        {
            // A candidate only replaces the lock when there is none, when it is the locked object
            // itself, or when the locked object has gone inactive.
            if (!LevelManager.plyrCntrl.fixedBubble || LevelManager.plyrCntrl.fixedBubble==other.gameObject || !LevelManager.plyrCntrl.fixedBubble.activeInHierarchy)
            {
                if (Vector3.Angle(LevelManager.plyrCntrl._forceAxis, other.transform.position - transform.position) <= autoAimAngle)
                {
                    if (LevelManager.plyrCntrl.fixedBubble != other.gameObject)
                        fixTimer = 0;
                    LevelManager.plyrCntrl.fixedBubble = other.gameObject;
                }
                else
                {
                    // Because of the check above, an object drifting out of the cone only drops a
                    // lock that is its own or that is empty or inactive.
                    LevelManager.plyrCntrl.fixedBubble = null;
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject == LevelManager.plyrCntrl.fixedBubble)
        {
            LevelManager.plyrCntrl.fixedBubble = null;
        }
    }
}

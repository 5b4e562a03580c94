/*
 * Moving hazard that waits a random time, then travels in a straight line from a random level
 * position toward the world origin while its visual is shown. Once it is 40 or more units from the
 * origin, it hides and rerolls its speed, wait, position and direction. While active, its trigger
 * pushes bodies sideways around its center. When a body leaves, it gets an impact force for
 * draftTime seconds.
 */
using UnityEngine;

public class Cyclone : MonoBehaviour
{
    public float speed;
    public float minSpeed;
    public float maxSpeed;
    [Space]
    public float timerWait;
    public float minTime;
    public float maxTime;
    public float draftTime;
    [Space]
    public float power;
    [Space]
    public GameObject cyclone;

    private Vector3 direction;
    void Start()
    {
        cyclone.SetActive(false);
        speed = Random.Range(minSpeed,maxSpeed);
        timerWait = Random.Range(minTime, maxTime);
        transform.position = LevelManager.lvl.RandomPosition(0);
        // Points from the spawn point to the origin, e.g. a spawn at (30, 0, 0) gives (-1, 0, 0).
        direction = -transform.position.normalized;
    }

    void Update()
    {
        if (!LevelManager.isPaused)
        {
            if(timerWait > 0)
            {
                timerWait -= Time.deltaTime;
                return;
            }

            // The countdown above returns early, so nothing here runs until timerWait reaches
            // zero.
            if(transform.position.magnitude < 40)
            {
                cyclone.SetActive(true);
                // speed is a world distance per frame.
                transform.Translate(direction * speed, Space.World);
            }
            else
            {
                cyclone.SetActive(false);
                speed = Random.Range(minSpeed, maxSpeed);
                timerWait = Random.Range(minTime, maxTime);
                transform.position = LevelManager.lvl.RandomPosition(0);
                direction = -transform.position.normalized;
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!other.isTrigger)
        {
            if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 13 || other.gameObject.layer == 14 || other.gameObject.layer == 9)
            {
                Rigidbody otherBody =other.GetComponent<Rigidbody>();

                // The cross product with down is horizontal and at right angles to the offset,
                // e.g. offset (1, 0, 0) gives (0, 0, -1). Its length equals the horizontal
                // distance, so the push swirls around the center.
                Vector3 force = Vector3.Cross(other.transform.position - transform.position, Vector3.down);
                otherBody.AddForce(force * power, ForceMode.Force);
                // The flag is set for any body on these layers, not only the player.
                PlayerControl.overSpeed = true;
            }            
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.isTrigger)
        {
            // Exit also accepts layer 17, which OnTriggerStay does not push.
            if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 13 || other.gameObject.layer == 14 || other.gameObject.layer == 17 || other.gameObject.layer == 9)
            {
                Rigidbody otherBody = other.GetComponent<Rigidbody>();

                Vector3 force = Vector3.Cross(other.transform.position - transform.position, Vector3.down);
                // Layer 9 gets its force through the player controller's coroutine, started on
                // this cyclone. Other layers run LevelManager.AddImpactForce on their own NpcAI,
                // so that coroutine belongs to the NPC.
                if(other.gameObject.layer == 9)
                {
                    StartCoroutine(LevelManager.plyrCntrl.AddImpactForce(force, power, draftTime));
                }
                else other.GetComponent<NpcAI>().StartCoroutine(LevelManager.AddImpactForce(otherBody, force, power, draftTime));
            }
        }
    }
}

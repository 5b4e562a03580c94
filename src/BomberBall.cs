/*
 * NPC that wanders, then stands still and drops bombs at the player. While the game is neither
 * over nor won, Update keeps it grounded and fills forceAxis from Wander. When timerWander reads
 * zero it starts StopMoving, which freezes the ball after wanderingTime and sets stop. While
 * stopped it drops a pooled bomb every bombRate seconds if attack is set and a ray toward the
 * player first hits layer 9. FixedUpdate applies the force.
 */
using UnityEngine;
using System.Collections;

public class BomberBall : NpcAI
{
    public float wanderingTime, bombRate;
    public GameObject p_bomb;
    private float bombTimer;
    private bool stop;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (PlayerControl.invisible)
        {
            attack = false;
        }
        frozen = false;
    }

    protected override void Start()
    {
        base.Start();
        audioHit = SoundManager.instance.redHit;
    }


    void Update()
    {
        if (falling)
        {
            return;
        }
        //Ball never leaves ground;
        Vector3 temp_pos = transform.position;
        // Height equals scaled radius so the sphere's bottom rests at y = 0; scale 2 with radius
        // 0.5 gives y = 1.
        temp_pos.y = transform.localScale.y * mainCol.radius;
        transform.position = temp_pos;

        //Calculation of direction to player;
        directionToPlayer = player.transform.position - transform.position;

        //If there's no force, most likely if player dies and gameover or win, it gets us that
        forceAxis = Vector3.zero;
        if (!LevelManager.gameOver && !LevelManager.win)
        {
            if (wander)
            {
                Wander();
            }

            // Checked every frame, so each frame that finds timerWander at exactly zero starts
            // another StopMoving and resets stop to false.
            if (timerWander == 0)
            {
                stop = false;
                StartCoroutine(StopMoving());
            }
            if (stop)
            {
                forceAxis = Vector3.zero;
                body.velocity = Vector3.zero;

                // bombTimer starts at 0, so the first bomb can drop once Time.time passes
                // bombRate.
                if (Time.time - bombTimer > bombRate && attack)
                {
                    RaycastHit hit;
                    // The ray reaches 50 units and must hit layer 9 first, so anything in between
                    // blocks the drop. bombTimer only resets after a drop, so a blocked ray tries
                    // again the next frame.
                    if(Physics.Raycast(new Ray(transform.position, LevelManager.player.transform.position - transform.position), out hit, 50f) && hit.collider.gameObject.layer == 9)
                    {
                        // The bomb is taken from the pool and given this ball's damage.
                        ObjectPooler.AskQueue(ObjectPooler.bombQueue, transform.position).GetComponent<BomberBomb>().dmg = damage;
                        bombTimer = Time.time;
                    }
                }
            }
        }

        forceAxis.y = 0f;
        //Normalized forceAxis for AddForce function
        forceAxis = Vector3.ClampMagnitude(forceAxis, 1f);
    }


    private void FixedUpdate()
    {
        if (falling)
        {
            return;
        }
        body.AddForce(forceAxis * power);
        ClampVelocity();
        RotateBall();
    }

    private IEnumerator StopMoving()
    {
        yield return new WaitForSeconds(wanderingTime);
        stop = true;
        forceAxis = Vector3.zero;
        body.velocity = Vector3.zero;
    }

    /// <summary>
    /// When ball dies, play the sound, ball count -1;
    /// </summary>
    public override void DestroyNpc(bool willBeWisp, bool isScore)
    {
        if (!dead)
        {
            base.DestroyNpc(willBeWisp, isScore);
            ObjectPooler.AskQueue(ObjectPooler.hunterDestroyEffQueue, transform.position);
            LevelManager.bomberCount--;
            if (isScore)
            {
                LevelManager.bomberKillCount++;
            }
        }
    }
}

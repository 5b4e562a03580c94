/*
 * An NPC that wanders, then halts and fires at the player through its launcher at most once every
 * shootRate seconds. Update pins its height and plans movement and shooting, while FixedUpdate
 * applies the force. Both skip while it is falling, and planning stops once the level is over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShooterAI : NpcAI
{
    public float wanderingTime;
    public float shootRate;

    public ShooterBallLauncher launcher;

    private float shootTimer;

    private bool stop;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Shooters enabled while the player is invisible do not attack.
        if (PlayerControl.invisible)
            attack = false;

        frozen = false;
    }

    protected override void Start()
    {
        base.Start();
        audioHit = SoundManager.instance.shooterHit;
    }
    private void Update()
    {
        if (falling)
            return;

        #region FIXING Y
        Vector3 fixedVec = transform.position;
        // Resting height is the collider radius times the scale, which keeps the sphere on the
        // ground.
        fixedVec.y = transform.localScale.y * mainCol.radius;
        transform.position = fixedVec;
        #endregion

        directionToPlayer = player.transform.position - transform.position;
        distanceToPlayer = directionToPlayer.magnitude;
        forceAxis = Vector3.zero;

        if (!LevelManager.gameOver && !LevelManager.win)
        {
            if (wander)
                Wander();

            // Once wandering has timed out, StopMoving halts the shooter after wanderingTime
            // seconds.
            if (timerWander == 0)
            {
                stop = false;
                StartCoroutine(StopMoving());
            }

            if (stop)
            {
                forceAxis = Vector3.zero;
                // Velocity is zeroed every frame while stopped, so the shooter stays planted while
                // firing.
                body.velocity = Vector3.zero;

                if (Time.time - shootTimer > shootRate && attack)
                {
                    launcher.Shoot();
                    shootTimer = Time.time;
                }
            }
        }

        forceAxis.y = 0;
        // Flattened and clamped to length one, so power alone sets the top force.
        forceAxis = Vector3.ClampMagnitude(forceAxis, 1);
    }
    private void FixedUpdate()
    {
        if (falling)
            return;

        body.AddForce(forceAxis * power);
        ClampVelocity();

        RotateBall();
    }
    IEnumerator StopMoving()
    {
        yield return new WaitForSeconds(wanderingTime);

        stop = true;

        forceAxis = Vector3.zero;
        body.velocity = Vector3.zero;
    }
    public override void DestroyNpc(bool willBeWisp, bool isScore)
    {
        // The dead check keeps the counters from changing twice for one shooter.
        if (!dead)
        {
            base.DestroyNpc(willBeWisp, isScore);

            ObjectPooler.AskQueue(ObjectPooler.hunterDestroyEffQueue, transform.position);
            LevelManager.shooterCount--;

            if (isScore == true)
                LevelManager.shooterKillCount++;
        }
    }
}

using UnityEngine;

/// <summary>
/// Enemy that flees when escape is set and otherwise attacks when attack is set.
/// </summary>
public class BubbleAI : NpcAI
{
    protected override void OnEnable()
    {
        base.OnEnable();
        // Spawning during invisibility turns escape off for this activation.
        if (PlayerControl.invisible)
        {
            escape = false;
        }
        // OnEnable runs on every activation, so these flags reset each time the ball reappears.
        dontGetCornered = false;
        frozen = false;
    }

    protected override void Start()
    {
        base.Start();
        audioHit = SoundManager.instance.yellowHit;
    }

    void Update()
    {
        if (falling)
        {
            return;
        }
        //Ball never leaves the ground
        Vector3 temp_pos = transform.position;
        temp_pos.y = transform.localScale.y * mainCol.radius;
        transform.position = temp_pos;

        //Calculation of direction to player;
        directionToPlayer = player.transform.position - transform.position;
        distanceToPlayer = directionToPlayer.magnitude;
        
        // Zeroed first, so no force remains after game over or a win.
        forceAxis = Vector3.zero;
        if (!LevelManager.gameOver && !LevelManager.win)
        {
            //If there's no force, most likely if player dies and gameover or win, it gets us that
            if (wander)
            {
                Wander();
            }

            // escape takes priority; attack runs only when escape is false.
            if (escape)
            {
                Escape();
                if (dontGetCornered)
                {
                    DontGetCornered();
                }
            }
            else if (attack)
            {
                Attack();
            }
        }
        //Normalized forceAxis for AddForce function
        forceAxis.y = 0f;
        forceAxis = Vector3.ClampMagnitude(forceAxis, 1f);
    }
    /// <summary>
    /// Forces are adding to ball from here
    /// </summary>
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

    /// <summary>
    /// When ball dies, play the sound, ball count -1;
    /// </summary>
    public override void DestroyNpc(bool willBeWisp, bool isScore)
    {
        // The dead flag stops the counters from dropping twice for one death.
        if (!dead)
        {
            base.DestroyNpc(willBeWisp, isScore);
            // Releases the auto-aim lock if this ball held it.
            if (plyrCntrl.fixedBubble == gameObject)
            {
                plyrCntrl.fixedBubble = null;
            }
            ObjectPooler.AskQueue(ObjectPooler.bubbleExplosionQueue, transform.position);
            LevelManager.bubbleCount--;
            // Kill count rises only for scored deaths; bubbleCount drops either way.
            if (isScore)
            {
                LevelManager.bubbleKillCount++;
            }
        }
    }
}

/*
 * Rolling bomb that chases the player and blows up near them. Update keeps it grounded and aims
 * forceAxis at the player while attack is set, and starts Ignite once the player is within 3 units
 * and visible. Ignite flashes it red faster and faster for 3 seconds before Explode, which hides
 * the bomb, plays the blast, and hurts and pushes a player within 5 units. DieAfterBlast waits for
 * the blast to finish before DestroyNpc, and OnEnable resets the flags for a reused bomb.
 */
using System.Collections;
using UnityEngine;

public class BomberBomb : NpcAI
{
    public Renderer rndrr;
    public ParticleSystem blast, glow;
    public AudioSource blastAudio;
    public float draftTime, expPower;

    [HideInInspector]
    public float dmg;
    private bool exploding;
    private float tempDmg;
    
    protected override void OnEnable()
    {
        base.OnEnable();
        if (PlayerControl.invisible)
        {
            attack = false;
            wander = true;
        }
        frozen = false;
        playerIncoming = false;
        rndrr.enabled = true;
        mainCol.enabled = true;
        exploding = false;
    }

    protected override void Start()
    {
        base.Start();
        tempDmg = dmg;
        maxSpeed = plyrCntrl.maxPlayerSpeed + 2;
        audioHit = SoundManager.instance.redHit;
    }

    void Update()
    {
        //Ball never leaves ground;
        Vector3 temp_pos = transform.position;
        temp_pos.y = transform.localScale.y * mainCol.radius;
        transform.position = temp_pos;

        //Calculation of direction to player;
        directionToPlayer = player.transform.position - transform.position;
        distanceToPlayer = directionToPlayer.magnitude;

        if (!LevelManager.gameOver && !LevelManager.win)
        {
            // exploding latches so Ignite starts only once per life; OnEnable clears it.
            if (distanceToPlayer <= 3f && !exploding && !PlayerControl.invisible)
            {
                exploding = true;
                StartCoroutine(Ignite());
            }

            //If there's no force, most likely if player dies and gameover or win, it gets us that
            forceAxis = Vector3.zero;
            if (attack)
            {
                forceAxis = directionToPlayer;
            }

            if (wander)
            {
                Wander();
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

    private IEnumerator Ignite()
    {
        float getRedTime = 0.5f;
        float timerGetRed = getRedTime;
        StartCoroutine(GetRed());
        // i advances by frame time, so the countdown lasts about 3 seconds.
        for (float i = 0f; i < 3; i += Time.deltaTime)
        {
            if (i >= timerGetRed)
            {
                // Each gap moves 30% of the way toward 0.15 s: 0.5, then 0.395, then 0.3215, so
                // flashes come at 0, 0.5, 0.895 and so on, closer and closer.
                getRedTime = Mathf.Lerp(getRedTime, 0.15f, 0.3f);
                timerGetRed += getRedTime;
                StartCoroutine(GetRed());
            }
            yield return null;
        }
        Explode();
    }

    private IEnumerator GetRed()
    {
        // The color is saved here and restored after roughly 0.1 s of frames.
        Color color = rndrr.material.color;
        rndrr.material.color = Color.red;
        glow.Play();
        for (float i = 0f; i < 0.1f; i += Time.deltaTime)
        {
            yield return null;
        }
        glow.Stop();
        glow.Clear();
        rndrr.material.color = color;
    }

    private void Explode()
    {
        power = 0f;
        blast.Play();
        rndrr.enabled = false;
        mainCol.enabled = false;
        blastAudio.Play();
        if (LevelManager.player.activeInHierarchy)
        {
            // Uses the distance from the last Update. Damage falls linearly from full at 3 units
            // to zero at 5, so at 4 units dmg − 1 × dmg × 0.5 leaves half.
            if (distanceToPlayer > 3f && distanceToPlayer <= 5f)
            {
                dmg -= (distanceToPlayer - 3f) * dmg * 0.5f;
                // Damage is then multiplied by the player's x scale, so a larger player loses
                // more.
                dmg *= LevelManager.player.transform.localScale.x;
                LevelManager.plyrCntrl.DislargePlayer(dmg, directionToPlayer);
                // Push strength is expPower times (1 − 0.2 × distance), so 0.4 at 3 units, 0.2 at
                // 4 and 0 at 5.
                LevelManager.plyrCntrl.StartCoroutine(LevelManager.plyrCntrl.AddImpactForce(directionToPlayer, (distanceToPlayer * -0.2f + 1f) * expPower, draftTime));
            }
            else if (distanceToPlayer <= 3f)
            {
                dmg *= LevelManager.player.transform.localScale.x;
                LevelManager.plyrCntrl.DislargePlayer(dmg, directionToPlayer);
                LevelManager.plyrCntrl.StartCoroutine(LevelManager.plyrCntrl.AddImpactForce(directionToPlayer, (distanceToPlayer * -0.2f + 1f) * expPower, draftTime));
            }
        }

        StartCoroutine(DieAfterBlast());
    }

    private IEnumerator DieAfterBlast()
    {
        // Both the particles and the sound must stop before the bomb is removed.
        while (blast.isPlaying||blastAudio.isPlaying)
        {
            yield return null;
        }
        DestroyNpc(false, false);
    }
}

/*
 * Drives the player ball and treats its size as its health: LevelManager.playerHP is the x scale
 * above minScale, damage shrinks the ball, and kills or lifesteal grow it. Body mass is kept equal
 * to the x scale. Update reads touchpad input each frame, steers it toward an active fixedBubble,
 * and recomputes HP and the shield cap. FixedUpdate turns forceAxis into force, clamps speed and
 * spins the mesh. The collision handlers settle rams in both directions, spike contact and bonus
 * pickups, while static flags carry bonus and upgrade states that other scripts read and set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    public Vector3 rotationAxis;

    public Vector3 lastVelocity;

    private float triggerRadius;

    public TrailRenderer overspeedTrail;

    public Rigidbody body;

    public Transform playerMesh;

    public float rotateFactor;

    public float maxPlayerSpeed;

    /// <summary>
    /// maxScale caps growth in EnlargePlayer; minScale is the size at which playerHP reaches zero.
    /// </summary>
    public float maxScale, minScale;

    public float power;

    public float damage;

    public float spikeDamage;

    public float ramAngle;

    public float playerResistance;

    public float velocity;

    public float shieldQuality;

    public float shieldRegen;

    public static bool isMagnet;

    public static bool invulnerable;

    public static bool invisible;

    public static bool isMassive;

    public static bool blastLaunch;

    public static bool spiked;

    public static bool overSpeed;

    public static bool isShieldOn;

    public static bool isShockPunched;

    public static float shieldHP;

    public static float maxShieldHP;

    public static float bonusTimer;

    public GameObject fixedBubble;

    [HideInInspector]
    public Vector3 forceAxis;

    [HideInInspector]
    public Vector3 _forceAxis;

    public float blastCharge;

    public float blastAmount;

    /// <summary>
    /// Copies of power and maxPlayerSpeed taken after the upgrades in Start, which bonuses use to
    /// restore the base values when they end.
    /// </summary>
    public float tempPower, tempMaxSpeed;

    public float lifestealPercent;

    public float lifestealChance;

    public float dodgeChance;
    public float criticalChance;
    public float criticalFactor;

    public bool _overSpeed;

    private void Start()
    {
        if (GameMaster.Shield)
            isShieldOn = true;

        maxPlayerSpeed += GameMaster.CoreSpeedUpgrade;
        power += GameMaster.EnginePowerUpgrade;
        playerResistance += GameMaster.CoreResistanceUpgrade;

        // Taken after the upgrades are added, so a restore keeps them.
        tempMaxSpeed = maxPlayerSpeed;
        tempPower = power;

        // These flags are static and would otherwise keep values from an earlier scene.
        overSpeed =  blastLaunch = invulnerable = invisible = isMagnet = false;
        LevelManager.playerHP = transform.localScale.x - minScale;

        shieldQuality += GameMaster.ShieldQualityUpgrade;
        shieldRegen += GameMaster.ShieldRegenerationUpgrade;

        // Shield capacity scales with current size; for example HP 2 with shieldQuality 0.5 gives
        // a 1 HP shield. With no shield equipped there is none.
        shieldHP = maxShieldHP = isShieldOn ? LevelManager.playerHP * shieldQuality : 0;

        body.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }
    private void Update()
    {
        if (LevelManager.isPaused)
            return;

        velocity = body.velocity.magnitude;
        lastVelocity = body.velocity;
        // HP follows size every frame: a ball of scale 1.5 with minScale 0.5 has 1 HP.
        LevelManager.playerHP = transform.localScale.x - minScale;

        if (isShieldOn)
        {
            // The cap tracks current HP, so shrinking lowers it; regeneration is per second,
            // scaled by frame time.
            maxShieldHP = LevelManager.playerHP * shieldQuality;

            if (shieldHP < maxShieldHP)
                shieldHP += shieldRegen * Time.deltaTime;
        }

        forceAxis = LevelManager.touchPad.InputDirection;
        // _forceAxis keeps the raw input before any bubble steering.
        _forceAxis = forceAxis;

        // Steering toward the bubble keeps the input strength but replaces its direction.
        if (fixedBubble && fixedBubble.activeInHierarchy)
            forceAxis = (fixedBubble.transform.position - transform.position).normalized * forceAxis.magnitude;

        RepositionY();
        _overSpeed = overSpeed;
    }
    private void FixedUpdate()
    {
        body.AddForce(forceAxis * power, ForceMode.Force);
        // Clamping after the force keeps speed at or below maxPlayerSpeed, which bonuses and the
        // boost change at run time.
        body.velocity = Vector3.ClampMagnitude(body.velocity, maxPlayerSpeed);
        RotateBall();
    }
    void RotateBall()
    {
        // Turning the move direction 90 degrees about up gives the roll axis; with no input, the
        // ball keeps rolling along its velocity.
        if (forceAxis != Vector3.zero)
            rotationAxis = Quaternion.AngleAxis(90, Vector3.up) * forceAxis;
        else
            rotationAxis = Quaternion.AngleAxis(90, Vector3.up) * body.velocity;

        // Degrees per step fall as size grows: rotateFactor 10, scale 2 and speed 4 give 20
        // degrees.
        playerMesh.Rotate(rotationAxis, rotateFactor / transform.localScale.x * body.velocity.magnitude, Space.World);
    }
    void RepositionY()
    {
        Vector3 cachedVector = transform.position;
        // Pins the centre at half the ball's height so it stays on the ground plane.
        cachedVector.y = transform.localScale.y / 2;
        transform.position = cachedVector;
    }
    public void DislargePlayer(float damage, Vector3 hitDirection)
    {
        if (!invulnerable)
        {
            // Resistance is the fraction removed: damage 1 with resistance 0.2 leaves 0.8.
            var resistedDamage = damage * (1f - playerResistance);

            // The popup shows the resisted damage before any shield absorbs it.
            ObjectPooler.AskQueue(ObjectPooler.hitCanvasQueue, transform.position).GetComponent<HitCanvas>().Appear(resistedDamage, hitDirection, Color.red);

            //shield logic
            if (shieldHP > 0)
            {
                // A shield of 0.3 against 0.8 damage is emptied, and the scale shrinks by the
                // remaining 0.5. A hit exactly equal to the shield also takes the else branch.
                if (shieldHP - resistedDamage > 0)
                {
                    shieldHP -= resistedDamage;
                    return;
                }
                else
                {
                    resistedDamage -= shieldHP;
                    shieldHP = 0;
                    transform.localScale -= Vector3.one * resistedDamage;
                    Remass(); //remass and lets call it quits
                    return;
                }
            }

            transform.localScale -= Vector3.one * resistedDamage;
            Remass();
        }
    }
    public void EnlargePlayer(float mass)
    {
        // Only the size before growth is checked, so one gain can pass maxScale by up to its own
        // mass.
        if (transform.localScale.x < maxScale)
        {
            transform.localScale += Vector3.one * mass;
            Remass();
        }
    }
    public void Remass()
    {
        // Keeping mass equal to scale makes larger balls harder to push.
        body.mass = transform.localScale.x;
    }
    /// <summary>
    /// Returns v with its y taken from y, which flattens a contact point to a centre's height.
    /// </summary>
    Vector3 SetYPos(Vector3 v, Vector3 y)
    {
        Vector3 cachedVector = v;
        cachedVector.y = y.y;

        return cachedVector;
    }
    private void OnCollisionEnter(Collision collision)
    {
        // Shake strength is five percent of the impulse, so an impulse of 10 gives 0.5.
        if (overSpeed)
            if (collision.impulse.magnitude >= 2f)
            {
                blastLaunch = true;
                StartCoroutine(LevelManager.camCntrl.Shake(collision.impulse.magnitude * 0.05f));
            }

        // Layers 11, 12 and 14 are NPCs. Only layer 12 can ram the player, but all three can be
        // rammed.
        if (collision.gameObject.layer == 11 || collision.gameObject.layer == 12 || collision.gameObject.layer == 14) //when touch to npc
        {
            NpcAI npc = collision.gameObject.GetComponent<NpcAI>();

            //Normal collision (hit)
            if (collision.gameObject.layer == 12 && (!npc.cantTouch))
            {
                // The contact vector runs from the NPC centre to the contact point in its
                // horizontal plane. If it lies within the NPC's ram cone around its last velocity,
                // the NPC struck the player head on.
                Vector3 properColPoint = SetYPos(collision.contacts[0].point, npc.gameObject.transform.position);
                Vector3 contactVector = properColPoint - npc.gameObject.transform.position;

                if (Vector3.Angle(contactVector, npc.lastVelocity) <= (ramAngle - GreaseOil.npcRamAngleDecrease) /*Avoiding huge accelerations behind wall and triggering all of its features*/)
                {
                    // For example, damage plus spike of 0.1 at speed 5 and scale 1 gives 0.5.
                    float actualDamage = (npc.damage + npc.spikeDamage) * npc.lastVelocity.magnitude * npc.transform.localScale.x;
                    if (Random.value < dodgeChance)
                    {
                        if (!invulnerable)
                            ObjectPooler.AskQueue(ObjectPooler.hitCanvasQueue, transform.position).GetComponent<HitCanvas>().Appear("DODGE!", contactVector, Color.yellow);
                    }
                    else
                    {
                        ObjectPooler.AskQueue(ObjectPooler.damageInEffectQueue, collision.contacts[0].point);

                        // Any damage of 0.25 or more reaches the 2500 cap.
                        var impactPower = Mathf.Clamp(actualDamage * 10000, 0, 2500);

                        StartCoroutine(AddImpactForce(contactVector, impactPower, 0.5f));

                        DislargePlayer(actualDamage, contactVector);
                    }
                }
            }

            // OnContact runs for every NPC layer, even when cantTouch is set.
            npc.OnContact(true, true);

            if (npc.cantTouch == false)
            {
                SoundManager.instance.PlaySound(npc.audioHit, transform.position, collision.impulse.magnitude, npc.gameObject.transform.localScale.x, 1); //sound control

                // Each spiked hit while the saw is inactive adds one blast charge.
                if (spiked && !Spikes.saw.activeInHierarchy)
                    blastCharge++; //Actual work of kill blast

                Vector3 properColPoint = SetYPos(collision.contacts[0].point, transform.position);
                Vector3 contactVector = properColPoint - transform.position;

                if (Vector3.Angle(contactVector, lastVelocity) <= ramAngle) //hit happened by rameegel
                {
                    float actualDamage = (damage + spikeDamage) * lastVelocity.magnitude * transform.localScale.x; //damage enemy took

                    //critical
                    bool critical;
                    // The critical multiplier applies first, so lifesteal draws on the boosted
                    // damage: 0.5 doubled to 1 with lifestealPercent 0.1 grows the player by 0.1.
                    if (Random.value < criticalChance)
                    {
                        actualDamage *= criticalFactor;
                        critical = true;
                    }
                    else
                        critical = false;

                    //lifesteal
                    bool lifesteal;
                    if (Random.value < lifestealChance)
                    {
                        EnlargePlayer(actualDamage * lifestealPercent);
                        lifesteal = true;
                    }
                    else
                        lifesteal = false;

                    ObjectPooler.AskQueue(ObjectPooler.damageOutEffectQueue, collision.contacts[0].point);

                    // While a shock punch is active, the player's own knockback on the NPC is
                    // skipped.
                    if (npc.isActiveAndEnabled && !isShockPunched)
                    {
                        var impactPower = Mathf.Clamp(actualDamage * 10000, 0, 2500);
                        npc.StartCoroutine(LevelManager.AddImpactForce(npc.body, contactVector, impactPower, 0.5f));
                    }

                    // Dislarge returning true marks a kill, which hands the NPC's mass and coins
                    // to the player.
                    if (npc.Dislarge(actualDamage, false, true, lifesteal, critical))
                    {
                        EnlargePlayer(npc.mass);
                        LevelManager.coin += npc.coinGain;
                    }

                }
                else
                {
                    // A glancing contact still deals flat spike damage when the player is spiked.
                    if (spiked && (npc.Dislarge(spikeDamage, false, true)))
                    {
                        EnlargePlayer(npc.mass);
                        LevelManager.coin += npc.coinGain;
                    }
                }
            }

        }
        else if (collision.gameObject.layer == 8) //when touch to wall
            SoundManager.instance.PlaySound(SoundManager.instance.playerHitWall, transform.position, collision.impulse.magnitude, 1, 1);

        else if (collision.gameObject.layer == 13) //Bonus
        {
            SoundManager.instance.PlaySound(SoundManager.instance.bonusHit, transform.position, 1, 1, 0);
            NpcAI npc = collision.gameObject.GetComponent<NpcAI>();
            // The effect coroutine runs on the player, so it keeps going after the bonus NPC is
            // destroyed on the next line.
            StartCoroutine(collision.gameObject.GetComponent<BonusBehaviour>().Effect());

            npc.DestroyNpc(false, false);
        }
    }
    private void OnCollisionStay(Collision collision)
    {
        // Runs on every physics step of contact, so spike damage here is dealt per step rather
        // than per hit.
        NpcAI npc = collision.gameObject.GetComponent<NpcAI>();

        if (npc) //It also covers shooter's shot
        {
            npc.OnContact(false, true);

            if (npc.spikeDamaged == false && npc.cantTouch == false)
            {
                if (spiked)
                {
                    SoundManager.instance.PlaySound(SoundManager.instance.metalRubbing, transform.position, 1, 1, 1);

                    ObjectPooler.AskQueue(ObjectPooler.damageOutEffectQueue, collision.contacts[0].point);

                    // Player spikes scale with the player's size, and an NPC already marked
                    // spikeDamaged is skipped.
                    if (npc.Dislarge(spikeDamage * transform.localScale.x, false, true))
                    {
                        EnlargePlayer(npc.mass);
                        LevelManager.coin += npc.coinGain;
                    }
                }
            }
            if (npc.spiked && npc.cantTouch == false)
            {
                SoundManager.instance.PlaySound(SoundManager.instance.metalRubbing, transform.position, 1, 1, 1);

                ObjectPooler.AskQueue(ObjectPooler.damageInEffectQueue, collision.contacts[0].point);

                Vector3 properColPoint = SetYPos(collision.contacts[0].point, npc.gameObject.transform.position);
                Vector3 contactVector = properColPoint - npc.gameObject.transform.position;

                DislargePlayer(npc.spikeDamage * npc.gameObject.transform.localScale.x, contactVector);
            }
        }
    }
    /// <summary>
    /// ForceMode.Acceleration ignores mass. The push decays ten percent per frame (2500, then 2250,
    /// then 2025) until draftTime seconds pass, and overSpeed stays set only until the first frame
    /// yields.
    /// </summary>
    public IEnumerator AddImpactForce(Vector3 dir, float _power, float draftTime)
    {
        overSpeed = true;

        var timer = Time.time;
        while (Time.time - timer < draftTime)
        {
            body.AddForce(dir * _power, ForceMode.Acceleration);
            _power = Mathf.Lerp(_power, 0, 0.1f);

            yield return null;
            overSpeed = false;
        }
    }
    private void OnDestroy()
    {
        // Static flags outlive this object, so without this a new scene would start with the old
        // states.
        isShockPunched = isShieldOn = overSpeed = spiked = blastLaunch = isMassive = invisible = invulnerable = isMagnet = false;
    }

}

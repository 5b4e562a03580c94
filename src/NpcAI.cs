/*
 * Runs an enemy ball's stats, steering and death. Awake snapshots the inspector stats so
 * ResetFields can restore them when a pooled object is reused. The protected steering helpers each
 * add to or overwrite forceAxis, and nothing in this class applies that vector to the body.
 * Dislarge shrinks the ball by damage and, once it would reach minScale or below, hands off to
 * DestroyNpc, which scores, deactivates, resets and may spawn a wisp. While enabled, the ball
 * listens to the invisibility and scale bonus events, which switch its escape, attack and wander
 * flags.
 */
using UnityEngine;

public class NpcAI : MonoBehaviour
{
    public float power;
    public float mass;
    public float damage;
    public float spikeDamage;
    public float resistance;
    public float wanderTime;
    public float maxSpeed;
    public float minScale;
    public float incomingAngle;
    public float attackRadius;
    public float distanceToPlayer;
    public float coinGain;
    public int score;

    public bool escape;
    public bool attack;
    public bool wander;
    public bool spiked;

    public Rigidbody body;
    public SphereCollider mainCol;

    public GameObject npcMesh;
    public TrailRenderer trace;

    [HideInInspector] public AudioClip audioHit;
    [HideInInspector] public Vector3 forceAxis;
    [HideInInspector] public Vector3 lastVelocity;
    [HideInInspector] public Vector3 directionToPlayer;

    public bool bubble;
    public bool redHunter;
    public bool shooter;
    public bool spikeHunter;
    public bool bomber;
    public bool hydra;
    public bool bonus;
    public bool bomb;
    public bool _aid;

    public bool dontGetCornered;
    public bool frozen;
    public bool playerIncoming;
    public bool cantTouch;
    public bool spikeDamaged;
    public bool getPosition;
    public bool falling;
    public bool dead;

    protected GameObject player;
    protected float timerWander;
    protected float timerContact;
    protected float timerSpikeDamaged;
    protected Rigidbody playerBody;
    protected Vector3 forceWander;
    protected Vector3 forceEscape;
    protected Vector3 rotationAxis;
    protected PlayerControl plyrCntrl;

    protected Vector3 firstScale;
    
    public float firstDamage;
    public float firstPower;
    public float firstMaxSpeed;
    public float firstResistance;
    public float firstCoinGain;
    public float firstMass;
    public float firstShootSpeed;
    public float firstMinScale;
    public int firstScore;

    private void Awake()
    {
        SetTempFields();
    }

    /// <summary>
    /// OnEnable runs on every activation from the pool, unlike Start, so per-life state such as
    /// dead is reset here, and the event subscriptions are paired with the unsubscriptions in
    /// OnDisable.
    /// </summary>
    protected virtual void OnEnable()
    {
        // A ball activated at height 18 or above gets a fall-down effect parented to it, rotated
        // -90 degrees around the ball's right axis.
        if(transform.position.y >= 18f){
            ObjectPooler.AskQueue(ObjectPooler.fallDownEffQueue, transform.position, Quaternion.AngleAxis(-90f, transform.right),transform);
        }
        dead = false;

        InvisibilityBonus.OnInvisibility += OnInvisibility;
        InvisibilityBonus.OnOutInvisibility += OnOutInvisibility;
        ScaleBonus.OnScaleBonus += OnScaleBonus;
        ScaleBonus.OnReverseScaleBonus += OnReverseScaleBonus;
    }

    /// <summary>
    /// Start runs once per component, not on each pooled reuse, so these cached references and the
    /// wander timer are set only for the first life.
    /// </summary>
    protected virtual void Start()
    {
        player = LevelManager.player;
        plyrCntrl = LevelManager.plyrCntrl;
        playerBody = plyrCntrl.body;

        // Starting the timer half a second short of wanderTime makes Wander pick its first random
        // direction after about 0.5 s of calls; until then forceWander is zero.
        timerWander = wanderTime - 0.5f;
        forceAxis = Vector3.zero;

        body.collisionDetectionMode = CollisionDetectionMode.Continuous;
    }

    /// <summary>
    /// Awake calls this so the snapshot holds the inspector values before anything scales them; for
    /// shooters it also records the start speed of the child launcher's particle system.
    /// </summary>
    public void SetTempFields()
    {
        firstScale = transform.localScale;
        firstDamage = damage;
        firstPower = power;
        firstMaxSpeed = maxSpeed;
        firstResistance = resistance;
        firstCoinGain = coinGain;
        firstScore = score;
        firstMass = mass;
        firstMinScale = minScale;

        if (shooter)
        {
            firstShootSpeed = gameObject.GetComponentInChildren<ShooterBallLauncher>().shotLauncher.main.startSpeed.constant;
        }
    }

    public void ResetFields()
    {
        transform.localScale = firstScale;
        damage = firstDamage;
        power = firstPower;
        maxSpeed = firstMaxSpeed;
        resistance = firstResistance;
        coinGain = firstCoinGain;
        score = firstScore;
        mass = firstMass;

        body.velocity = Vector3.zero;
    }

    /// <summary>
    /// Each flag passed as true runs its own 0.5 s window. For example, contact at t=10 clears
    /// cantTouch and restarts the timer, contact at 10.3 sets it, and contact at 10.6 clears it
    /// again. A flag passed as false is left untouched.
    /// </summary>
    public void OnContact(bool setCantTouch, bool setSpikeDamaged)
    {
        if (setCantTouch)
        {
            if (Time.time - timerContact > 0.5f)
            {
                cantTouch = false;
                timerContact = Time.time;
            }
            else
            {
                cantTouch = setCantTouch;
            }
        }
        if (setSpikeDamaged)
        {
            if (Time.time - timerSpikeDamaged > 0.5f)
            {
                spikeDamaged = false;
                timerSpikeDamaged = Time.time;
            }
            else
            {
                spikeDamaged = setSpikeDamaged;
            }
        }
    }

    protected void RotateBall()
    {
        if (forceAxis != Vector3.zero)
        {
            // Turning the push or velocity direction 90 degrees around up gives the axis that a
            // ball rolling that way spins around.
            rotationAxis = Quaternion.AngleAxis(90, Vector3.up) * forceAxis;
        }
        else
        {
            rotationAxis = Quaternion.AngleAxis(90, Vector3.up) * body.velocity;
        }
        // Spin is 1.5 * speed / scale degrees per call, so smaller balls spin faster; speed 4 at
        // scale 2 turns 3 degrees.
        npcMesh.transform.Rotate(rotationAxis, 1.5f * (1 / transform.localScale.x) * body.velocity.magnitude, Space.World);
    }
    protected void Escape()
    {
        forceEscape = -Vector3.Normalize(directionToPlayer);
        // The push fades linearly with distance: 1 at distance 0, 0.5 at 3.5, and 0 at 7 or more.
        float mul = 1 - Mathf.Clamp(distanceToPlayer, 0f, 7f) * (1 / 7f);

        forceAxis += forceEscape * mul;
    }
    protected void Wander()
    {
        if (timerWander < wanderTime)
        {
            timerWander += Time.deltaTime;
        }
        else
        {
            Vector2 vc = Random.insideUnitCircle;

            forceWander.x = vc.x;
            forceWander.z = vc.y;
            // Only x and z come from the random circle; y takes the ball's current height.
            forceWander.y = transform.position.y;
            timerWander = 0;
        }
        // Half the current wander direction is added on every call, not only when a new direction
        // is picked.
        forceAxis += forceWander * 0.5f;
    }

    protected bool PlayerIncoming()
    {
        // Escape treats -directionToPlayer as pointing away from the player, so this checks
        // whether the player's velocity points at the ball within incomingAngle degrees.
        if (Vector3.Angle(playerBody.velocity, -directionToPlayer) < incomingAngle)
        {
            playerIncoming = true;
            return true;
        }
        playerIncoming = false;
        return false;
    }
    protected void Block()
    {
        if (playerIncoming)
        {
            // When the player is coming in, the player's velocity is capped at the distance to the
            // player; speed 10 at distance 3 adds a 3-long vector.
            forceAxis += directionToPlayer + Vector3.ClampMagnitude(playerBody.velocity, distanceToPlayer);
        }
        else
        {
            forceAxis += directionToPlayer + playerBody.velocity;
        }
    }
    protected void Attack()
    {
        forceAxis += directionToPlayer;
    }
    protected void DontGetCornered()
    {
        // Applies only outside LevelManager.radius, measured from the world origin.
        if (transform.position.magnitude > LevelManager.radius)
        {
            Vector3 dir;
            // Which side of the ball the player is on, around the up axis, chooses the turn
            // direction. Rotating the outward position vector by 120 degrees points the push back
            // inward and off to one side.
            if (Mathf.Sign(Vector3.SignedAngle(transform.position, player.transform.position, Vector3.up)) >= 0)
            {
                dir = Quaternion.AngleAxis(-120f, Vector3.up) * transform.position;
            }
            else
            {
                dir = Quaternion.AngleAxis(120f, Vector3.up) * transform.position;
            }
            // This overwrites forceAxis, discarding anything added before, so it only takes effect
            // when called after the other steering steps.
            forceAxis = dir;
        }
    }

    protected void ClampVelocity()
    {
        body.velocity = Vector3.ClampMagnitude(body.velocity, maxSpeed);
    }
    public virtual void DestroyNpc(bool willBeWisp, bool isScore)
    {
        if(!bonus && !_aid)
        {
            // Bonus and aid balls are skipped, and only these have their trail left emitting.
            trace.emitting = false;
        }

        dead = true;
        if (isScore)
        {
            // A score of 10 with comboFactor 2 adds 10 + 2*10 = 30, and a ball that leaves no wisp
            // adds 25 more.
            LevelManager.canvas.Score(score + (LevelManager.comboFactor * score));
            if (!willBeWisp)
            {
                LevelManager.canvas.Score(25);
            }
            LevelManager.lvl.ComboStart(score);
        }
        // Deactivating fires OnDisable, which drops the bonus event subscriptions, before the
        // stats are reset.
        gameObject.SetActive(false);

        ResetFields();
        if (willBeWisp)
        {
            var wisp = ObjectPooler.AskLimitedQueue(ObjectPooler.wispQueue, new Vector3(transform.position.x, 0.25f, transform.position.z)).GetComponent<Wisp>();
           
            // ResetFields has already run, so the wisp's size and coinGain come from the snapshot;
            // a mass of 0.02 gives a wisp scale of 1.
            wisp.transform.localScale = Vector3.one * mass * 50;
            wisp.coinGain = coinGain;
        }
        if (frozen)
        {
            ObjectPooler.AskQueue(ObjectPooler.frozenDestroyEffectQueue, transform.position);
        }
        
    }
    public bool Dislarge(float damage, bool willBeWisp, bool isScore, bool isLifesteal, bool isCritical)
    {
        // Shrink is uniform and cut by resistance: damage 0.5 with resistance 0.2 removes 0.4 from
        // each axis.
        Vector3 decreaseSize = Vector3.one * damage * (1f - resistance);

        Color textColor = Color.green;
        if (isLifesteal)
        {
            textColor = Color.cyan;
        }
        // Critical is checked last, so a hit that is both lifesteal and critical shows white.
        if (isCritical)
        {
            textColor = Color.white;
        }
        ObjectPooler.AskQueue(ObjectPooler.hitCanvasQueue, transform.position).GetComponent<HitCanvas>().Appear(damage * (1f - resistance), -directionToPlayer, textColor);
 
        // Only the x scale is compared. Scale 1 minus 0.4 leaves 0.6, which survives minScale 0.5
        // and returns false; reaching minScale or below destroys the ball and returns true.
        if ((transform.localScale - decreaseSize).x > minScale)
        {
            transform.localScale = transform.localScale - decreaseSize;
            return false;
        }
        else
        {
            DestroyNpc(willBeWisp, isScore);
            return true;
        }
    }

    /// <summary>
    /// Same shrink-or-destroy rule as above, always with green hit text.
    /// </summary>
    public bool Dislarge(float damage, bool willBeWisp, bool isScore)
    {
        Vector3 decreaseSize = Vector3.one * damage * (1f - resistance);

        Color textColor = Color.green;
        ObjectPooler.AskQueue(ObjectPooler.hitCanvasQueue, transform.position).GetComponent<HitCanvas>().Appear(damage * (1f - resistance), -directionToPlayer, textColor);
        if ((transform.localScale - decreaseSize).x > minScale)
        {
            transform.localScale = transform.localScale - decreaseSize;
            return false;
        }
        else
        {
            DestroyNpc(willBeWisp, isScore);
            return true;
        }
    }

    void OnInvisibility()
    {
        // The else-if chain means only the first matching type flag is handled; during
        // invisibility bubbles stop escaping, hunter types wander instead of attacking, and
        // shooters and bombers stop attacking.
        if (bubble)
        {
            escape = false;
        }
        else if(redHunter || spikeHunter || hydra || bomb)
        {
            attack = false;
            wander = true;
        }
        else if(shooter || bomber)
        {
            attack = false;
        }
    }

    /// <summary>
    /// Sets the flags to fixed values rather than restoring the ones held before invisibility
    /// began.
    /// </summary>
    void OnOutInvisibility()
    {
        if (bubble)
        {
            escape = true;
        }
        else if (redHunter || spikeHunter || hydra || bomb)
        {
            attack = true;
            wander = false;
        }
        else if (shooter || bomber)
        {
            attack = true;
        }
    }

    void OnScaleBonus()
    {
        // During the scale bonus these hunter types stop attacking and flee while wandering; the
        // reverse event sets them back.
        if (spikeHunter || redHunter || hydra)
        {
            attack = false;
            escape = true;
            wander = true;
        }
    }

    void OnReverseScaleBonus()
    {
        if (spikeHunter || redHunter || hydra)
        {
            attack = true;
            escape = false;
            wander = false;
        }
    }

    private void OnDisable()
    {
        InvisibilityBonus.OnInvisibility -= OnInvisibility;
        InvisibilityBonus.OnOutInvisibility -= OnOutInvisibility;
        ScaleBonus.OnScaleBonus -= OnScaleBonus;
        ScaleBonus.OnReverseScaleBonus -= OnReverseScaleBonus;
    }
}

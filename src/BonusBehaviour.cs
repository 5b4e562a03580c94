/*
 * Abstract base for bonus pickups that roam after spawning. Update keeps the ball grounded and
 * fills forceAxis from Wander, FixedUpdate applies it, and subclasses supply the effect itself as
 * the Effect coroutine. DestroyNpc lowers the level's bonus count when the bonus flag is set, then
 * destroys the object.
 */
using System.Collections;
using UnityEngine;

public abstract class BonusBehaviour : NpcAI
{
    protected CanvasScript cnvs;
    public GameObject bonusLogo, bonusParticleEffect;
    public float duration;
    
    public abstract IEnumerator Effect();

    protected override void Start()
    {
        base.Start();
        // Duration grows by the shared factor; 10 s with a factor of 0.5 becomes 15 s.
        duration += duration * BonusBoy.bonusTimeFactor;
        cnvs = LevelManager.canvas;
        audioHit = SoundManager.instance.bonusHit;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected void Update()
    {
        if (falling)
        {
            return;
        }
        //Ball never leaves ground
        Vector3 temp_pos = transform.position;
        temp_pos.y = transform.localScale.y * mainCol.radius;
        transform.position = temp_pos;

        //Bonus wander after spawn
        forceAxis = Vector3.zero;
        if (wander)
        {
            Wander();
        }
        forceAxis.y = 0f;
        // Clamping keeps the applied force at most power.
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

    public override void DestroyNpc(bool willBeWisp, bool isScore)
    {
        base.DestroyNpc(willBeWisp, isScore);
        if (bonus)
        {
            LevelManager.bonusCount--;
        }
        Destroy(gameObject);
    }
}

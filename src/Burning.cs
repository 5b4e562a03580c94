/*
 * Damage over time on an NPC. Effect starts or refreshes the burn, and Update then calls Dislarge
 * on the parent NpcAI once per second until effectTime has passed since the last refresh. Start
 * adds the GameMaster upgrades to damage and duration, and disabling ends the burn.
 */
using UnityEngine;

public class Burning : MonoBehaviour
{
    ParticleSystem burningParticle;
    public float damage;
    public float effectTime;
    private NpcAI npc;
    private float timer, tickTimer;
    private bool burned;

    private void Awake()
    {
        npc = GetComponentInParent<NpcAI>();
        burningParticle = GetComponent<ParticleSystem>();
    }

    private void Start()
    {
        damage += GameMaster.FireDamageUpgrade;
        effectTime += GameMaster.BurnTimeUpgrade;
        timer = Time.time;
        // tickTimer starts one second behind, so the first damage tick happens immediately.
        tickTimer = Time.time - 1f;
        Effect();
    }

    public void Effect()
    {
        if (!burned)
        {
            // blastCharge rises only when a burn starts, not on each refresh.
            LevelManager.plyrCntrl.blastCharge++;
            burned = true;
            burningParticle.gameObject.SetActive(true);
        }
        // Reapplying fire restarts the full effectTime window but leaves the tick timer alone.
        timer = Time.time;
    }

    private void Update()
    {
        if (!LevelManager.isPaused && burned)
        {
            if (Time.time - timer < effectTime)
            {
                if (Time.time - tickTimer > 1f)
                {
                    npc.Dislarge(damage,true,true);
                    tickTimer = Time.time;
                }
            }
            else
            {
                burned = false;
                burningParticle.gameObject.SetActive(false);
            }
        }
    }

    private void OnDisable()
    {
        burned = false;
        burningParticle.gameObject.SetActive(false);
    }
}

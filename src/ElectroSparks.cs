/*
 * Electric area around its owner that marks enemies with an ElectroCharge. Entering starts the
 * charge building. Staying fires a spark particle at the target on each physics step and adds to
 * the player's blast charge. Leaving lets the charge decay. Start applies upgrades to damage and
 * charge time before any charge is created.
 */
using UnityEngine;

public class ElectroSparks : MonoBehaviour
{
    public ParticleSystem sparkLauncher;
    public GameObject electroCharge;
    public float chargeTime;
    public float damage;
    public static float electricalDamage;
    void Start()
    {
        // New charges are given the upgraded damage.
        electricalDamage = damage + GameMaster.ElectroDamageUpgrade;
        chargeTime -= GameMaster.ElectroChargeTimeUpgrade;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
        {
            ElectroCharge charge = other.GetComponent<ElectroCharge>();
            if (charge == null)
            {
                charge = other.gameObject.AddComponent<ElectroCharge>();
                // The effect is created as a child of the target, and its particle system and
                // audio sources are handed to the new component before that component's Start
                // runs.
                GameObject chargeEffect = Instantiate(electroCharge, other.transform);
                charge.particleLauncher = chargeEffect.GetComponent<ParticleSystem>();
                charge.audioSrcs = chargeEffect.GetComponents<AudioSource>();
                charge.chargeTime = chargeTime;
                charge.damage = electricalDamage;
                charge.triggered = true;
                charge.timer = 0;
            }
            // This runs for new charges too, and re-arms an existing charge that was decaying.
            charge.triggered = true;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
        {
            EmitSparkToPosition(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // There is no layer check here, so any collider with an ElectroCharge stops charging when
        // it leaves.
        ElectroCharge charge = other.GetComponent<ElectroCharge>();
        if (charge)
        {
            charge.triggered = false;
            charge.timer = 0f;
        }

    }

    public void EmitSparkToPosition(GameObject target)
    {
        var dist = target.GetComponent<NpcAI>().distanceToPlayer;
        var main = sparkLauncher.main;
        // The start speed equals the distance, so a spark covers it in about one second.
        main.startSpeed = dist;
        transform.LookAt(target.transform);
        sparkLauncher.Emit(1);
        // In a physics callback Time.deltaTime is the fixed step, so each enemy in range adds
        // about one charge per second.
        LevelManager.plyrCntrl.blastCharge += Time.deltaTime;
    }
}

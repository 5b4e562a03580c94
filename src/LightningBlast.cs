/*
 * Chains an electric blast between nearby objects on layers 11, 12 or 14 once the player's blast
 * charge is full and the launch key or flag fires. Start folds the upgrades into the charge
 * threshold, the hop count and the shared static damage. On launch the trigger collider is
 * enabled. OnTriggerStay picks a target, and Update beams to it for half a second, jumps there,
 * damages the object it left, and repeats until no target remains or the hop limit is reached. A
 * 0.25 second pause follows, then the blast resets onto the player.
 */
using UnityEngine;

public class LightningBlast : MonoBehaviour
{
    public ParticleSystem lightningLauncher;
    public ParticleSystem blastShineEff;
    public SphereCollider coll;
    public AudioSource audioSrc;
    public AudioClip[] clips;
    public float jumpAmount;
    public float damage;
    public float chargeAtAmount;
    public GameObject target;
    public GameObject oldGO;
    public float timer;
    public float count;
    /// <summary>
    /// Static, so every instance shares it; whichever instance runs Start last sets the damage that
    /// all of them deal.
    /// </summary>
    public static float lightningDamage;

    /// <summary>
    /// True while the blast may pick a new target. It is cleared when OnTriggerStay locks one, and
    /// set again after each hop or when the target leaves the trigger.
    /// </summary>
    private bool notLaunched;
    private bool launch;
    public float factor;
    // Start is called before the first frame update
    void Start()
    {
        launch = false;
        notLaunched = true;
        chargeAtAmount -= GameMaster.ElectroBlastChargeAmountUpgrade;
        // The upgraded threshold is copied to the player control, whose blastCharge is what the
        // checks in Update compare against.
        LevelManager.plyrCntrl.blastAmount = chargeAtAmount;
        jumpAmount += GameMaster.LightningJumpUpgrade;
        lightningDamage = damage + GameMaster.ElectroDamageUpgrade;
        // oldGO is the object the next beam starts from. It begins as the parent, which the
        // hop-count check keeps from being damaged.
        oldGO = transform.parent.gameObject;
    }
    // Update is called once per frame
    void Update()
    {
        if (!LevelManager.isPaused)
        {
            if (LevelManager.plyrCntrl.blastCharge >= chargeAtAmount)
            {
                blastShineEff.Play();
            }
            if ((Input.GetKeyDown(KeyCode.LeftShift) || PlayerControl.blastLaunch) && LevelManager.plyrCntrl.blastCharge >= chargeAtAmount)
            {
                blastShineEff.Stop();
                launch = true;
                coll.enabled = true;
                timer = Time.time;
                LevelManager.plyrCntrl.blastCharge = 0;
                ObjectPooler.AskQueue(ObjectPooler.glowQueue, transform.position);
                PlayerControl.blastLaunch = false;
            }
            else if (Input.GetKeyDown(KeyCode.LeftShift) || PlayerControl.blastLaunch)
            {
                PlayerControl.blastLaunch = false;
            }
            if (launch)
            {
                if (target != null && target != transform.parent.gameObject && count < jumpAmount)
                {
                    // For half a second after each hop the beam is drawn from the previous object,
                    // and the blast stays pinned there.
                    if (Time.time - timer <= 0.5f)
                    {
                        EmitLightningToPosition(target);
                        transform.position = oldGO.transform.position;
                    }
                    else
                    {
                        timer = Time.time;
                        ObjectPooler.AskQueue(ObjectPooler.glowQueue, transform.position);
                        // On the first hop oldGO is still the parent, so damage starts on the
                        // second hop and hits the object being left. Example with jumpAmount 3:
                        // the hops go parent to A, A to B and B to C; A and B are hit here and C
                        // in the reset branch.
                        if (count > 0)
                        {
                            oldGO.GetComponent<NpcAI>().Dislarge(lightningDamage, true, true);
                        }
                        transform.position = target.transform.position;
                        oldGO = target;
                        target = null;
                        notLaunched = true;
                        count++;
                    }
                }
                else
                {
                    // This branch is reached with no target held, with the parent as the target,
                    // or once count hits jumpAmount. The reset waits until 0.25 seconds after the
                    // last hop or launch.
                    if (Time.time - timer >= 0.25f)
                    {
                        lightningLauncher.Stop();
                        target = null;
                        launch = false;
                        coll.enabled = false;
                        notLaunched = true;
                        count = 0;
                        transform.position = LevelManager.player.transform.position;
                        transform.rotation = Quaternion.identity;
                        if (oldGO && oldGO != LevelManager.player)
                        {
                            oldGO.GetComponent<NpcAI>().Dislarge(lightningDamage, true, true);
                        }
                        oldGO = transform.parent.gameObject;
                    }
                }
            }
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (notLaunched)
        {
            if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
            {
                if (other.gameObject != oldGO)
                {
                    // Integer Random.Range excludes its upper bound, so this picks one of clips 0
                    // to 4, and the array needs at least five entries.
                    audioSrc.PlayOneShot(clips[Random.Range(0, 5)]);
                    target = other.gameObject;
                    notLaunched = false;
                }
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
        {
            if (other.gameObject == target)
            {
                target = null;
                notLaunched = true;
            }
        }
    }
    public void EmitLightningToPosition(GameObject target)
    {
        // Start speed scales with the distance so the bolt spans longer gaps; for example,
        // distance 6 with factor 2 gives a start speed of 12.
        float distance = (target.transform.position - transform.position).magnitude;
        ParticleSystem.MainModule main = lightningLauncher.main;
        main.startSpeed = distance * factor;
        transform.LookAt(target.transform);
        lightningLauncher.Play();
    }
}

/*
 * Spins a ring of damage orbs around the player and fires a spiralling blast orb when the shared
 * blast charge reaches the threshold. Start applies the upgrades and then lays the orbs out evenly
 * on a circle. Update rotates the ring, offsets parent scaling and handles the launch input. The
 * blast coroutine moves a separate enlarged orb outward each frame and destroys it after
 * blastDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagicOrbs : MonoBehaviour
{
    public float damage;
    public float orbRotationSpeed;
    public float orbDistanceFactor;
    public float impactForce;
    public float chargeAtAmount;
    public float blastDuration;
    public GameObject orbPrefab;
    public int orbCount;
    public ParticleSystem blast;
    public ParticleSystem blastShineEff;
    public AudioSource audioSrc;
    public float orbDistance;
    private Vector3 tempScale;
    private Vector3 tempParentScale;
    private Vector3 tempShineScale;
    GameObject[] orbs;

    private void Start()
    {
        orbCount += (int)GameMaster.OrbCountUpgrade;
        // The radius grows with the orb count but stays between 4 and 7.5; with factor 1, two orbs
        // clamp to 4 and six orbs give 6.
        orbDistance = Mathf.Clamp(orbCount * orbDistanceFactor, 4f, 7.5f);
        orbRotationSpeed += GameMaster.OrbSpeedUpgrade;
        // More orbs spin slower per frame; with 4 orbs the upgraded speed is halved.
        orbRotationSpeed /= (orbCount * 0.5f);
        blastDuration += GameMaster.OrbBlastDurationUpgrade;
        chargeAtAmount -= GameMaster.MagicOrbsBlastChargeAmountUpgrade;
        tempParentScale = transform.parent.transform.localScale;
        tempScale = transform.localScale;
        tempShineScale = blastShineEff.transform.localScale;
        orbs = new GameObject[orbCount];
        for (int i = 0; i < orbCount; i++)
        {
            orbs[i] = Instantiate(orbPrefab, transform);
            // Each orb is rotated by an equal share of the circle around the local up axis; 4 orbs
            // sit at 0, 90, 180 and 270 degrees.
            orbs[i].transform.localPosition = Quaternion.AngleAxis((360f / orbCount) * i, transform.up) * (transform.forward * orbDistance);
        }
        LevelManager.plyrCntrl.blastAmount = chargeAtAmount;
    }
    private void Update()
    {
        if (!LevelManager.isPaused)
        {
            transform.Rotate(Vector3.up * orbRotationSpeed);
            // When the parent grows, this transform shrinks by the same ratio, so the orbs keep
            // their world size and radius. If the parent doubles, the ratio is 2: the ring's local
            // scale halves and the shine's local scale doubles.
            float scaleRatio = transform.parent.transform.localScale.x / tempParentScale.x;
            transform.localScale = tempScale / scaleRatio;
            blastShineEff.transform.localScale = tempShineScale * scaleRatio;
            if (LevelManager.plyrCntrl.blastCharge >= chargeAtAmount)
            {
                blastShineEff.Play();
            }
            // A press without enough charge only clears the flag in the branch below, so it is not
            // kept for later.
            if ((Input.GetKeyDown(KeyCode.LeftShift) || PlayerControl.blastLaunch) && LevelManager.plyrCntrl.blastCharge >= chargeAtAmount)
            {
                blastShineEff.Stop();
                StartCoroutine(MagicOrbBlast());
                blast.Play();
                LevelManager.plyrCntrl.blastCharge = 0;
                PlayerControl.blastLaunch = false;
            }
            else if (Input.GetKeyDown(KeyCode.LeftShift) || PlayerControl.blastLaunch)
            {
                PlayerControl.blastLaunch = false;
            }
        }
    }
    IEnumerator MagicOrbBlast()
    {
        Vector3 origin = transform.position;
        // The blast orb is not parented, so it orbits the position captured at launch rather than
        // following the player.
        GameObject blastOrb = Instantiate(orbPrefab, transform.position, Quaternion.identity);
        blastOrb.transform.localScale *= 2;
        blastOrb.GetComponent<SphereCollider>().radius = 0.25f;
        float timer = 0f;
        while (timer <= blastDuration)
        {
            blastOrb.transform.LookAt(origin);
            // Clamping the distance to at least 3 keeps the sideways speed up near the start,
            // where the orb is close to the origin.
            float distance = Mathf.Clamp((blastOrb.transform.position - origin).magnitude, 3, 100);
            blastOrb.transform.Translate(-blastOrb.transform.forward * Time.deltaTime * 0.5f, Space.World);
            // Sideways motion, perpendicular to the line to the origin, makes the orb circle it,
            // while the slow backward step above widens the circle, giving a spiral.
            blastOrb.transform.Translate(-blastOrb.transform.right * distance * 3 * Time.deltaTime, Space.World);
            timer += Time.deltaTime;
            yield return null;
        }
        Destroy(blastOrb);
    }
}

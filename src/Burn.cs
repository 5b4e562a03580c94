/*
 * Sets NPCs on fire when this object's particles hit layers 11, 12 or 14. Start copies the effect
 * prefab into a static field so the static BurnFire can spawn it. It also lengthens the particle
 * lifetime by the fire trail upgrade. BurnFire reuses a Burning component when one is found and
 * otherwise spawns the effect as a child of the hit object.
 */
using UnityEngine;

public class Burn : MonoBehaviour
{
    public GameObject burningEffect;
    public ParticleSystem prtcleSys;
    public static GameObject s_burningEffect;
    private float timer;

    void Start()
    {
        s_burningEffect = burningEffect;
        if(prtcleSys!=null)
        {
            ParticleSystem.MainModule settings = prtcleSys.main;
            // Only the constant part of startLifetime is read, so 1.5 plus an upgrade of 0.5 gives
            // 2.
            settings.startLifetime = settings.startLifetime.constant + GameMaster.FireTrailUpgrade;
        }
    }

    private void OnParticleCollision(GameObject other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
        {
            BurnFire(other);
        }
    }

    public static void BurnFire(GameObject other)
    {
        Burning burning = other.GetComponentInChildren<Burning>(true);
        if (other.transform.parent)
        {
            // With a parent present, the parent's search result replaces the first one even if it
            // is null.
            burning = other.transform.parent.gameObject.GetComponentInChildren<Burning>(true);
        }
        if (burning != null)
        {
            burning.gameObject.SetActive(true);
            burning.Effect();
        }
        else
        {
            Instantiate(s_burningEffect, other.transform.position, Quaternion.identity, other.transform);
        }
    }
}

/*
 * While Cold mode is on, chills solid colliders on layers 11, 12 and 14 that enter this trigger.
 * The first contact adds a ColdSlowed component with a frozen visual parented to the target. Later
 * contacts reapply the slow, damage and duration to the existing component.
 */
using UnityEngine;

public class IceTouch : UNAid
{
    public GameObject frozen;
    public float slowEffect;
    public float damage;

    public float effectTime;

    private void OnTriggerEnter(Collider other)
    {
        if (GameMaster.Cold)
        {
            if (!other.isTrigger)
            {
                int oLayer = other.gameObject.layer;
                if (oLayer == 11 || oLayer == 12 || oLayer == 14) {
                    var cs = other.GetComponent<ColdSlowed>();
                    if (cs == null)
                    {
                        cs = other.gameObject.AddComponent<ColdSlowed>();
                        cs.frozen = Instantiate(frozen, other.transform);
                        cs.Effect(slowEffect, damage, effectTime);
                    }
                    else { cs.Effect(slowEffect, damage, effectTime); }
                }
            }
        }
    }
}

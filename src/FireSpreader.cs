/*
 * Spreads fire by contact when GameMaster.Fire is on. A non-trigger collider on layer 11, 12 or 14
 * that enters, other than this object's parent, is passed to Burn.BurnFire.
 */
using UnityEngine;

public class FireSpreader : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger)
        {
            // The parent check stops the burning object from igniting itself; transform.parent
            // must be set.
            if (other.gameObject != transform.parent.gameObject)
            {
                if (GameMaster.Fire)
                {
                    if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
                    {
                        Burn.BurnFire(other.gameObject);
                    }
                }
            }
        }
    }
}

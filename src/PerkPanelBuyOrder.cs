/*
 * Unlocks perks in sequence: every leading bought perk is unlocked and the first unbought one is
 * locked. For example, bought, bought, unbought, unbought unlocks two, locks the third and leaves
 * the fourth untouched.
 */
using UnityEngine;

public class PerkPanelBuyOrder : MonoBehaviour
{

    public BuyEquipment[] perks;

    private void OnEnable()
    {
        CheckForBoughtPerks();
    }

    public void CheckForBoughtPerks()
    {
        for(int i = 0; i < perks.Length; i++)
        {
            if (perks[i].bought)
            {
                perks[i].locked = false;
            }
            else
            {
                perks[i].locked = true;
                break;
            }
        }
    }

}

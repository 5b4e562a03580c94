/*
 * UI panel handlers: the buttons forward to the static BuyEquipment and UpgradePanel instances,
 * and Update copies the current upgrade price into the label.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class DescriptionPanel : MonoBehaviour
{
    public GameObject warningPanel;

    public TextMeshProUGUI upgradeButtonPriceText;


    private void Update()
    {
        // Both checks use Unity's object truth test, so the label keeps its text while either
        // object is missing or destroyed.
        if (upgradeButtonPriceText && UpgradePanel.upgradePanel)
        {
            upgradeButtonPriceText.text = UpgradePanel.upgradePanel.price.ToString();
        }
    }

    public void BuyIt()
    {
        BuyEquipment.buyEquipment.Buy();
    }

    public void Upgrade()
    {
        UpgradePanel.upgradePanel.Plus(0);
    }

    public void LoadEquipment()
    {
        BuyEquipment.buyEquipment.LoadEquipment();
    }

    /// <summary>
    /// Blinks the warning panel three times, 0.4 s visible with 0.05 s hidden between, about 1.3 s
    /// in all.
    /// </summary>
    IEnumerator Warning()
    {
        SoundManager.instance.ButtonClickSound();
        warningPanel.GetComponentInChildren<TextMeshProUGUI>().text = "NOT ENOUGH COIN";
        warningPanel.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        warningPanel.SetActive(false);
        yield return new WaitForSeconds(0.05f);
        warningPanel.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        warningPanel.SetActive(false);
        yield return new WaitForSeconds(0.05f);
        warningPanel.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        warningPanel.SetActive(false);
    }
}

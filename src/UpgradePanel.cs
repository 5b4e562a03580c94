/*
 * Shows and buys the levels of one equipment upgrade as a row of bar objects. The level count is
 * stored in PlayerPrefs and the stat bonus in a float property on GameMaster. Both use the key
 * gameObject.name + "Upgrade", so the GameObject's name ties the saved count to the GameMaster
 * property. Awake restores the count, Start lights that many bars and derives the price, and
 * Update mirrors the purchase and lock state. Plus and Minus change the level one step at a time.
 */
using TMPro;
using UnityEngine;

public class UpgradePanel : MonoBehaviour
{
    public GameObject[] upgradeBars;
    public GameObject buyButton, upgradeButton, loadButton,lockUpgrade;
    public TextMeshProUGUI priceText, upgradeButtonPriceText, descriptionText;
    public BuyEquipment buyScript;
    /// <summary>
    /// upCount is the number of lit bars and is what Save persists; price is the coin cost of the
    /// next level.
    /// </summary>
    public int upCount , price, openLockSceneIndex;
    public float upgradeAddition;
    public string description;
    public bool locked;
    private bool bought;
    /// <summary>
    /// Set by Press to the panel most recently pressed.
    /// </summary>
    public static UpgradePanel upgradePanel;

    private void Awake()
    {
        Load();
        // The panel unlocks once the next scene index reaches openLockSceneIndex; Update
        // recomputes this every frame.
        locked = GameMaster.nextSceneIndex >= openLockSceneIndex ? false : true;
    }
    private void Start()
    {
        for (int i = 0; i < upCount; i++)
        {
            upgradeBars[i].SetActive(true);
            price *= i + 1;    
        }

        // Together with the loop this gives base × (upCount + 1)!: base 100 and upCount 2 give
        // 100, then 200, then 600 here.
        price *= upCount + 1;

        // A fully lit row means the upgrade is maxed, so the buy button is hidden.
        if (upgradeBars[upgradeBars.Length - 1].activeInHierarchy)
        {
            buyButton.SetActive(false);
        }

    }

    private void Update()
    {
        bought = buyScript.bought;
        locked = GameMaster.nextSceneIndex >= openLockSceneIndex ? false : true;

        // lockUpgrade is only touched while unlocked, where it shows until the equipment is
        // bought.
        if (!locked)
        {
            if (!bought)
            {
                lockUpgrade.SetActive(true);
            }
            else
            {
                lockUpgrade.SetActive(false);
            }
        }

        priceText.text = price.ToString();

        // Hides the price display once every bar is lit.
        if (upCount >= upgradeBars.Length)
        {
            priceText.transform.parent.gameObject.SetActive(false);
        }

    }


    public void Press()
    {
        SoundManager.instance.ButtonClickSound();
        // The assignment stores this panel in the static field, and Unity's implicit bool
        // conversion of the object makes the test true while the component exists.
        if ((upgradePanel = this) == true)
        {
            Plus(upgradeAddition);
        }
        upgradePanel = this;
    }

    public void Plus(float addition)
    {
        // Both the equipment purchase and the scene unlock are required; otherwise the NOT YET
        // warning plays.
        if (bought && !locked)
        {
            if (upCount < upgradeBars.Length)
            {
                // If the bar is already lit but coins suffice, neither branch runs and nothing
                // happens.
                if (!upgradeBars[upCount].activeInHierarchy && price <= GameMaster.coin)
                {
                    SoundManager.instance.ButtonClickSound();
                    GameMaster.coin -= price;
                    upgradeBars[upCount].SetActive(true);

                    if (upCount == upgradeBars.Length - 1)
                    {
                        buyButton.SetActive(false);
                    }
                    upCount++;
                    // Keeps price at base × (upCount + 1)!: going from level 2 (600) to level 3
                    // multiplies by 4, giving 2400.
                    price *= upCount + 1;

                    // Adds upgradeAddition to the GameMaster float property whose name equals the
                    // save key.
                    var prop = typeof(GameMaster).GetProperty(gameObject.name + "Upgrade", typeof(float));
                    var oldPropValue = prop.GetValue(prop);
                    oldPropValue = (float)oldPropValue + upgradeAddition;
                    prop.SetValue(prop, oldPropValue);

                    // While the toggle is off, the equipment is reloaded after the bonus changes.
                    if (!buyScript.toggle.isOn)
                    {
                        buyScript.LoadEquipment();
                    }

                    Save();

                    return;
                }

                else if (price > GameMaster.coin)
                {
                    GameMaster.instance.StartCoroutine(MainCanvas.Warning("NOT ENOUGH COIN"));
                    SoundManager.instance.RejectedSound();
                }
            }


        }

        else
        {
            GameMaster.instance.StartCoroutine(MainCanvas.Warning("NOT YET"));
            SoundManager.instance.RejectedSound();
        }

    }

    public void Minus(float decrease)
    {
        // A level is removed only when the topmost counted bar is lit.
        if (upCount > 0 && upgradeBars[upCount - 1].activeInHierarchy)
        {
            SoundManager.instance.ButtonClickSound();
            upgradeBars[upCount - 1].SetActive(false);
            upCount--;
            // Dropping from full to one below leaves room to buy again, so the buy button returns.
            if (upCount == upgradeBars.Length - 1)
            {
                buyButton.SetActive(true);
            }

            var prop = typeof(GameMaster).GetProperty(gameObject.name + "Upgrade", typeof(float));
            var oldPropValue = prop.GetValue(prop);
            float oldVal = (float)oldPropValue;
            oldVal -= decrease;
            Debug.Log(gameObject.name + "Upgrade--->" + oldVal);
            oldPropValue = oldVal;
            prop.SetValue(prop, oldPropValue);

        }


    }

    public void Save()
    {
        PlayerPrefs.SetInt(gameObject.name + "Upgrade", upCount);

    }

    public void Load()
    {
        // On the first run the key is seeded with the inspector's upCount instead of being read.
        if (!PlayerPrefs.HasKey(gameObject.name + "Upgrade"))
        {
            PlayerPrefs.SetInt(gameObject.name + "Upgrade", upCount);
            PlayerPrefs.Save();

            return;
        }

        upCount = PlayerPrefs.GetInt(gameObject.name + "Upgrade");

    }

    private void OnDisable()
    {
        // Persists the level whenever the panel is disabled.
        Save();
    }


}

/*
 * Manages one shop item's lifecycle: whether it is locked, buying it with coins, and loading or
 * unloading it. Whether it was bought is saved in PlayerPrefs under this GameObject's name plus
 * "Bought". Whether it is loaded is kept in the GameMaster bool property with the same name,
 * reached through reflection. Items are linked by previousBuyEquip and nextBuyEquip, so buying one
 * rechecks the next one's lock. Press is the UI entry point: the first press selects the item and
 * the second buys or loads it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Reflection;

public class BuyEquipment : MonoBehaviour
{
    public int price;
    /// <summary>
    /// The item stays locked until GameMaster.nextSceneIndex is at least this value.
    /// </summary>
    public int openLockSceneIndex;

    public GameObject lockImage, warningPanel, upgradePanel, upgradeMainPanel;
    public GameObject upgradeButton, priceImage, loadButton;
    public Button buyButton;

    public bool locked, bought, grouped, primaryAtt;

    public Toggle toggle;

    public TextMeshProUGUI priceText, buyButtonPriceText, descriptionText, descriptionTextDetails, loadButtonText;
    private MainCanvas mainCanvas;
    public string description, descriptionDetail;
    public ScrollRect scrollRect;

    private Type classType;
    private PropertyInfo prop;

    /// <summary>
    /// Holds the item currently selected, shared by every instance; Press compares against it
    /// before overwriting it.
    /// </summary>
    public static BuyEquipment buyEquipment;

    /// <summary>
    /// These links form an unlock chain: an item with a previous link unlocks only once that
    /// previous item is bought.
    /// </summary>
    public BuyEquipment previousBuyEquip = null;
    public BuyEquipment nextBuyEquip = null;

    private void Awake()
    {
        // Load runs in Awake so bought is already read from PlayerPrefs before OnEnable and Start
        // decide whether to run CheckForLock.
        Load();
    }

    private void OnEnable()
    {
        if (!bought)
            CheckForLock();
    }

    private void Start()
    {
        if (!bought)
        {
            CheckForLock();
        }
        
        classType = typeof(GameMaster);

        // Looks up a bool property on GameMaster whose name matches this GameObject's name; later
        // reads and writes of the loaded state go through this lookup.
        prop = classType.GetProperty(name, typeof(Boolean));

        mainCanvas = FindObjectOfType<MainCanvas>();

        if (locked)
        {
            lockImage.SetActive(true);
            priceImage.SetActive(false);
        }
        else
        {
            lockImage.SetActive(false);

            if (bought)
            {
                if ((bool) prop.GetValue(prop))
                {
                    toggle.isOn = true;
                }
                else
                {
                    toggle.isOn = false;
                }

                priceImage.SetActive(false);

                // A primary item always shows as loaded, whatever the stored property says.
                if (primaryAtt)
                {
                    toggle.isOn = true;
                }
            }
            else
            {
                priceImage.SetActive(true);
                priceText.text = price.ToString();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void LoadEquipment()
    {
        SoundManager.instance.ButtonClickSound();
        if (!toggle.isOn)
        {
            // Unloads every item in the group first, so only one item in the group ends up loaded.
            if (grouped)
            {
                foreach (var buyEquip in mainCanvas.elementsGroup)
                {
                    buyEquip.UnloadEquipment();
                }
            }
            
            prop.SetValue(prop, true);
            toggle.isOn = true;
            if (loadButton)
                loadButtonText.text = "UNLOAD";
        }
        else
        {
            UnloadEquipment();
            if (loadButton)
                loadButtonText.text = "LOAD";
        }

        Save();
    }

    public void UnloadEquipment()
    {
        toggle.isOn = false;
        prop.SetValue(prop, false);
    }

    public void Press()
    {
        if (!locked)
        {
            SoundManager.instance.ButtonClickSound();
            // Only a second press on the already selected item buys it or toggles its load state;
            // primary items are never unloaded from here.
            if (buyEquipment == this)
            {
                if (!bought)
                {
                    Buy();
                }
                else if (!primaryAtt)
                    LoadEquipment();
            }

            buyEquipment = this;
            if (descriptionText)
            {
                descriptionText.transform.parent.gameObject.SetActive(true);
                descriptionText.text = description;
                
                if (descriptionTextDetails)
                    descriptionTextDetails.text = descriptionDetail;
            }

            if (upgradePanel)
            {
                upgradeMainPanel.SetActive(true);
                
                // Hides every upgrade panel under the main panel, then shows only this item's
                // panel and makes it the scroll content.
                for (int i = 0; i < upgradeMainPanel.transform.childCount; i++)
                {
                    upgradeMainPanel.transform.GetChild(i).gameObject.SetActive(false);
                }
                
                upgradePanel.gameObject.SetActive(true);
                
                scrollRect.content = upgradePanel.GetComponent<RectTransform>();
            }
        }
    }

    public void Buy()
    {
        if (!locked && !bought)
        {
            // For example, with price 300 and 250 coins the warning plays; with 500 coins, 200
            // coins remain and the item is loaded.
            if (price > GameMaster.coin)
            {
                GameMaster.instance.StartCoroutine(MainCanvas.Warning("NOT ENOUGH COIN"));
                SoundManager.instance.RejectedSound();
            }
            else
            {
                SoundManager.instance.ButtonClickSound();
                GameMaster.coin -= price;
                priceImage.SetActive(false);
                if (loadButton)
                {
                    loadButton.SetActive(true);
                    loadButtonText.text = "UNLOAD";
                }
                
                bought = true;
                LoadEquipment();
            }
        }
        
        // Runs even when the purchase failed, so the next item's lock is reevaluated on every
        // call.
        if (nextBuyEquip)
            nextBuyEquip.CheckForLock();
        
        Save();
    }

    public void CheckForLock()
    {
        // Starts locked and clears the lock only when the scene requirement is met and there is
        // either no previous item or a bought one.
        locked = true;

        if (GameMaster.nextSceneIndex >= openLockSceneIndex)
        {
            if (previousBuyEquip)
            {
                if(previousBuyEquip.bought)
                {
                    locked = false;
                    lockImage.SetActive(false);
                    priceImage.SetActive(true);
                    
                    priceText.text = price.ToString();
                }
            }
            else
            {
                locked = false;
                lockImage.SetActive(false);
                priceImage.SetActive(true);
                    
                priceText.text = price.ToString();
            }
        }
    }

    public void Save()
    {
        if (bought)
        {
            PlayerPrefs.SetInt(name + "Bought", 1);
        }
        else
        {
            PlayerPrefs.SetInt(name + "Bought", 0);
        }
    }

    public void Load()
    {
        // On first run the key is created as 0 and written to disk; only stored values are read
        // back.
        if (!PlayerPrefs.HasKey(name + "Bought"))
        {
            PlayerPrefs.SetInt(name + "Bought", 0);
            PlayerPrefs.Save();
        }
        else
        {
            bought = PlayerPrefs.GetInt(name + "Bought") == 0 ? false : true;
        }
    }// 0 = false, 1= true

    private void OnDisable()
    {
        Save();
    }
}

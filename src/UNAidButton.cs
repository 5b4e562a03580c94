/*
 * A selectable aid option in the aid panel. Select pushes this button and its toggle onto
 * UNAidPanel's static queues and drops the oldest entry when deservedCount is already reached, so
 * at most that many choices stay selected. Once the queue is full, the load button appears.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UNAidButton : MonoBehaviour
{
    public Toggle toggle;
    [HideInInspector]public GameObject aid;
    [HideInInspector]public string descriptionText;
    public TextMeshProUGUI aidNameText;
    public TextMeshProUGUI description;
    
    public void Select()
    {
        if(UNAidPanel.aids.Count >= UNAidPanel.deservedCount)
        {
            UNAidPanel.aids.Dequeue();
        }
        UNAidPanel.aids.Enqueue(this);
        
        if(UNAidPanel.aidPanelToggles.Count >= UNAidPanel.deservedCount)
        {
            // The evicted toggle is switched off, so only the queued choices appear selected.
            UNAidPanel.aidPanelToggles.Dequeue().isOn = false;
        }
        toggle.isOn = true;
        UNAidPanel.aidPanelToggles.Enqueue(toggle);
        SoundManager.instance.ButtonClickSound();
        if(UNAidPanel.aids.Count >= UNAidPanel.deservedCount)
        {
            LevelManager.canvas.unAidLoadButton.SetActive(true);        
        }
        description.text = descriptionText;
    }
    private void OnDisable()
    {
        toggle.isOn = false;
        aid = null;
        descriptionText = null;
    }
}

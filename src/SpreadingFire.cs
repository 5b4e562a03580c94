using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpreadingFire : UNAid
{
    public GameObject burningSpreadingFire;
    // Start is called before the first frame update
    void Start()
    {
        // Puts this aid's fire prefab into Burn's shared static effect field.
        Burn.s_burningEffect = burningSpreadingFire;
    }
}

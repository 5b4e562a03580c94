/*
 * Slow-and-damage status that cold attacks attach to an NPC. OnEnable saves the NPC's maxSpeed and
 * power, Effect cuts them and deals damage, and Update or OnDisable restores the saved values once
 * the effect time runs out or the component is disabled. The caller supplies the frozen visual,
 * and Start moves it under the NPC mesh.
 */
using UnityEngine;

public class ColdSlowed : MonoBehaviour
{
    public GameObject frozen;

    private NpcAI npc;
    private float timer;
    private float _effectTime;
    private bool slowed;
    private float tempMaxSp;
    private float tempPower;



    void Awake()
    {
        npc = GetComponentInParent<NpcAI>();
    }

    private void OnEnable()
    {
        tempMaxSp = npc.maxSpeed;
        tempPower = npc.power;
    }

    void Start()
    {
        timer = Time.time;
        slowed = npc.frozen = true;
        frozen.transform.parent = npc.npcMesh.transform;
    }

    void Update()
    {
        if (!LevelManager.isPaused)
        {
            if (slowed && Time.time - timer > _effectTime)
            {
                slowed = false;
                npc.maxSpeed = tempMaxSp;
                npc.power = tempPower;
                npc.frozen = false;
                frozen.SetActive(false);
            }
        }
    }

    public void Effect(float slowEffect, float damage, float effectTime)
    {
        if (!slowed)
        {
            slowed = true;
            npc.frozen = true;
            frozen.SetActive(true);
        }
        // _effectTime only grows, so a later, shorter effect never cuts the duration.
        if (_effectTime < effectTime)
        {
            _effectTime = effectTime;
        }

        // Each call removes a fraction of the current values, so hits compound: slowEffect 0.3
        // applied twice leaves 0.7 × 0.7 = 0.49 of the original.
        npc.maxSpeed -= npc.maxSpeed * slowEffect;
        npc.power -= npc.power * slowEffect;
        npc.Dislarge(damage, true, true);
        timer = Time.time;
    }

    private void OnDisable()
    {
        npc.maxSpeed = tempMaxSp;
        npc.power = tempPower;
        slowed = false;
        frozen.SetActive(false);
        npc.frozen = false;
    }
}

/*
 * Lets an NPC drop under gravity and shows a particle effect until it lands. OnEnable frees the
 * rigidbody and sets falling. Update points the effect up and plays particles only at speeds of 6
 * or more. It restores the constraints once the NPC reaches resting height.
 */
using UnityEngine;

public class FallDownEffect : MonoBehaviour
{
    public ParticleSystem particleSys;

    private NpcAI npc;

    private void OnEnable()
    {
        npc = GetComponentInParent<NpcAI>();
        npc.body.constraints = RigidbodyConstraints.None;
        npc.body.useGravity = true;
        npc.falling = true;
    }

    void Update()
    {
        if (!LevelManager.isPaused)
        {
            transform.forward = Vector3.up;
            if (npc.body.velocity.magnitude < 6)
            {
                particleSys.Pause();

            }
            else
            {
                particleSys.Play();
            }


            // Resting height is the collider radius times the y scale, e.g. scale 2 and radius 0.5
            // give y = 1.
            if (npc.transform.position.y <= npc.transform.localScale.y * npc.mainCol.radius)
            {
                npc.body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
                npc.body.useGravity = false;
                npc.falling = false;
                // The effect leaves the ball, so a pooled effect never dies with it.
                transform.parent = null;
                gameObject.SetActive(false);
            }
            // The trail stops below height 10 unless npc.bonus or npc._aid is set.
            if (npc.transform.position.y <= 10 && !npc.bonus && !npc._aid)
            {
                npc.trace.emitting = false;
            }
        }
    }
}

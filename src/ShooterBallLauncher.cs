/*
 * Aims and fires single particle shots for a shooter, and turns particle hits on the player into
 * damage unless the player dodges.
 */
using UnityEngine;

public class ShooterBallLauncher : MonoBehaviour
{
    public ShooterAI shtr;

    public ParticleSystem shotLauncher;

    public float bulletSpeed;

    public float shotDamage;

    public AudioSource audioSource;

    private NpcAI npc;

    private void Start()
    {
        var mainModule = shotLauncher.main;
        mainModule.startSpeed = bulletSpeed;

        npc = GetComponentInParent<NpcAI>();
    }
    public void Shoot()
    {
        // Damage is read from the NPC at the moment of each shot.
        shotDamage = npc.damage;

        var playerBodyVelocity = LevelManager.plyrCntrl.body.velocity;

        // Leads the target by the player's velocity, capped at the distance: at distance 5 and
        // speed 8, it aims 5 units ahead.
        playerBodyVelocity = Vector3.ClampMagnitude(playerBodyVelocity, npc.distanceToPlayer);

        var cachedVector = LevelManager.player.transform.position + playerBodyVelocity;
        transform.parent.transform.LookAt(cachedVector);

        cachedVector = transform.localPosition;
        // Matches the launcher's height to the player's so the shot flies level.
        cachedVector.y = LevelManager.player.transform.localPosition.y;
        transform.localPosition = cachedVector;

        shotLauncher.Emit(1);
        audioSource.Play();
    }
    void OnParticleCollision(GameObject other)
    {
        if (other.layer == 9) //player
        {
            // The hit lands when the roll exceeds dodgeChance, so a chance of 0.2 dodges about one
            // shot in five.
            if (Random.value > LevelManager.plyrCntrl.dodgeChance)
            {
                LevelManager.plyrCntrl.DislargePlayer(shotDamage, npc.directionToPlayer);
                SoundManager.instance.PlaySound(SoundManager.instance.shotBlast, other.transform.position, 1, 1, 1);
            }
            else
            {
                if (!PlayerControl.invulnerable) 
                    ObjectPooler.AskQueue(ObjectPooler.hitCanvasQueue, LevelManager.player.transform.position).GetComponent<HitCanvas>().Appear("DODGE!", npc.directionToPlayer, Color.cyan);
            }
        }
    }
}

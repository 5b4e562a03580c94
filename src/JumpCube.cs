/*
 * Launches the player off the side of the cube nearest to where they entered. The entry point's
 * dominant local axis picks forward, back, right or left, and a tie picks forward. The player is
 * placed 3 units out along that side, keeping their height, then pushed with a decaying
 * velocity-change force for draftTime seconds.
 */
using System.Collections;
using UnityEngine;

public class JumpCube : MonoBehaviour
{
    public float power;
    public float draftTime;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger)
        {
            // Example: a local position of (1,0,-2) has |z| > |x| with z < 0, so the launch
            // direction is -forward.
            Vector3 dir = transform.InverseTransformPoint(other.transform.position);
            if (Mathf.Abs(dir.z) > Mathf.Abs(dir.x)) {
                if (dir.z < 0) { dir = -transform.forward; }
                else { dir = transform.forward; }
            }
            else if (Mathf.Abs(dir.z) < Mathf.Abs(dir.x)) {
                if (dir.x < 0) { dir = -transform.right; }
                else { dir = transform.right; }
            }
            else { dir = transform.forward; }
            Vector3 dirNoneSet = dir;
            dir = transform.position + dir * 3f;

            // Only layer 9 is moved and launched; other solid colliders just get a computed
            // direction.
            if (other.gameObject.layer == 9)
            {
                dir.y = LevelManager.player.transform.position.y;
                LevelManager.player.transform.position = dir;
                PlayerControl.overSpeed = true;
                StartCoroutine(AddJumpForce(LevelManager.plyrCntrl.body, dirNoneSet));
            }
        }
    }

    private IEnumerator AddJumpForce(Rigidbody bdy, Vector3 dir)
    {
        float timer = Time.time;
        float _pwr = power;
        while (Time.time - timer < draftTime)
        {
            bdy.AddForce((dir * _pwr), ForceMode.VelocityChange);
            // Each frame the push drops 10% toward zero: 10, then 9, then 8.1.
            _pwr = Mathf.Lerp(_pwr, 0, 0.1f);
            yield return null;
            // overSpeed is cleared after the first yielded frame, so it stays set for one frame
            // only.
            PlayerControl.overSpeed = false;
        }
    }
}

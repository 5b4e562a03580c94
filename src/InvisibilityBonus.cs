/*
 * Coroutine bonus that makes the player invisible. It raises the enter and leave events, swaps in
 * a transparent material, hides child meshes, and restores everything after its bar runs out.
 * Picking it up again while it is active only extends the running bar.
 */
using System.Collections;
using UnityEngine;

public class InvisibilityBonus : BonusBehaviour
{
    public static event InvısMethods OnInvisibility;
    public static event InvısMethods OnOutInvisibility;
    public static bool effected;
    public static int count;
    public Material mat;

    protected new void Start()
    {
        base.Start();
    }

    public override IEnumerator Effect()
    {
        CanvasScript cs = LevelManager.canvas;
        cs.missionText.text = "INVISIBILITY";
        LevelManager.canvas.StartCoroutine(LevelManager.canvas.Warning(LevelManager.canvas.missionPanel, false));

        // The active coroutine reads barDurations each frame, so adding here lengthens the wait
        // already in progress.
        if (effected) { CanvasScript.barDurations[count] += duration; }
        else
        {
            PlayerControl.invisible = true;
            OnInvisibility?.Invoke();
            Renderer mesh = plyrCntrl.gameObject.GetComponentInChildren<Renderer>();
            Color color = mesh.material.color; color.a = 0.3f;
            // Keeps the player's own material so it can be put back when the effect ends.
            Material tempMat = mesh.material;
            mesh.material = mat;
            mesh.material.SetColor("_Color", color);

            var objs = plyrCntrl.playerMesh.GetComponentsInChildren<Transform>();
            // Starts at 1 because the root transform comes first in the array and must stay
            // active.
            for (int j = 1; j < objs.Length; j++) { objs[j].gameObject.SetActive(false); }
            if (PlayerControl.spiked) { Spikes.saw.SetActive(false); }

            // Returns the bar slot index through count, so later pickups extend this same bar.
            cs.BonusBar(out count, this, duration);

            effected = true;
            for (float timer = 0; timer < CanvasScript.barDurations[count]; timer += Time.deltaTime) { yield return null; }
            color.a = 1f;
            mesh.material.SetColor("_Color", color);
            mesh.material = tempMat;
            for (int j = 1; j < objs.Length; j++) { objs[j].gameObject.SetActive(true); }

            PlayerControl.invisible = false;
            OnOutInvisibility?.Invoke();
            effected = false;
        }
    }

    public delegate void InvısMethods();
}

/*
 * Drives one hunter ball. Each frame it picks a steering vector, and the physics step applies that
 * vector as a force. When attacking, the hunter attacks the player directly, blocks the player, or
 * claims one of the catch points around the player. Catch points are slots in two parallel lists
 * owned by HunterTeamWork: the points and the hunters holding them. A hunter claims a slot by
 * comparing its own distance with the holder's published distanceToPos. A hunter it displaces
 * drops back to the last slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class HunterAI : NpcAI
{
    private HunterTeamWork hunterTeam;          // I took "hunterTeam.hunters" to local
    private List<HunterAI> hunters;

    private float distanceToPos;
    /// <summary>
    /// Index into both the catch point list and the slot owner list. It starts at the last index
    /// and never exceeds the index this hunter was last sent back to.
    /// </summary>
    private int position;

    protected override void OnEnable()
    {
        base.OnEnable();
        // If the player is already invisible or massive on spawn, the hunter starts wandering
        // instead of attacking. If the player is massive, it also flees.
        if (PlayerControl.invisible || PlayerControl.isMassive)
        {
            attack = false;
            wander = true;
            if (PlayerControl.isMassive) { escape = true; }
        }
        frozen = false;
        playerIncoming = false;
    }

    protected override void Start()
    {
        base.Start();
        hunterTeam = LevelManager.hunterTeam;
        hunters = hunterTeam.hunters;
        position = hunterTeam.playerCatchPoints.Count - 1;

        if (redHunter) { audioHit = SoundManager.instance.redHit; }
        else if (spikeHunter) { audioHit = SoundManager.instance.spikeHit; }
        else if (hydra) { audioHit = SoundManager.instance.hydraHit; }
    }

    void Update()
    {
        if (falling) { return; }

        Vector3 pos = transform.position;
        // Pins the ball's height so it rests on the ground: for example, scale 2 and radius 0.5
        // give y = 1.
        pos.y = transform.localScale.y * mainCol.radius;
        transform.position = pos;
        lastVelocity = body.velocity;

        directionToPlayer = player.transform.position - transform.position;
        distanceToPlayer = directionToPlayer.magnitude;
        forceAxis = Vector3.zero;
        if (!LevelManager.gameOver && !LevelManager.win)
        {
            if (attack)
            {
                // Priority order: attack when within attackRadius, block when the player is
                // incoming or within the team's blockRadius, then seek a catch point if
                // getPosition is set, and otherwise attack from afar.
                if (distanceToPlayer < attackRadius) { Attack(); }
                else if (PlayerIncoming()) { Block(); }
                else if (distanceToPlayer < hunterTeam.blockRadius) { Block(); }
                else if (getPosition)                                               //get catch points
                {
                    GetInPosition();
                    // Stored after claiming so that other hunters can test whether they are closer
                    // to this slot's point than this hunter is.
                    distanceToPos = LevelManager.GetDistance(transform.position, hunterTeam.playerCatchPoints[position]);
                }
                else { Attack(); }
            }
            else if (escape) { Escape(); }
        }

        if (wander) { Wander(); }

        // Flattens the steering vector to the ground plane and caps its length at 1, so power in
        // FixedUpdate sets the largest force.
        forceAxis.y = 0.0f;
        forceAxis = Vector3.ClampMagnitude(forceAxis, 1.0f);
    }
    void FixedUpdate()
    {
        if (falling) { return; }

        body.AddForce(forceAxis * power);
        ClampVelocity();
        RotateBall();
    }


    /// <summary>
    /// Frees the current slot if this hunter holds it and falls back to the last one.
    /// </summary>
    public void ExitPosition()
    {
        // Clears the slot only while this hunter still owns it, so a stale position never erases
        // another hunter's claim.
        if (hunters[position] == this) { hunters[position] = null; }
        // Falls back to the last index without claiming it; the next GetInPosition scan runs up to
        // this index.
        position = hunterTeam.playerCatchPoints.Count - 1;
    }

    private void GetInPosition()
    {
        // Scans from slot 0 up to the current slot, so a hunter can only move to a slot of equal
        // or higher priority (a lower index).
        for (int i = 0; i <= position; i++)
        {
            if (hunters[i] == null)
            {
                ExitPosition();
                position = i;
                hunters[i] = this;
                break;
            }
            else if (LevelManager.GetDistance(transform.position, hunterTeam.playerCatchPoints[i]) < hunters[i].distanceToPos)
            {
                ExitPosition();
                // The displaced holder loses the slot and falls back to the last index.
                if (hunters[i]) { hunters[i].ExitPosition(); }
                position = i;
                hunters[i] = this;
                break;
            }
        }
        // Points straight at the claimed catch point without normalising; Update then flattens the
        // vector and clamps it to length 1.
        forceAxis += hunterTeam.playerCatchPoints[position] - transform.position;
    }


    public override void DestroyNpc(bool willBeWisp, bool isScore)
    {
        // The dead guard makes destruction run once, so type counts drop only once per hunter.
        if (!dead)
        {
            base.DestroyNpc(willBeWisp, isScore);
            ObjectPooler.AskQueue(ObjectPooler.hunterDestroyEffQueue, transform.position);

            if (spikeHunter)
            {
                LevelManager.spikeHunterCount--;
                if (isScore) { LevelManager.spikeKillCount++; }
            }
            else if (redHunter)
            {
                LevelManager.redHunterCount--;
                if (isScore) { LevelManager.redKillCount++; }
            }
            else if (hydra)
            {
                // A hydra does no counting here; HydraBall.Divide decides whether it splits or is
                // gone.
                GetComponent<HydraBall>().Divide(isScore);
            }
        }
    }
}

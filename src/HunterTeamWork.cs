/*
 * Places catch points around the player every frame, computed from the player's position and
 * velocity. It keeps a parallel list of which HunterAI holds each point. There are nine base
 * points: one close ahead, four at ±60° and ±120°, and three far out at four times the velocity.
 * Within each mirrored pair, the lower index holds the point with the smaller position length. It
 * also derives blockRadius from the player's speed, for hunters to read.
 */
using System.Collections.Generic;
using UnityEngine;

public class HunterTeamWork : MonoBehaviour
{
    /// <summary>
    /// Point i is paired with hunters[i]; lower indices rank higher when hunters claim slots.
    /// </summary>
    public List<Vector3> playerCatchPoints;
    public List<HunterAI> hunters;
    public int hunterCount;
    [HideInInspector] public float blockRadius;

    private Rigidbody playerBody;
    private PlayerControl playerCont;
    private Transform player;
    private float catchCircleRadius;
    private int firstArrayLength;

    private void Start()
    {
        playerCont = LevelManager.plyrCntrl;
        playerBody = playerCont.body;
        player = LevelManager.player.transform;

        // Both lists start with nine equal-length entries, so slot indices always line up.
        firstArrayLength = 9;
        playerCatchPoints = new List<Vector3>(firstArrayLength);
        hunters = new List<HunterAI>(firstArrayLength);
        hunterCount = firstArrayLength;
        for (int i = 0; i < firstArrayLength; i++) {
            playerCatchPoints.Add(Vector3.zero);
            hunters.Add(null);
        }
    }

    void Update()
    {
        SetPoints();
        // Updated after SetPoints, so the list grows against the previous frame's hunter count.
        hunterCount = LevelManager.redHunterCount + LevelManager.spikeHunterCount + LevelManager.hydraCount;
    }

    void SetPoints()
    {
        catchCircleRadius = playerBody.velocity.magnitude * 1.0f;
        // Scales with player speed: a speed of 10 gives a block radius of 6.
        blockRadius = playerBody.velocity.magnitude * 0.6f;

        // Lies 0.3 s of travel ahead: a velocity of (10,0,0) puts it 3 units in front.
        playerCatchPoints[0] = player.position + playerBody.velocity * 0.3f;
        // Points 1, 2, 5 and 6 sit at one velocity length from the player, rotated about this
        // object's up axis rather than the world's.
        playerCatchPoints[1] = player.position + Quaternion.AngleAxis(60, transform.up) * playerBody.velocity;
        playerCatchPoints[2] = player.position + Quaternion.AngleAxis(-60, transform.up) * playerBody.velocity;
        playerCatchPoints[5] = player.position + Quaternion.AngleAxis(120, transform.up) * playerBody.velocity;
        playerCatchPoints[6] = player.position + Quaternion.AngleAxis(-120, transform.up) * playerBody.velocity;

        // Points 3, 4 and 7 form a far ring at four times the velocity; point 8 lies one velocity
        // length straight ahead.
        playerCatchPoints[3] = player.position + Quaternion.AngleAxis(45, transform.up) * playerBody.velocity * 4.0f;
        playerCatchPoints[4] = player.position + Quaternion.AngleAxis(-45, transform.up) * playerBody.velocity * 4.0f;
        playerCatchPoints[7] = player.position + playerBody.velocity * 4.0f;

        playerCatchPoints[8] = player.position + playerBody.velocity;

        // Grows by at most one slot per frame. Extra slots follow an existing point by index modulo
        // nine, e.g. slot 9 follows point 0.
        if (hunterCount > playerCatchPoints.Count)
        {
            int index = playerCatchPoints.Count % firstArrayLength;
            playerCatchPoints.Add(playerCatchPoints[index]);
            hunters.Add(null);
        }


        // Each swap compares the points' lengths as world positions, that is, their distance from
        // the world origin, and leaves the shorter one in the lower slot.
        if (playerCatchPoints[2].magnitude < playerCatchPoints[1].magnitude)
        {
            Vector3 temp = playerCatchPoints[1];
            playerCatchPoints[1] = playerCatchPoints[2];
            playerCatchPoints[2] = temp;
        }
        if (playerCatchPoints[4].magnitude < playerCatchPoints[3].magnitude)
        {
            Vector3 temp = playerCatchPoints[3];
            playerCatchPoints[3] = playerCatchPoints[4];
            playerCatchPoints[4] = temp;
        }
        if (playerCatchPoints[6].magnitude < playerCatchPoints[5].magnitude)
        {
            Vector3 temp = playerCatchPoints[5];
            playerCatchPoints[5] = playerCatchPoints[6];
            playerCatchPoints[6] = temp;
        }

        // Runs after the swaps so that each extra slot copies its base point's final value: for
        // example, slot 10 takes point 1.
        for (int i = firstArrayLength; i < playerCatchPoints.Count; i++)
        {
            playerCatchPoints[i] = playerCatchPoints[i % firstArrayLength];
        }
    }
}

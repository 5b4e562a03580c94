/*
 * Animates two sets of background transforms in local space: balls that fall while spinning, and
 * clouds that drift to the right. OnEnable places every item through SendBall or SendCloudObj and
 * then scatters it along one axis so the set does not start in a line. Update moves each item a
 * fixed distance per frame and passes it back to the same Send method once it crosses its limit.
 * Each Send call reshuffles sibling order, derives the item's z from its new sibling index, and
 * rolls a new scale, speed and spin.
 */
using UnityEngine;

public class CloudMove : MonoBehaviour
{
    [System.Serializable]
    public struct Ball
    {
        public Transform ballTransform;
        public Transform ballMesh;
        /// <summary>
        /// Local distance moved on each Update call; it is not scaled by frame time.
        /// </summary>
        public float speed;
        public float scale;
        /// <summary>
        /// Euler angles in degrees applied to the mesh every frame, rolled from
        /// Random.insideUnitSphere, so the vector is at most one unit long.
        /// </summary>
        public Vector3 rotation;
    }
    [System.Serializable]
    public struct CloudObject
    {
        public Transform cloudTransform;
        public float speed;
        public float scale;
    }
    public CloudObject[] cloudObjs;
    public Ball[] balls;
    public float scaleCloudMax;
    public float scaleCloudMin;
    public float speedCloudMin;
    public float speedCloudMax;
    public float scaleBallMax;
    public float scaleBallMin;
    public float speedBallMin;
    public float speedBallMax;
    public float posXBallMax;
    public float posYBallMax;

    public float posXCloudMax;
    public float posYCloudMax;

    /// <summary>
    /// Upper bound, inclusive, for the random sibling index given to a re-sent item.
    /// </summary>
    public int siblingCount;

    private void OnEnable()
    {
        for (int i = 0; i < balls.Length; i++)
        {
            SendBall(ref balls[i]);
            var position = balls[i].ballTransform.localPosition;
            // SendBall has put the ball at posYCloudMax + 2, so its height is rerolled between
            // -posYBallMax and posYBallMax.
            position.y = Random.Range(posYBallMax, -posYBallMax);
            balls[i].ballTransform.localPosition = position;
        }
        for (int i = 0; i < cloudObjs.Length; i++)
        {
            SendCloudObj(ref cloudObjs[i]);
            var position = cloudObjs[i].cloudTransform.localPosition;
            position.x = Random.Range(-posXCloudMax, posXCloudMax);
            cloudObjs[i].cloudTransform.localPosition = position;
        }
    }

    void Update()
    {
        for (int i = 0; i < balls.Length; i++)
        {
            // A ball keeps falling while it is at or above posYBallMax; once it drops below,
            // SendBall sends it back to the top with new random values.
            if(balls[i].ballTransform.localPosition.y >= posYBallMax)
            {
                balls[i].ballTransform.localPosition += Vector3.down * balls[i].speed;
                balls[i].ballMesh.Rotate(balls[i].rotation);
            }
            else
            {
                SendBall(ref balls[i]);
            }

        }

        for (int i = 0; i < cloudObjs.Length; i++)
        {
            // A cloud moves right until x passes posXCloudMax, then restarts at -posXCloudMax.
            if (cloudObjs[i].cloudTransform.localPosition.x <= posXCloudMax)
            {
                cloudObjs[i].cloudTransform.localPosition += Vector3.right * cloudObjs[i].speed;
            }
            else
            {
                SendCloudObj(ref cloudObjs[i]);
            }
        }
    }

    void SendBall(ref Ball ball)
    {
        // The int overload of Random.Range excludes its upper bound, so the index is drawn from 0
        // to siblingCount.
        ball.ballTransform.SetSiblingIndex(Random.Range(0, siblingCount + 1));
        // z is the negated sibling index read back after the move, e.g. index 3 gives z = -3, so
        // depth follows the new order; y starts 2 above posYCloudMax.
        var position = new Vector3(Random.Range(-posXBallMax, posXBallMax), posYCloudMax + 2, -ball.ballTransform.GetSiblingIndex());
        ball.ballTransform.localPosition = position;
        ball.scale = Random.Range(scaleBallMin, scaleBallMax);
        ball.ballTransform.localScale = Vector3.one * ball.scale;
        ball.rotation = Random.insideUnitSphere;
        ball.speed = Random.Range(speedBallMin, speedBallMax);
    }

    void SendCloudObj(ref CloudObject cloudObj)
    {
        cloudObj.cloudTransform.SetSiblingIndex(Random.Range(0, siblingCount + 1));
        var position = new Vector3(-posXCloudMax, Random.Range(-posYCloudMax, posYCloudMax), -cloudObj.cloudTransform.GetSiblingIndex());
        cloudObj.cloudTransform.localPosition = position;
        cloudObj.scale = Random.Range(scaleCloudMin, scaleCloudMax);
        cloudObj.cloudTransform.localScale = Vector3.one * cloudObj.scale;
        cloudObj.speed = Random.Range(speedCloudMin, speedCloudMax);
    }
}

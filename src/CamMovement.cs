using UnityEngine;
using System.Collections;

public class CamMovement : MonoBehaviour
{
    public GameObject arenaRadius;

    // Interpolation speeds and factors
    public float camSlipUpSpeed;
    public float camMinSize, camMaxSize;
    public float camSlipNearSpeed, camNearLengthFactor;

    private Transform playerTransform;
    private Vector3 camPosition, camPositionLateral, vectorTemp, vectorClamp;

    private Rigidbody playerBody;

    // Start is called before the first frame update
    void Start()
    {
        // Tracking the player
        playerBody = LevelManager.plyrCntrl.body;
        // Starts one unit above the camera's current position so the first lateral lerp has a
        // base.
        camPositionLateral = transform.position + Vector3.up;
        camPosition.y = 5.5f;
        playerTransform = LevelManager.player.transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (!LevelManager.isPaused)
        {
            // Camera going up
            CamSlipUp();
            // Camera approaching the player a little bit in lateral direction
            CamSlipNear();
            transform.position = camPosition;
        }
    }

    void CamNoSlip()
    {
        camPosition.x = playerTransform.position.x;
        camPosition.z = playerTransform.position.z;
    }

    void CamSlipUp()
    {
        // Camera depends on the player's size and player's velocity
        float y = 4.285f * playerTransform.localScale.x + 2.143f + LevelManager.plyrCntrl.velocity;
        // Clamps the camera position in y
        y = Mathf.Clamp(y, camMinSize, camMaxSize);
        // A fixed per-frame lerp factor, so the smoothing speed depends on frame rate.
        camPosition.y = Mathf.Lerp(camPosition.y, y, camSlipUpSpeed);
    }

    void CamSlipNear()
    {
        // First vector is for clamping
        vectorClamp = arenaRadius.transform.position + Vector3.ClampMagnitude(-arenaRadius.transform.position, camPosition.y * 0.36f);
        // Leads the camera ahead of the player along its velocity, capped by a length tied to
        // camera height.
        vectorTemp = playerTransform.position + Vector3.ClampMagnitude(playerBody.velocity, camPosition.y * 0.55f * camNearLengthFactor);
        vectorTemp = Vector3.ClampMagnitude(vectorTemp, Vector3.Magnitude(vectorClamp));
        
        camPositionLateral = Vector3.Lerp(camPositionLateral, vectorTemp, camSlipNearSpeed);

        camPosition.x = camPositionLateral.x;
        camPosition.z = camPositionLateral.z;
    }

    public float shakeDuration;

    public IEnumerator Shake(float magnitude)
    {
        // Oscillates the camera until the duration runs out
        float elapsed = 0f;
        while (elapsed < shakeDuration && !LevelManager.isPaused && !LevelManager.isPausedOnMessage)
        {
            Vector3 tempPosition = transform.position;
            elapsed += Time.deltaTime;

            // Calculates the decreasing factor. It uses the smooth step function.
            float percentComplete = elapsed / shakeDuration;
            // The damper stays at 1 for the first three quarters, then falls linearly to 0: at
            // 0.875 complete it is 0.5.
            float damper = 1f - Mathf.Clamp(4f * percentComplete - 3f, 0f, 1f);

            // map value to [-1, 1] and adds magnitude
            float y = Random.value * 2f - 1f;
            y *= magnitude * damper;

            float x = Random.value * 2f - 1f;
            x *= magnitude * damper;


            // Offsets are applied on top of the current position each frame, so the shake adds to
            // whatever the follow code set.
            transform.position = new Vector3(tempPosition.x + y, tempPosition.y, tempPosition.z + x);

            yield return null;
        }
    }
}

using UnityEngine;

/// <summary>
/// Screen-edge icon for an enemy or a bonus; LevelManager moves and shows the icons every frame.
/// </summary>
public class TargetIndicator : MonoBehaviour
{
    public bool bonus;
    public RectTransform iconPrefab;
    public float edgeMargin = 50f;
    // Not serialized, so a cloned enemy makes an icon of its own.
    [System.NonSerialized] public RectTransform m_icon;
    [HideInInspector] public bool showThisTarget;
    public static bool dontShowTargets;

    private void OnEnable()
    {
        if (m_icon == null)
        {
            m_icon = Instantiate(iconPrefab, LevelManager.canvas.transform);
        }
        LevelManager.lvl.enemyTargetIcons.Add(this);
        UpdateTargetIconPosition();
    }

    private void OnDisable()
    {
        LevelManager.lvl.enemyTargetIcons.Remove(this);
        m_icon.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (m_icon)
        {
            Destroy(m_icon.gameObject);
        }
    }

    /// <summary>
    /// On screen the icon sits on the target; off screen it is kept inside the edges and turned
    /// toward it. An enemy in view hides the enemy icons.
    /// </summary>
    public void UpdateTargetIconPosition()
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        // Behind the camera the projection is mirrored.
        if (screenPos.z < 0)
        {
            screenPos *= -1;
        }
        showThisTarget = screenPos.z <= 0 || screenPos.x < 0 || screenPos.x > Screen.width || screenPos.y < 0 || screenPos.y > Screen.height;

        if (!showThisTarget && !bonus)
        {
            dontShowTargets = true;
        }

        Vector3 center = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Vector3 iconPos = new Vector3(Mathf.Clamp(screenPos.x, edgeMargin, Screen.width - edgeMargin), Mathf.Clamp(screenPos.y, edgeMargin, Screen.height - edgeMargin), 0);
        m_icon.position = iconPos;
        m_icon.up = showThisTarget ? new Vector3(screenPos.x, screenPos.y, 0) - center : Vector3.up;
    }
}

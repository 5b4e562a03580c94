/*
 * Floating hit marker. Appear sets the text, a half-transparent colour, a starting scale and a
 * facing, then starts a coroutine. For one second the coroutine drifts and grows the marker, then
 * deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HitCanvas : MonoBehaviour
{
    public TextMeshProUGUI text;
    public float stringScale;
    float timer;
    public void Appear(float damage, Vector3 direction, Color clr)
    {
        // Damage is shown in thousandths, so 0.0125 becomes 12 after truncation.
        text.text = ((int)(damage * 1000)).ToString();
        clr.a = 0.5f;
        text.color = clr;
        // The clamp to 0.1–100 gives a 0.0125 hit a scale of 0.1.
        float scale = Mathf.Clamp(damage, 0.1f, 100);
        transform.localScale = Vector3.one * scale;
        // Zeroing y keeps the marker upright while it faces the horizontal hit direction.
        direction.y = 0;
        transform.LookAt(transform.position + direction);
        timer = Time.time;
        StartCoroutine(EnlargeCanvas(scale));
    }
    public void Appear(string _text, Vector3 direction, Color clr)
    {
        text.text = _text;
        clr.a = 0.5f;
        text.color = clr;
        transform.localScale = Vector3.one * stringScale;
        direction.y = 0;
        transform.LookAt(transform.position + direction);
        timer = Time.time;
        StartCoroutine(EnlargeCanvas(stringScale));
    }
    IEnumerator EnlargeCanvas(float scale)
    {
        while (Time.time - timer <= 1)
        {
            // During the first 0.25 seconds it moves forward scale*2 units each frame. All the
            // while, its size eases 20% per frame toward ten times the start.
            if (Time.time - timer <= 0.25f)
            {
                transform.Translate(transform.forward * scale * 2, Space.World);
            }
            float lscl = transform.localScale.x;
    
            lscl = Mathf.Lerp(lscl, scale * 10, 0.2f);
            transform.localScale = Vector3.one * lscl;
            yield return null;
        }
        gameObject.SetActive(false);
    }
}

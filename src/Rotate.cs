using UnityEngine;

/// <summary>
/// Spins this object continuously at the given per-axis rate.
/// </summary>
public class Rotate : MonoBehaviour
{
	public Vector3 rotation;
	
	// Update is called once per frame
	void Update ()
	{
		// Scaled by deltaTime, so rotation is in degrees per second whatever the frame rate.
		this.transform.Rotate(rotation*Time.deltaTime);		
	}
}

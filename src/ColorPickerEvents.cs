/*
 * Declares UnityEvent types carrying a Color or three floats; only the Color event is
 * serializable.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color> 
{
}

public class HSVChangedEvent : UnityEvent<float,float,float> 
{
}

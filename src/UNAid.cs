/*
 * Abstract base that holds an aid's data: name, description, level, indices and a bought flag.
 */
using TMPro;
using UnityEngine;

public abstract class UNAid : MonoBehaviour
{
    public string description;
    public string aidName;
    public int aidLevel;
    public int aidIndex;
    public int ancestorIndex;

    [HideInInspector]public bool bought;
}

/*
 * On start, copies sortingOrder, 1 by default, to this object's MeshRenderer if it has one.
 */
using UnityEngine;

public class SetSortingOrder : MonoBehaviour
{
    public int sortingOrder = 1;

    void Start()
    {
        MeshRenderer mesh = GetComponent<MeshRenderer>();

        if (mesh != null)
            mesh.sortingOrder = sortingOrder;
    }
}

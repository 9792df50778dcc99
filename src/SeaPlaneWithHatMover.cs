/*
 * Each frame, including in edit mode, places seaPlaneWithHat at this object's position, with its
 * height raised to at least 0.1.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SeaPlaneWithHatMover : MonoBehaviour
{
    public Transform seaPlaneWithHat;

    void Update()
    {
        if (seaPlaneWithHat != null)
        {
            var v = transform.position;
            v.y = Mathf.Max(v.y, 0.1f);
            seaPlaneWithHat.position = v;
        }
    }
}

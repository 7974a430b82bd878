/*
 * Each frame, yaws the object so its forward axis points horizontally away from the camera,
 * ignoring any height difference.
 */
using UnityEngine;

public class BillboardScript : MonoBehaviour
{
    public Transform billboardCamera;

    void LateUpdate()
    {
        Vector3 camPos = Vector3.Scale(billboardCamera.position, new Vector3(1, 0, 1)) + new Vector3(0, transform.position.y, 0);
        Vector3 dir = (-camPos + transform.position).normalized;
        transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
    }
}

/*
 * Positions and aims the camera each LateUpdate in one of two modes, which PlayerScript sets
 * through SwitchState. In third person, camera input yaws targetPoint, and the camera heads for a
 * spot behind, above and beside it, kept in front of walls. It then looks between head and waist
 * with a fixed roll. In first person it heads for a point just ahead of the head and adds move
 * input to its own angles. Both modes ease position with SmoothDamp and ease the field of view
 * toward the mode's value.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    public PlayerScript player;
    public Camera cam;
    public float roll = 5;

    [Header("Player Pivot Points")]
    public Transform headPoint;
    public Transform targetPoint;
    public Transform waistPoint;

    public float distFromPlayer = 5;
    public float heightFromPlayer = 1;
    public float smooth = 3;

    public enum CameraStates {ThirdPerson, FirstPerson}
    [Header("Camera Settings")]
    public CameraStates currentCameraState = CameraStates.ThirdPerson;

    [Space(10)] public float horizCamSpeed = 25;
    public float vertCamSpeed = 25;
    public float horizOffsetFromPlayer = 0;

    public float horizAngleAroundPlayer = 0;
    public float vertAngleAroundPlayer = 0;

    [Header("Transition States")]
    public float tp_fov = 60;
    public float fp_fov = 90;
    public float fov_smooth = 9;

    public float fp_sensitivity = 50;

    private Vector3 originalRotation;

    void LateUpdate()
    {
        Vector3 targetPos;
        switch (currentCameraState) {
            case CameraStates.ThirdPerson:
                Transform target = targetPoint;

                // Holds only this frame's yaw step, not a running total; the wrap turns a step of
                // -0.5 into 359.5, which is the same rotation. The orbit angle itself accumulates
                // in targetPoint's rotation.
                horizAngleAroundPlayer = player.player.GetAxis("CameraMoveHorizontal") * horizCamSpeed * Time.deltaTime;
                if (horizAngleAroundPlayer > 360) horizAngleAroundPlayer -= 360;
                if (horizAngleAroundPlayer < 0) horizAngleAroundPlayer += 360;

                target.rotation *= Quaternion.Euler(0, horizAngleAroundPlayer, 0);

                // Sets targetPoint back to its parent's orientation.
                if (player.player.GetButtonDown("CamReset")) {
                    target.localRotation = Quaternion.identity;
                }

                // With the defaults 5, 1 and 0, the goal is 5 units behind targetPoint along its
                // forward and 1 unit up along its up.
                targetPos = target.position
                            - (target.forward * distFromPlayer)
                            + (target.up * heightFromPlayer)
                            + (target.right * horizOffsetFromPlayer);

                Debug.DrawRay(targetPoint.position, -targetPoint.forward * distFromPlayer, Color.blue);
                Debug.DrawRay(targetPoint.position - targetPoint.forward * distFromPlayer, Vector3.up * heightFromPlayer, Color.red);
                Debug.DrawRay(targetPoint.position - targetPoint.forward * distFromPlayer + (Vector3.up * heightFromPlayer), (targetPoint.right * horizOffsetFromPlayer), Color.green);

                // The linecast starts at the head, so a wall between head and goal pulls the goal
                // in.
                CompensateForWalls(headPoint.position, ref targetPos);

                break;
            default:
            case CameraStates.FirstPerson:
                targetPos = headPoint.position + (headPoint.forward * 0.1f);

                // Input adds to the camera's current angles each frame: vertical move input
                // pitches (negated), and horizontal move input yaws, at fp_sensitivity degrees per
                // second.
                originalRotation = transform.eulerAngles;
                Vector3 speed = new Vector3();
                float rotH = player.player.GetAxis("MoveHorizontal") * fp_sensitivity * Time.deltaTime; //horizontal rotation
                float rotV = -player.player.GetAxis("MoveVertical") * fp_sensitivity * Time.deltaTime; //vertical rotation
                speed.x = rotV;
                speed.y = rotH;

                transform.localRotation = Quaternion.Euler(originalRotation + speed);
                break;
        }

        // Runs in both modes, so the camera also trails the head in first person; smooth is the
        // SmoothDamp smoothing time.
        SmoothPosition(transform.position, targetPos);

        if (currentCameraState == CameraStates.ThirdPerson) {
            transform.LookAt((headPoint.position + waistPoint.position) / 2);
            transform.rotation *= Quaternion.Euler(new Vector3(0, 0, roll));
        }

        // Frame-rate dependent ease: at 60 fps with fov_smooth 9, each frame closes 15% of the
        // gap.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, currentCameraState == CameraStates.ThirdPerson ? tp_fov : fp_fov, Time.deltaTime * fov_smooth);
    }

    /// <summary>
    /// SmoothDamp's velocity, carried from frame to frame.
    /// </summary>
    Vector3 velocityCamSmooth = Vector3.zero;

    void SmoothPosition(Vector3 fromPos, Vector3 toPos) {
        transform.position = Vector3.SmoothDamp(fromPos, toPos, ref velocityCamSmooth, smooth);
    }

    /// <summary>
    /// Only layer 9 (mask 1 &lt;&lt; 9) counts as wall. On a hit the goal moves to the hit point
    /// horizontally but keeps its own height.
    /// </summary>
    void CompensateForWalls(Vector3 fromObject, ref Vector3 toTarget) {
        RaycastHit wallHit = new RaycastHit();
        if (Physics.Linecast(fromObject, toTarget, out wallHit, 1 << 9)) {
            Debug.DrawRay(wallHit.point, Vector3.left, Color.red);

            toTarget = new Vector3(wallHit.point.x, toTarget.y, wallHit.point.z);
        }
    }

    public void SwitchState(CameraStates camState) {
        currentCameraState = camState;
    }
}

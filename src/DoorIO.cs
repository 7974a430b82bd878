/*
 * Door whose pivot swings about Y at each activation.
 */
using UnityEngine;

public class DoorIO : IOComponent
{
    public Transform rotatePivot;
    public float rotYTarget = 90;
    public float rotSmooth = 5;

    public bool going = false;
    public bool open = false;
    private float target = 90;

    public override void Activate() {
        base.Activate();

        open = !open;
        // Rotate is relative: with rotYTarget 90, opening turns 270 and closing turns 90, which
        // add to 360 and return to the start.
        target = !open ? rotYTarget : 360 - rotYTarget;

        rotatePivot.Rotate(new Vector3(0, target, 0));
    }
}

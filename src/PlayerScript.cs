/*
 * Reads input from Rewired player 0 and drives the character in one of two modes while active. In
 * third person, horizontal input turns the body and vertical input sets Rigidbody velocity along
 * its forward. The stick's angle is also stored as facingAngle. In first person the player drags
 * cables between IO nodes: pressing Interact while aiming at a node starts a drag, and releasing
 * over another node calls ConnectIO. ToggleCrosslink swaps modes and switches the camera, body
 * sprite, reticle and cable visibility together.
 */
using UnityEngine;
using Rewired;

public class PlayerScript : MonoBehaviour
{
    #region VARIABLES
    public enum ControlStates { ThirdPerson, FirstPerson }

    /// <summary>
    /// While false, all input is ignored; MenuTransition sets it true.
    /// </summary>
    public bool active = true;

    //Movement
    [Header("Movement Variables")]
    public float playerSpeed = 1;
    public float rotSpeed = 1;

    //Main Camera
    [Space(10)]
    public CameraScript cam;

    //Player Graphics
    public GameObject spritePlane;

    [Header("IO System")]
    public bool currentlyInteracting = false;
    public IOComponent currentIOInteracting;
    public LineRenderer LineRender_currentInteract;
    public GameObject crosslinkReticle;

    [Header("Player States")]
    public ControlStates currentControlState = ControlStates.ThirdPerson;
    public bool switchState = false;
    public float facingAngle = 0f;

    #region REWIRED_VARIABLES
    private int playerId = 0; //Rewired player Id 0
    public Player player = null;
    #endregion

    #region PLAYER_COMPONENTS
    Rigidbody rb;
    #endregion
    #endregion

    void Awake()
    {
        Cursor.visible = false;
        // Fetched in Awake; CameraScript and MenuTransition read this field in their own updates.
        player = ReInput.players.GetPlayer(playerId);
        rb = gameObject.GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (active) {
            //FORWARD AND BACK BASED MOVEMENT, SCALED WITH FORWARD AND INPUT x
            if (currentControlState == ControlStates.ThirdPerson) {
                // Full forward input with playerSpeed 1 gives 1 unit per second along the body's
                // forward.
                Vector3 move = transform.forward * player.GetAxis("MoveVertical") * playerSpeed;
                // rotSpeed is in degrees per second at full horizontal input.
                transform.rotation *= Quaternion.Euler(new Vector3(0, player.GetAxis("MoveHorizontal") * rotSpeed * Time.deltaTime, 0));

                // Velocity is set directly, in units per second, and keeps its vertical part so
                // gravity still acts; in first person any earlier velocity stays as it was.
                rb.velocity = new Vector3(move.x, rb.velocity.y, move.z);

                // This is the stick's angle, not the body's: right gives 90, back gives 180, left
                // gives -90 and wraps to 270, and no input gives 0.
                facingAngle = Mathf.Atan2(player.GetAxis("MoveHorizontal"), player.GetAxis("MoveVertical")) * Mathf.Rad2Deg;
                if (facingAngle > 360) facingAngle -= 360;
                if (facingAngle < 0) facingAngle += 360;
            } else if (currentControlState == ControlStates.FirstPerson) {
                if (!currentlyInteracting) {
                    if (player.GetButtonDown("Interact")) {
                        Debug.Log("INTERACT");
                        RaycastHit ioHit = new RaycastHit();

                        // Casts from the camera along its forward with unlimited range, hitting
                        // only layer 11 (mask 1 << 11). The hit object needs an IOComponent and a
                        // LineRenderer.
                        if (Physics.Raycast(cam.transform.position, cam.transform.forward, out ioHit, Mathf.Infinity, 1 << 11)) {
                            currentIOInteracting = ioHit.transform.gameObject.GetComponent<IOComponent>();
                            currentlyInteracting = true;

                            //Raycast hit
                            LineRender_currentInteract = ioHit.transform.gameObject.GetComponent<LineRenderer>();
                            if (currentIOInteracting.lrPoint) {
                                LineRender_currentInteract.SetPosition(0, currentIOInteracting.lrPoint.position);
                            } else {
                                LineRender_currentInteract.SetPosition(0, currentIOInteracting.transform.position);
                            }
                            LineRender_currentInteract.SetPosition(1, cam.transform.position + (cam.transform.forward * 2));
                            LineRender_currentInteract.enabled = true;

                            //Disable incoming and outgoing lines
                            switch (currentIOInteracting.io) {
                                case IOComponent.IO.All:
                                    try { currentIOInteracting.sendCurrent.lineRenderer.enabled = false; } catch { }
                                    break;
                                case IOComponent.IO.Input:
                                    try { currentIOInteracting.receivedCurrent.lineRenderer.enabled = false; } catch { }
                                    break;
                                case IOComponent.IO.Output:
                                    try { currentIOInteracting.sendCurrent.lineRenderer.enabled = false; } catch { }
                                    break;
                            }

                            Debug.DrawLine(transform.position, ioHit.transform.position, Color.green, 2);
                        }
                    }
                } else {
                    //Line Renderer should follow the player's crosshair
                    LineRender_currentInteract.SetPosition(1, cam.transform.position + (cam.transform.forward * 2));

                    //Check for release of interact
                    if (player.GetButtonUp("Interact")) {
                        Debug.Log("INTERACT Released");

                        //Turn off renderer
                        LineRender_currentInteract.enabled = false;

                        RaycastHit ioHit = new RaycastHit();

                        // If the release hits no node, the drag state stays set with its line
                        // hidden, so a later release over a node still completes the link.
                        if (Physics.Raycast(cam.transform.position, cam.transform.forward, out ioHit, Mathf.Infinity, 1 << 11)) {
                            currentIOInteracting.ConnectIO(ioHit.transform.gameObject.GetComponent<IOComponent>());
                            currentIOInteracting = null; //Remove reference to current interacting
                            currentlyInteracting = false; //Remove user interaction lock
                        }
                    }
                }
            }

            if (player.GetButtonDown("ToggleCrosslink")) {
                Debug.Log("TOGGLING CROSSLINK");
                // A drag in progress ends with the view: its line hides and the lock lifts.
                if (currentlyInteracting) {
                    LineRender_currentInteract.enabled = false;
                    currentIOInteracting = null;
                    currentlyInteracting = false;
                }
                ToggleControlState();
                switchState = false;
            }

            Debug.DrawRay(transform.position + Vector3.up, transform.forward * 3, Color.red);
        }
    }

    /// <summary>
    /// Both directions change four things in step: control state, sprite visibility, camera state
    /// and cable visibility. Any other state falls into the first-person branch, which switches to
    /// third person.
    /// </summary>
    public void ToggleControlState() {
        switch (currentControlState) {
            case ControlStates.ThirdPerson:
                currentControlState = ControlStates.FirstPerson;

                spritePlane.GetComponent<SpriteRenderer>().enabled = false;

                cam.SwitchState(CameraScript.CameraStates.FirstPerson);

                ToggleCrosslinkLines(true);

                // Clears the roll CameraScript adds in third person. First-person rotation builds
                // on the current angles, so the roll would otherwise stay.
                cam.transform.rotation = Quaternion.Euler(new Vector3(cam.transform.eulerAngles.x, cam.transform.eulerAngles.y, 0));

                Debug.Log("Switched state to FIRST PERSON!");

                break;
            default:
            case ControlStates.FirstPerson:
                currentControlState = ControlStates.ThirdPerson;

                spritePlane.GetComponent<SpriteRenderer>().enabled = true;

                cam.SwitchState(CameraScript.CameraStates.ThirdPerson);

                ToggleCrosslinkLines(false);

                Debug.Log("Switched state to THIRD PERSON!");

                break;
        }
    }

    /// <summary>
    /// Cables live on senders, so only All or Output nodes with an outgoing link are shown or
    /// hidden. Every object tagged IOobject must carry an IOComponent.
    /// </summary>
    void ToggleCrosslinkLines(bool state) {
        crosslinkReticle.SetActive(state);
        foreach (GameObject o in GameObject.FindGameObjectsWithTag("IOobject")) {
            IOComponent c = o.GetComponent<IOComponent>();
            if (c.io == IOComponent.IO.All || c.io == IOComponent.IO.Output) {
                if (c.sendCurrent) {
                    c.lineRenderer.enabled = state;
                }
            }
        }
    }

    /// <summary>
    /// Rotates stick input into the camera's yaw and returns its signed angle from the root's
    /// forward, scaled to -1..1 and multiplied by rotSpeed and deltaTime. speedOut is the squared
    /// stick length, so a full diagonal gives 2.
    /// </summary>
    public void StickToWorldSpace(Transform root, Transform camera, ref float directionOut, ref float speedOut)
    {
        Vector3 rootDirection = root.forward;

        //Move side to side
        Vector3 stickDirection = new Vector3(player.GetAxis("Horizontal"), 0, player.GetAxis("Vertical"));
        speedOut = stickDirection.sqrMagnitude;

        Vector3 CameraDirection = camera.forward;
        // Dropping the vertical part keeps the camera's pitch out of the shift.
        CameraDirection.y = 0.0f;
        Quaternion referentialShift = Quaternion.FromToRotation(Vector3.forward, CameraDirection);
        Vector3 moveDirection = referentialShift * stickDirection;

        Vector3 axisSign = Vector3.Cross(moveDirection, rootDirection);

        Debug.DrawRay(new Vector3(root.position.x, root.position.y + 2.0f, root.position.z), stickDirection, Color.blue);

        // Root facing +z and a move toward +x give cross y = -1, so the angle is +90, which
        // becomes 0.5.
        float angle = Vector3.Angle(rootDirection, moveDirection) * (axisSign.y >= 0 ? -1.0f : 1.0f);
        angle /= 180;

        directionOut = angle * rotSpeed * Time.deltaTime;
    }
}

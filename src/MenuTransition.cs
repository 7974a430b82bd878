/*
 * Waits for the first AnyButton press, then hands control to the player and eases this object
 * toward endPos. It disables itself once it is within 0.025 units.
 */
using UnityEngine;

public class MenuTransition : MonoBehaviour
{
    public Vector3 startPos;
    public Vector3 endPos;

    public float smooth = 1;

    [Space(10)]
    public bool transitionEnded = false;

    [Header("Stuff to control post transition")]
    public PlayerScript player;
    bool transitioning = false;

    Vector3 targetPosition;
    bool hasTransitionedAlready = false;

    void Awake()
    {
        // Overwrites any inspector value with the starting position.
        startPos = transform.position;
    }

    void Update()
    {
        if (player.player.GetButtonDown("AnyButton") && !hasTransitionedAlready)
            BeginTransition();

        if (transitioning) {
            // Each frame covers smooth × deltaTime of the remaining distance, so the object never
            // lands exactly; the 0.025 threshold ends the move.
            transform.position = Vector3.Lerp(transform.position, endPos, smooth * Time.deltaTime);

            if ((transform.position - endPos).magnitude < 0.025f) {
                transitionEnded = true;
            }
        }

        if (transitionEnded) {
            transitioning = false;
            transitionEnded = false;
            gameObject.SetActive(false);
        }
    }

    public void BeginTransition() {
        transitioning = true;
        player.active = true;

        hasTransitionedAlready = true;
    }
}

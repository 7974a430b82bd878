/*
 * Fires its linked IOComponent from player presence: on entry for a plain trigger, or for a
 * button, on an Interact press inside the volume while in third person.
 */
using UnityEngine;
using Rewired;

public class TriggerVolume : MonoBehaviour
{
    [HideInInspector]
    public IOComponent connection;
    private bool useButton;

    #region REWIRED_VARIABLES
    [HideInInspector]
    public Player player;
    private int playerId = 0;
    #endregion

    void Start()
    {
        player = ReInput.players.GetPlayer(playerId);

        // connection is set by IOComponent.Awake; isButton is read only once here, so later
        // changes are ignored.
        useButton = connection.isButton;
    }

    void OnTriggerEnter(Collider other)
    {
        // Fires only while the node still uses a trigger and points back at this volume.
        if (other.CompareTag("Player") && connection.useTrigger && connection.triggerVolume == this) {
            Debug.Log("Player has entered Trigger " + transform.gameObject.name);

            if (!useButton) {
                connection.ReceivedSignal();
            }
        }
    }

    void OnTriggerStay(Collider other) {
        if (other.CompareTag("Player") && connection.useTrigger && connection.triggerVolume == this) {
            if (useButton && player.GetButtonDown("Interact")) {
                if (other.gameObject.GetComponentInParent<PlayerScript>().currentControlState == PlayerScript.ControlStates.ThirdPerson) {
                    connection.ReceivedSignal();
                }
            }
        }
    }
}

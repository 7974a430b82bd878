/*
 * Toggles the interactable object on or off at each activation.
 */
using UnityEngine;

public class LightIO : IOComponent
{
    [Header("Interactable Object")]
    public GameObject interactable;

    public override void Activate() {
        base.Activate();

        interactable.SetActive(!interactable.activeSelf);
    }
}

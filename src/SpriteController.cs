/*
 * Picks a sprite sheet index from the player's facingAngle using equal sectors centred on
 * multiples of sheetAngle, and feeds it and the Rigidbody speed to the Animator.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteController : MonoBehaviour
{
    [Space(10)]
    public List<Sprite> spriteSheets = new List<Sprite>();

    public float currentAngle;

    public int spriteSheetNumber;
    Rigidbody rb;
    public PlayerScript player;

    int sheetCount;
    int sheetAngle;
    float sheetAngleHalf;

    public enum SpriteStates { Idle, Walk, Run }
    public SpriteStates spriteState = SpriteStates.Idle;

    public Animator animator;

    void Awake()
    {
        rb = gameObject.GetComponent<Rigidbody>();

        sheetCount = spriteSheets.Count;
        // Integer division: 8 sheets give 45 and 22.5, and an empty list throws on division by
        // zero.
        sheetAngle = 360 / sheetCount;
        sheetAngleHalf = sheetAngle / 2f;
    }

    void LateUpdate()
    {
        currentAngle = player.facingAngle;
        if (currentAngle > 360) currentAngle -= 360;
        if (currentAngle < 0) currentAngle += 360;

        // With 8 sheets, 10 falls in (-22.5, 22.5) and gives index 0, while 350 falls in the extra
        // ninth sector (337.5, 382.5), which maps back to 0. An angle exactly on a boundary
        // matches no sector and keeps the last index.
        for (int i = 1; i <= sheetCount + 1; i++) {
            float current = ((i - 1) * sheetAngle) - sheetAngleHalf, next = (i * sheetAngle) - sheetAngleHalf;
            if (current < currentAngle && currentAngle < next) {
                spriteSheetNumber = (i > sheetCount) ? 0 : i - 1;
                break;
            }
        }

        animator.SetFloat("Velocity", rb.velocity.magnitude);
        animator.SetFloat("SheetIndex", spriteSheetNumber);
    }
}

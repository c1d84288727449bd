/*
 * A layered sprite that copies the character's frame choice: given the direction and walk state
 * from the animator, it picks the matching idle or walk sprite from its own direction list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GBC;

public class MultiDirectionalOverlaySprite : ManagedBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    public List<MultiDirectionalCharacterAnimator.DirectionSprites> sprites;

    public void MatchCharacter(LookDirection dir, bool idle, bool leftFootForward)
    {
        // Same lookup rule as the animator: this list needs an entry for each direction the
        // character faces, since Find yields null otherwise.
        MultiDirectionalCharacterAnimator.DirectionSprites directionSprites = sprites.Find((MultiDirectionalCharacterAnimator.DirectionSprites x) => x.direction == dir);
        if (idle)
        {
            spriteRenderer.sprite = directionSprites.idle;
        }
        else
        {
            spriteRenderer.sprite = (leftFootForward ? directionSprites.walk1 : directionSprites.walk2);
        }
    }
}

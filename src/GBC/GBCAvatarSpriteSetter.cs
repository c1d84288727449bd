/*
 * Dresses a character in head and body sprite sheets chosen by figurine type, loaded from
 * Resources. UpdateSprites loads one sheet for the head and one for the body, and
 * AssignSheetToDirList splits each into per-direction idle and walk frames. It then tells the
 * child animator to refresh. Start applies the saved avatar unless displayPlayerOnStart is off, so
 * mirror images and similar objects can be given other types.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class GBCAvatarSpriteSetter : ManagedBehaviour
    {
        [SerializeField]
        private MultiDirectionalCharacterAnimator body;
        [SerializeField]
        private MultiDirectionalOverlaySprite head;

        private const string ASSET_PATH = "Art/GBC/Overworld/CharacterSprites/gbc_char_";

        [SerializeField]
        private bool displayPlayerOnStart = true;
        private void Start()
        {
            if (displayPlayerOnStart)
            {
                UpdateSprites
                    (
                     SaveManager.SaveFile.AvatarHead,
                     SaveManager.SaveFile.AvatarBody
                    );
            }
        }

        public void UpdateSprites(CompositeFigurine.FigurineType headType, CompositeFigurine.FigurineType bodyType)
        {
            // The path is ASSET_PATH, then the lowercase enum name, then "_head". For example, a
            // type named Abc loads "gbc_char_abc_head" under that folder.
            Sprite[] headSheet = Resources.LoadAll<Sprite>(GBCAvatarSpriteSetter.ASSET_PATH + headType.ToString().ToLowerInvariant() + "_head");
            AssignSheetToDirList(this.head.sprites, headSheet);

            Sprite[] bodySheet = Resources.LoadAll<Sprite>(GBCAvatarSpriteSetter.ASSET_PATH + bodyType.ToString().ToLowerInvariant() + "_body");
            AssignSheetToDirList(this.body.sprites, bodySheet);

            // Only the first MultiDirectionalCharacterAnimator found in the children is refreshed
            // after both lists change.
            GetComponentInChildren<MultiDirectionalCharacterAnimator>().UpdateSprites();
        }

        private void AssignSheetToDirList(List<MultiDirectionalCharacterAnimator.DirectionSprites> dirList, Sprite[] spriteArray)
        {
            // A missing or empty sheet leaves the existing sprites untouched.
            if (spriteArray != null && spriteArray.Length > 0)
            {
                // The sheet layout is three frames per direction in the order North, South, West,
                // East, starting at indices 0, 3, 6 and 9.
                AssignSprites(dirList.Find(x => x.direction == LookDirection.North), spriteArray, 0);
                AssignSprites(dirList.Find(x => x.direction == LookDirection.South), spriteArray, 3);
                AssignSprites(dirList.Find(x => x.direction == LookDirection.West), spriteArray, 6);
                AssignSprites(dirList.Find(x => x.direction == LookDirection.East), spriteArray, 9);
            }
        }

        private void AssignSprites(MultiDirectionalCharacterAnimator.DirectionSprites direction, Sprite[] spriteArray, int startIndex)
        {
            // Skips a direction that is missing from the list, and any direction whose three
            // frames the sheet cannot hold. For example, an 8-sprite sheet fills North and South,
            // but West needs index 8 and is skipped.
            if (direction != null && spriteArray.Length > startIndex + 2)
            {
                direction.idle = spriteArray[startIndex];
                direction.walk1 = spriteArray[startIndex + 1];
                direction.walk2 = spriteArray[startIndex + 2];
            }
        }
    }
}

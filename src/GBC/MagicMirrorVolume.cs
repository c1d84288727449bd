/*
 * Swaps the player's look with the figure shown in a mirror when the player walks into it. Start
 * and RefreshMirrorAvatar roll random head and body types and show them in the mirror. On
 * collision the mirror takes the player's saved look and the player takes the rolled one, written
 * to the save and the player's sprites. The player is then moved back and the mirror rolls a new
 * figure.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class MagicMirrorVolume : PlayerCollisionVolume
    {
        [SerializeField]
        private PlayerMirrorImage mirrorImage;

        [SerializeField]
        private GBCAvatarSpriteSetter mirrorSpriteSetter;

        private CompositeFigurine.FigurineType head;
        private CompositeFigurine.FigurineType body;

        private void Start()
        {
           this.RefreshMirrorAvatar();
        }

        protected override void OnPlayerCollision()
        {
            AudioController.Instance.PlaySound2D("creepy_rattle_lofi", MixerGroup.GBCSFX, 1f, 0f, null, null, null, null, false);
            // The mirror must be redrawn before the save is overwritten. Otherwise it would read
            // the new values and show the rolled look instead of the player's old one.
            this.mirrorSpriteSetter.UpdateSprites(SaveData.Data.playerAvatarHead, SaveData.Data.playerAvatarBody);
            SaveData.Data.playerAvatarHead = this.head;
            SaveData.Data.playerAvatarArms = this.body;
            SaveData.Data.playerAvatarBody = this.body;
            Singleton<PlayerMovementController>.Instance.GetComponentInChildren<GBCAvatarSpriteSetter>().UpdateSprites(this.head, this.body);

            StartCoroutine(MoveAwayThenRefresh());
        }

        IEnumerator MoveAwayThenRefresh()
        {
            // The new figure is rolled only after the auto-move has finished.
            yield return Singleton<PlayerMovementController>.Instance.AutoMove(Vector3.down * 0.3f);
            RefreshMirrorAvatar();
            yield break;
        }

        private void RefreshMirrorAvatar()
        {
            this.head = CompositeFigurine.RandomType();
            this.body = CompositeFigurine.RandomType();

            this.mirrorSpriteSetter.UpdateSprites(this.head, this.body);
        }
    }
}

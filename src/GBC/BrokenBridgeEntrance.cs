/*
 * Draws a bridge sprite for a zone entrance and gates entry on story progress. Start chooses the
 * fixed or broken sprite, and TryEnterZone applies the same BridgeFixed test before entering the
 * zone. After entering, a short delayed callback halts the player and records this object's name
 * as the saved overworld node.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class BrokenBridgeEntrance : ZoneEntrance
    {
        private void Start()
        {
            this.bridgeRenderer.sprite = (BridgeFixed() ? this.bridgeFixed : this.bridgeBroken);
        }

        /// <summary>
        /// Does nothing once BridgeFixed is true. Otherwise it enters the zone at once, and after
        /// 0.15 seconds it stops the player and saves the position.
        /// </summary>
        public void TryEnterZone()
        {
            if (!BridgeFixed())
            {
                EnterZone();
                CustomCoroutine.WaitThenExecute(0.15f, delegate ()
                {
                    OverworldPlayerController.Instance.StopInPlace();
                    SaveData.Data.overworldNode = base.gameObject.name;
                });

            }
        }

        [SerializeField]
        private SpriteRenderer bridgeRenderer;

        [SerializeField]
        private Sprite bridgeBroken;

        [SerializeField]
        private Sprite bridgeFixed;

        /// <summary>
        /// True when either of the two story events is completed. Start and TryEnterZone both read
        /// it, so the sprite and entry rule follow the same state.
        /// </summary>
        private bool BridgeFixed()
        {
            return StoryEventsData.EventCompleted(StoryEvent.GBCGrimoraDefeated) || StoryEventsData.EventCompleted(StoryEvent.GBCLeshyDefeated);
        }
    }
}

/*
 * When OnTransportToPlane is called, a coroutine turns off the battle NPC's trigger collider and
 * player movement. It snaps the wizard sprite to its start marker, waits one second, then slides
 * the sprite to the end marker over 0.3 s while asking the NPC to start its encounter.
 */
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class BlueWizardIntroEvent : ManagedBehaviour
    {
        [SerializeField]
        private CardBattleNPC npcBattle;

        [SerializeField]
        private Transform wizardSprite;
        [SerializeField]
        private Transform wizardStartMarker;
        [SerializeField]
        private Transform wizardEndMarker;

        public void OnTransportToPlane()
        {
            StartCoroutine(StartBattleEvent());
        }

        private IEnumerator StartBattleEvent()
        {
            npcBattle.GetComponent<BoxCollider2D>().enabled = false;
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);

            wizardSprite.position = wizardStartMarker.position;
            yield return new WaitForSeconds(1f);

            Pixelplacement.Tween.Position(wizardSprite, wizardEndMarker.position, 0.3f, 0f, Pixelplacement.Tween.EaseIn);
            // The encounter is requested right after the tween starts, without waiting for the 0.3
            // s slide to finish.
            npcBattle.TryStartEncounter();
        }
    }
}

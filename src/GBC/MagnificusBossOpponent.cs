/*
 * Defines a boss that has its own dialogue id and magic text box style. Its phase change only
 * plays one dialogue event. Start spawns the brush UI animation prefab at the world origin and
 * keeps its BrushUIAnimation component in BrushAnim for other code to use. Unlike the quill
 * animation, the brush object is left active when spawned. StartNewPhaseSequence is called from
 * the shared boss flow in PixelBossOpponent once a life is lost and lives remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class MagnificusBossOpponent : PixelBossOpponent
    {
        public BrushUIAnimation BrushAnim
        {
            get;
            private set;
        }

        protected override string DefeatedDialogueEventId
        {
            get
            {
                return "MagnificusBossBattleDefeated";
            }
        }

        protected override TextBox.Style TextBoxStyle
        {
            get
            {
                return TextBox.Style.Magic;
            }
        }

        private void Start()
        {
            this.SpawnBrushAnim();
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            yield return Phase2Sequence();
            yield break;
        }

        private IEnumerator Phase2Sequence()
        {
            yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("MagnificusBossPhase2", TextBoxStyle, DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop, true);
            yield break;
        }
        private void SpawnBrushAnim()
        {
            GameObject original = ResourceBank.Get<GameObject>("Prefabs/GBCUI/OpponentSpecific/BrushUIAnim");
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original);
            // Assigning a Vector2 sets z to 0 as well.
            gameObject.transform.position = Vector2.zero;
            this.BrushAnim = gameObject.GetComponent<BrushUIAnimation>();
        }

    }
}

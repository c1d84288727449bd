/*
 * Adapts a BattleScene so drawn talking cards can speak. It copies the card prefab with a live
 * stats layer in place of the paper one. It also copies the render camera's live camera and gives
 * it a text child and a CharacterFace, then creates a dialogue handler object. Each copy is made
 * into a prefab with EngineHost.MakePrefab and written back into the spawner or render camera, so
 * later spawns use it.
 */
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using Tests.Battle;
using UnityEngine;

namespace Tests.Sigils
{
    /// <summary>
    /// What a battle table needs for talking cards: card faces drawn live by the card render
    /// camera, whose live camera holds the talking card's text and face, and the dialogue handler.
    /// Pass to BattleScene.Build (or call inside its extra).
    /// </summary>
    public static class TalkingCardTable
    {
        public static void Add(BattleScene s)
        {
            // Instantiate works on a copy; the copy, not s.CardPrefab, becomes the spawner's new
            // playable card prefab.
            GameObject card = Object.Instantiate(s.CardPrefab);
            // DestroyImmediate removes the paper layer at once, before the copy is made into a
            // prefab.
            Object.DestroyImmediate(card.GetComponentInChildren<PaperRenderStatsLayer>());
            card.GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<RenderLiveStatsLayer>();
            BattleScene.SetField(s.Spawner, "playableCardPrefab", EngineHost.MakePrefab(card));

            // liveCardCameraPrefab is private, so it is read by reflection and then copied.
            GameObject liveCamera = Object.Instantiate((GameObject)typeof(CardRenderCamera).GetField("liveCardCameraPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(s.RenderCamera));
            // The text child carries a TextMeshPro, an Animator and a SequentialText.
            GameObject text = new GameObject("Text");
            text.transform.SetParent(liveCamera.transform);
            text.AddComponent<TextMeshPro>();
            text.AddComponent<Animator>();
            text.AddComponent<SequentialText>();
            CharacterFace face = new GameObject("Face").AddComponent<CharacterFace>();
            face.transform.SetParent(liveCamera.transform);
            BattleScene.SetField(face, "anim", face.gameObject.AddComponent<Animator>());
            BattleScene.SetField(face, "face", face.gameObject.AddComponent<SpriteRenderer>());
            // FacePart builds each face part as its own child object.
            BattleScene.SetField(face, "eyes", FacePart<CharacterEyes>(face, "Eyes"));
            BattleScene.SetField(face, "mouth", FacePart<CharacterMouth>(face, "Mouth"));
            BattleScene.SetField(face, "emotionSprites", new List<CharacterFace.EmotionSprites>());
            // The face's voice sound id is set to the stoat card voice.
            BattleScene.SetField(face, "voiceSoundId", "cardvoice_stoat");
            BattleScene.SetField(s.RenderCamera, "liveCardCameraPrefab", EngineHost.MakePrefab(liveCamera));
            new GameObject("TalkingCardDialogueHandler").AddComponent<TalkingCardDialogueHandler>();
        }

        /// <summary>
        /// Creates a child of the face with the given name and a SpriteRenderer, then adds the part
        /// component T and returns it.
        /// </summary>
        private static T FacePart<T>(CharacterFace face, string name) where T : Component
        {
            GameObject part = new GameObject(name);
            part.transform.SetParent(face.transform);
            part.AddComponent<SpriteRenderer>();
            return part.AddComponent<T>();
        }
    }
}

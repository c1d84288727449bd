/*
 * Loads another scene when the player walks into this trigger. Entry freezes the player, then
 * fades the screen and music out. After 0.7 seconds it writes the arrival position, a north facing
 * and the scene id into SaveData, and loads the scene. The save is written before the load so that
 * PlayerMovementController.Start in the new scene can read it.
 */
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class SceneTransitionVolume : PlayerCollisionVolume
    {
        [SerializeField]
        private string sceneId;

        [SerializeField]
        private Transform enterPositionMarker;

        protected override void OnPlayerCollision()
        {
            // Movement is frozen right away, before the fade starts.
            Singleton<PlayerMovementController>.Instance.enabled = false;
            StartCoroutine(TransitionSequence());
        }

        IEnumerator TransitionSequence()
        {
            Singleton<CameraEffects>.Instance.FadeOut();
            AudioController.Instance.PlaySound2D("chipDelay_1", MixerGroup.GBCSFX);
            AudioController.Instance.FadeOutLoop(0.4F);
            yield return new WaitForSeconds(0.7F);

            ChangeScene();
        }

        void ChangeScene()
        {
            SetSaveData();
            SceneLoader.Load(sceneId);
        }

        void SetSaveData()
        {
            // If the marker sits exactly at (0,0), the new scene's Start ignores this value
            // because zero means "no saved position".
            SaveData.Data.overworldIndoorPosition = enterPositionMarker.position;
            SaveData.Data.overworldIndoorLookDirection = LookDirection.North;
            SaveData.Data.overworldScene = sceneId;
        }
    }
}

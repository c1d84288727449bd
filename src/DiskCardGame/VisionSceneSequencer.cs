/*
 * Runs a timed vision scene, about 17 seconds long. Start fades a "flashSound" object to silence
 * if one exists, aims and slowly zooms the painting camera using the first config whose story
 * event is incomplete, and starts SceneSequence. That coroutine fades in wind, clears the white
 * screen, fires the step_aside trigger, whites the screen out again and loads Part1_Cabin.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Pixelplacement;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DiskCardGame
{
    public class VisionSceneSequencer : ManagedBehaviour
    {
        [Serializable]
        public class PaintingCameraConfig
        {
            public StoryEvent activeBeforeEvent;

            public Vector3 cameraRotation;
            public Vector3 positionMarkerOffset;

            public Transform positionMarker;
            public float zoomDistance;
        }

        [SerializeField]
        private List<PaintingCameraConfig> cameraConfigs;

        [Header("References")]
        [SerializeField]
        private Animator magnificusAnim;

        [SerializeField]
        private Camera paintingCamera;

        private void Start()
        {
            GameObject witchSound = GameObject.Find("flashSound");
            if (witchSound != null)
            {
                AudioController.Instance.FadeSourceVolume(witchSound.GetComponent<AudioSource>(), 0f, 2f);
            }
            
            ConfigurePaintingCamera();
            StartCoroutine(SceneSequence());
        }

        private void ConfigurePaintingCamera()
        {
            PaintingCameraConfig chosenConfig = null;
            // List order is priority: the first config whose activeBeforeEvent is not completed
            // wins, and if every event is completed the camera is left untouched.
            foreach (PaintingCameraConfig config in cameraConfigs)
            {
                if (!StoryEventsData.EventCompleted(config.activeBeforeEvent))
                {
                    chosenConfig = config;
                    break;
                }
            }

            if (chosenConfig != null)
            {
                paintingCamera.transform.position = chosenConfig.positionMarker.position + chosenConfig.positionMarkerOffset;
                paintingCamera.transform.eulerAngles = chosenConfig.cameraRotation;

                // The target lies zoomDistance along the camera's forward after placement; for
                // example, 2 moves it 2 units straight ahead, reached by an ease-out tween over 20
                // seconds.
                Vector3 targetPosition = paintingCamera.transform.position + paintingCamera.transform.forward * chosenConfig.zoomDistance;
                Tween.Position(paintingCamera.transform, targetPosition, 20f, 0f, Tween.EaseOut, Tween.LoopType.None);
            }
        }

        private IEnumerator SceneSequence()
        {
            AudioController.Instance.SetLoopAndPlay("wind_blow", 0, true);
            // The loop starts at zero volume so the fade-in to 0.6 begins from silence.
            AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
            AudioController.Instance.FadeInLoop(5f, 0.6f, 0);
            
            ViewManager.Instance.SwitchToView(View.FirstPerson, true, true);
            InteractionCursor.Instance.SetEnabled(false);
            InteractionCursor.Instance.SetHidden(true);
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearWhite);
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 0.5f);
            
            yield return new WaitForSeconds(9f);
            
            magnificusAnim.SetTrigger("step_aside");
            yield return new WaitForSeconds(4f);
            
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 2f);
            
            AudioController.Instance.FadeOutLoop(5f, 0);
            
            yield return new WaitForSeconds(3f);
            
            AsyncOperation asyncOp = SceneLoader.StartAsyncLoad("Part1_Cabin");
            // Scene activation is held off so the load can progress during the final one-second
            // wait before SceneLoader.CompleteAsyncLoad takes it over.
            asyncOp.allowSceneActivation = false;
            yield return new WaitForSeconds(1f);
            SceneLoader.CompleteAsyncLoad(asyncOp);
        }
    }
}

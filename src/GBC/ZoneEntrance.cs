/*
 * Moves the player into another scene: disables overworld control, fades out the picture and
 * music, waits 0.7 seconds, then loads zoneSceneId.
 */
using System.Collections;
using UnityEngine;

namespace GBC;

public class ZoneEntrance : ManagedBehaviour
{
    [SerializeField]
    private string zoneSceneId;

    public void EnterZone()
    {
        StartCoroutine(EnterZoneSequence());
    }

    private IEnumerator EnterZoneSequence()
    {
        OverworldPlayerController.Instance.enabled = false;
        CameraEffects.Instance.FadeOut();
        AudioController.Instance.PlaySound2D("chipDelay_1", MixerGroup.GBCSFX);
        AudioController.Instance.FadeOutLoop(0.4f);
        yield return new WaitForSeconds(0.7f);
        ChangeScene();
    }

    private void ChangeScene()
    {
        // Clears the saved indoor position before loading, so a position from an earlier indoor
        // scene is not carried into this one.
        SaveData.Data.overworldIndoorPosition = Vector2.zero;
        SceneLoader.Load(zoneSceneId);
    }
}

/*
 * Plays a trailer clip on the video rig at start, then quits the application once the clip ends.
 * The coroutine first waits for playback to begin and only then for it to stop, so a player that
 * hasn't started yet is not taken for one that has finished.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

using GBC;

namespace DiskCardGame;

public class SteamDemoEndScreen : ManagedBehaviour
{
    [SerializeField]
    private VideoClipData trailerClip;

    private void Start()
    {
        Singleton<VideoCameraRig>.Instance.PlayVideo(trailerClip, false, false, false, true);
        StartCoroutine(WaitThenCloseApp());
    }

    private IEnumerator WaitThenCloseApp()
    {
        yield return new WaitUntil(() => Singleton<VideoCameraRig>.Instance.FootageController.VideoPlayer.isPlaying);
        yield return new WaitUntil(() => !Singleton<VideoCameraRig>.Instance.FootageController.VideoPlayer.isPlaying);

        Debug.Log("QUIT");
        Application.Quit();
    }
}

/*
 * Moves the camera 17 units to the right and back forever, each leg an ease-in-out over 50
 * seconds, and loads Demo_Start as soon as any key is held or the mouse moves more than
 * mouseDeltaThreshold between frames.
 */
using Pixelplacement;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

using GBC;

namespace DiskCardGame;

public class DemoIdleCamera : MonoBehaviour
{
    [SerializeField]
    private float mouseDeltaThreshold;

    private Vector3 startPos;
    private Vector3 lastMousePos;

    private void Start()
    {
        startPos = transform.position;

        Tween.Position(transform, startPos + Vector3.right * 17f, 50f, 0f, Tween.EaseInOut, Tween.LoopType.PingPong);

        lastMousePos = Input.mousePosition;
    }

    private void Update()
    {
        if (Input.anyKey || Vector3.Distance(lastMousePos, Input.mousePosition) > mouseDeltaThreshold)
        {
            // Leave idle screen
            SceneLoader.Load("Demo_Start");
        }

        lastMousePos = Input.mousePosition;
    }
}

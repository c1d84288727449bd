/*
 * Prepares a fresh demo session on start: it sets the demo flag, plays the static loop, replaces
 * the save file and stores fixed option values. Until the menu reports a selected card, no input
 * for longer than timeoutDuration sends the player back to Demo_Idle. After a card is selected,
 * the idle check stops and the fade plays.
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

public class DemoStartScreenController : ManagedBehaviour
{
    [SerializeField]
    private MenuController menuController;
    [SerializeField]
    private Animator fade;
    [SerializeField]
    private float timeoutDuration;

    /// <summary>
    /// Set to false once a card is selected, so no timeout can return to the idle scene after that.
    /// </summary>
    private bool canIdle = true;
    private float idleTimer;
    private Vector3 lastMousePos;

    private void Start()
    {
        ScriptDefines.BITSUMMIT_DEMO = true;

        AudioController.Instance.StopAllLoops();
        AudioController.Instance.SetLoopAndPlay("static", 0, true, true);

        SaveManager.DeleteSaveFile();
        SaveManager.CreateNewSaveFile();
        
        GameOptions.Options.dialogueSpeed = 4;
        GameOptions.Options.masterVolume = 6;
        GameOptions.Options.musicVolume = 6;
        GameOptions.Options.soundVolume = 6;
        GameOptions.SaveOptions();

        StartCoroutine(WaitForCardSelected());
    }

    public override void ManagedUpdate()
    {
        if (canIdle)
        {
            // Key or mouse activity clears the timer before this frame's delta is added.
            if (Input.anyKey || Vector3.Distance(lastMousePos, Input.mousePosition) > 0.05f)
            {
                // Reset timer
                idleTimer = 0f;
            }

            idleTimer += Time.deltaTime;

            if (idleTimer > timeoutDuration)
            {
                // Back to idle screen
                SceneLoader.Load("Demo_Idle");
            }

            lastMousePos = Input.mousePosition;
        }        
    }

    private IEnumerator WaitForCardSelected()
    {
        yield return new WaitUntil(() => menuController.SelectedCard != null);
        
        canIdle = false;

        fade.Play("fade_in");
    }
}

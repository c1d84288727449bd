/*
 * Plays a scripted cutscene once OnLeshyBattleComplete is called. It waits for the player to start
 * moving, then freezes movement. It then runs three dialogue events, spaced out with timed sounds
 * and two tweens that move the p03 transforms, and finally hands control back. Everything runs in
 * one coroutine, so the waits set the pacing, and player movement stays disabled from just before
 * the first dialogue until after the last.
 */
using System.Collections;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class CabinP03Event : ManagedBehaviour
{
    [SerializeField]
    private DialogueSpeaker leshySpeaker;

    [SerializeField]
    private DialogueSpeaker p03Speaker;

    [SerializeField]
    private Transform p03Parent;

    [SerializeField]
    private Transform p03ParentFront;

    public void OnLeshyBattleComplete()
    {
        StartCoroutine(P03Sequence());
    }

    private IEnumerator P03Sequence()
    {
        // Blocks until the player is moving after the callback, so the sequence starts on the
        // player's first move rather than at once.
        yield return new WaitUntil(() => PlayerMovementController.Instance.Moving);

        yield return new WaitForSeconds(0.15f);
        PlayerMovementController.Instance.SetEnabled(isEnabled: false);
        yield return DialogueHandler.Instance.PlayDialogueEvent("CabinP031", TextBox.Style.Nature, leshySpeaker, null, TextBox.ScreenPosition.ForceTop, true);

        yield return new WaitForSeconds(1.5f);
        AudioController.Instance.PlaySound2D("chipDelay_1", MixerGroup.None, 1f);
        p03Parent.gameObject.SetActive(value: true);
        // The resting position is captured before the half-unit drop, so the rise ends exactly
        // where p03Parent was placed in the scene.
        Vector3 p03StandPos = p03Parent.position;
        p03Parent.position = p03StandPos + Vector3.down * 0.5f;
        Tween.Position(p03Parent, p03StandPos, 3f, 0f, Tween.EaseLinear);

        yield return new WaitForSeconds(4f);
        yield return DialogueHandler.Instance.PlayDialogueEvent("CabinP032", TextBox.Style.Tech, p03Speaker, null, TextBox.ScreenPosition.ForceTop, true);
        yield return new WaitForSeconds(0.5f);

        // Swaps p03Parent for p03ParentFront, which then moves over 3 seconds to the point
        // p03Parent started its rise from.
        p03Parent.gameObject.SetActive(value: false);
        p03ParentFront.gameObject.SetActive(value: true);
        Tween.Position(p03ParentFront, p03StandPos + Vector3.down * 0.5f, 3f, 0f, Tween.EaseLinear);

        yield return new WaitForSeconds(3f);
        AudioController.Instance.PlaySound2D("chipDelay_1", MixerGroup.None, 1f);

        yield return new WaitForSeconds(2f);
        yield return DialogueHandler.Instance.PlayDialogueEvent("CabinP033", TextBox.Style.Nature, leshySpeaker, null, TextBox.ScreenPosition.ForceTop, true);
        // Movement comes back only here, after the final dialogue returns.
        PlayerMovementController.Instance.SetEnabled(isEnabled: true);
    }

    public override void ManagedUpdate()
    {
    }
}

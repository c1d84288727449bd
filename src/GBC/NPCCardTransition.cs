/*
 * Plays card animations around an NPC screen change. TransitionOut shows the NPC's card at a given
 * point, shakes it, fades the screen out, slides the card to centre, shakes again and squashes it
 * to zero width, over 1.9 seconds of waits. TransitionIn starts from that squashed, centred state
 * and fades in while restoring full width. After a second it re-enables the trail effect and sends
 * the card 10 units up.
 */
using System.Collections;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class NPCCardTransition : ManagedBehaviour
	{
		public IEnumerator TransitionOut(Sprite cardSprite, Vector3 cardPosition)
		{
			ShowCard(cardSprite);
			npcCard.transform.position = cardPosition;
			AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.35f, 0f, null, null, null, null, false);
			Pixelplacement.Tween.Shake(npcCard.transform, npcCard.transform.localPosition, new Vector3(0.025f, 0.025f), 0.25f, 0f, Pixelplacement.Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.5f);
			fadeAnim.gameObject.SetActive(true);
			fadeAnim.speed = 1.5f;
			fadeAnim.Play("fade_out");
			// This 0.5 second wait gives the fade, running at 1.5 times speed, time to play before
			// the card moves.
			yield return new WaitForSeconds(0.5f);
			Pixelplacement.Tween.LocalPosition(npcCard.transform, Vector3.zero, 0.15f, 0f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, null, true);
			// Matches the 0.15 second slide, so the second shake starts from the centre.
			yield return new WaitForSeconds(0.15f);
			AudioController.Instance.PlaySound2D("crunch_short#2", MixerGroup.None, 0.35f, 0f, null, null, null, null, false);
			Pixelplacement.Tween.Shake(npcCard.transform, npcCard.transform.localPosition, new Vector3(0.025f, 0.025f), 0.25f, 0f, Pixelplacement.Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.5f);
			Pixelplacement.Tween.LocalScale(npcCard.transform, new Vector3(0f, 1f), 0.1f, 0f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, null, true);
			// The trail stays off from here until TransitionIn turns it back on.
			npcCard.GetComponent<CursorTrailEffect>().enabled = false;
			yield return new WaitForSeconds(0.25f);
			yield break;
		}

		public IEnumerator TransitionIn(Sprite cardSprite)
		{
			ShowCard(cardSprite);
			npcCard.transform.localPosition = Vector3.zero;
			// Zero x scale matches where TransitionOut leaves the card, so the 0.1 second scale
			// tween unfolds it.
			npcCard.transform.localScale = new Vector3(0f, 1f);
			npcCard.GetComponent<CursorTrailEffect>().enabled = false;
			fadeAnim.gameObject.SetActive(true);
			fadeAnim.Play("fade_in");
			Pixelplacement.Tween.LocalScale(npcCard.transform, Vector3.one, 0.1f, 0f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(1f);
			npcCard.GetComponent<CursorTrailEffect>().enabled = true;
			AudioController.Instance.PlaySound2D("chipDelay_3", MixerGroup.None, 0.5f, 0f, null, null, null, null, false);
			// The routine ends without waiting for this 1 second rise, so callers resume while the
			// card is still moving.
			Pixelplacement.Tween.LocalPosition(npcCard.transform, new Vector3(0f, 10f), 1f, 0f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, null, true);
			yield break;
		}

		private void ShowCard(Sprite cardSprite)
		{
			npcCard.gameObject.SetActive(true);
			npcCard.sprite = cardSprite;
		}

		[SerializeField]
		private SpriteRenderer npcCard;

		[SerializeField]
		private Animator fadeAnim;
	}
}

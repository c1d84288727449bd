/*
 * Shows a three-line epitaph naming the victim, the turn span and the killer, with each template
 * and name passed through Localization.Translate, then plays the show animation at the given
 * speed. It waits a fixed 3 seconds whatever animSpeed is, and leaves the panel active.
 */
using System.Collections;
using UnityEngine;

namespace GBC
{
	public class QuillUIAnimation : ManagedBehaviour
	{
		public IEnumerator Play(string victimName, int startTurn, int endTurn, string killerName, float animSpeed = 1f)
		{
			gameObject.SetActive(true);
			line1.SetText(string.Format(Localization.Translate("R.I.P. {0}"), Localization.Translate(victimName)), false);
			line2.SetText(string.Format(Localization.Translate("Turn {0} to Turn {1}"), startTurn, endTurn), false);
			line3.SetText(string.Format(Localization.Translate("Death by {0}"), Localization.Translate(killerName)), false);
			anim.speed = animSpeed;
			anim.Play("show", 0, 0f);
			yield return new WaitForSeconds(3f);
			yield break;
		}
		[SerializeField]
		private Animator anim;

		[SerializeField]
		private PixelText line1;
		[SerializeField]
		private PixelText line2;
		[SerializeField]
		private PixelText line3;
	}
}

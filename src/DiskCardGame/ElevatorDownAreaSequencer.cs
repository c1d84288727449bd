/*
 * Takes the player down an elevator when the area is entered. The hatch opens, the marker sinks,
 * the map jumps to the destination area, and the marker drops in from above.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class ElevatorDownAreaSequencer : ElevatorAreaSequencer
	{
		public override IEnumerator PreEnteredSequence()
		{
			base.GetComponent<HoloMapArea>().HideDirectionNodes();
			// Runs on CustomCoroutine.Instance rather than this component, so the sequence is not
			// tied to this component's lifetime. PreEnteredSequence itself returns at once.
			CustomCoroutine.Instance.StartCoroutine(this.TakeElevatorDown());
			yield break;
		}

		private IEnumerator TakeElevatorDown()
		{
			base.HatchAnim.Play("open", 0, 0f);
			yield return new WaitForSeconds(0.2f);
			// This 0.5 s sink is cut short after 0.1 s, when WaitThenMoveToNewArea cancels the
			// marker's tweens.
			Pixelplacement.Tween.Position(PlayerMarker.Instance.transform, PlayerMarker.Instance.transform.position + Vector3.down * 1f, 0.5f, 0f, Pixelplacement.Tween.EaseOut, Pixelplacement.Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.1f);
			yield return base.WaitThenMoveToNewArea();
			// areaCenter is the new area's center. The marker is placed 6 units above it, then tweened down
			// onto it over 0.75 s.
			Vector3 areaCenter = PlayerMarker.Instance.transform.position;
			PlayerMarker.Instance.transform.position += Vector3.up * 6f;
			Pixelplacement.Tween.Position(PlayerMarker.Instance.transform, areaCenter, 0.75f, 0f, Pixelplacement.Tween.EaseOut, Pixelplacement.Tween.LoopType.None, null, null, true);
			yield break;
		}
	}
}

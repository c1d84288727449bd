/*
 * Base for elevator areas. It moves the player marker straight to a fixed grid area in the current
 * world. Subclasses play the hatch animation and tween the marker around the move.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class ElevatorAreaSequencer : HoloAreaSpecialSequencer
	{
		protected Animator HatchAnim
		{
			get
			{
				// Looked up fresh on each access from the current area's background, so after a
				// move it returns the new area's hatch.
				return HoloGameMap.Instance.ScreenCamera.CurrentAreaBackground.GetComponentInChildren<Animator>();
			}
		}

		protected IEnumerator WaitThenMoveToNewArea()
		{
			// Waits until any area transition in progress has finished before starting a new one.
			yield return new WaitWhile(() => Singleton<HoloMapAreaManager>.Instance.MovingAreas);
			base.GetComponent<HoloMapArea>().HideDirectionNodes();
			// Cancels any tween still moving the marker so it cannot override the position set
			// below.
			Pixelplacement.Tween.Cancel(PlayerMarker.Instance.transform.GetInstanceID());
			Singleton<HoloMapAreaManager>.Instance.MoveToAreaDirectly(new Part3SaveData.WorldPosition(Singleton<HoloMapAreaManager>.Instance.CurrentWorld.Id, this.destinationAreaX, this.destinationAreaY));
			PlayerMarker.Instance.transform.position = Singleton<HoloMapAreaManager>.Instance.CurrentArea.CenterPosition;
			yield break;
		}

		[SerializeField]
		private int destinationAreaX;

		[SerializeField]
		private int destinationAreaY;
	}
}

/*
 * Shows the prospector's defeated body in place of the default one, either at Start when the saved
 * state's bool is set, or when JumpUpToRock's second tween ends.
 */
using UnityEngine;

namespace GBC
{
    public class ProspectorNPC : ManagedBehaviour
    {
		[SerializeField]
		private ObjectSaveState npcSaveState;

		[SerializeField]
		private GameObject defaultBody;

		[SerializeField]
		private GameObject defeatedBody;

		[SerializeField]
		private Transform collisionButton;

		private void Start()
		{
			if (npcSaveState.State.boolVal)
			{
				SwitchToDefeatedBody();
			}
		}

		public void JumpUpToRock()
		{
			AudioController.Instance.PlaySound2D("shark_hook_pull", MixerGroup.GBCSFX, 0.25f);
			// Both targets are taken from the starting position at call time: the body rises 0.4
			// from 0.25s to 0.45s, then settles to 0.3 above the start in 0.1s, and that tween's
			// callback swaps the bodies.
			Pixelplacement.Tween.Position(defaultBody.transform, defaultBody.transform.position + Vector3.up * 0.4f, 0.2f, 0.25f, Pixelplacement.Tween.EaseOut);
			Pixelplacement.Tween.Position(defaultBody.transform, defaultBody.transform.position + Vector3.up * 0.3f, 0.1f, 0.45f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, SwitchToDefeatedBody);
		}

		private void SwitchToDefeatedBody()
		{
			defaultBody.SetActive(false);
			defeatedBody.SetActive(true);
			// Each call raises the button by another 0.25.
			collisionButton.transform.position += Vector3.up * 0.25f;
		}
    }
}

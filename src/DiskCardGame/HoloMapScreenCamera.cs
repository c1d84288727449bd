/*
 * Manages the holo map screen camera: a background object built from a prefab and parented to the
 * camera, plus toggles for battle text and a TV effect. SpawnScreenPrefab destroys the previous
 * background before it creates the new one.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapScreenCamera : ManagedBehaviour
	{
		public GameObject CurrentAreaBackground { get; private set; }

		[SerializeField] private GameObject battleTextObject;

		[SerializeField] private OLDTVScreen tvEffect;

		public void SetBattleTextShown(bool shown)
		{
			battleTextObject.SetActive(shown);
		}

		public void ClearScreenPrefab()
		{
			Object.Destroy(CurrentAreaBackground);
		}

		public void SpawnScreenPrefab(GameObject prefab)
		{
			this.ClearScreenPrefab();

			CurrentAreaBackground = Instantiate(prefab);
			// The position is set in world space before parenting, and Unity keeps world position
			// when the parent changes, so the background stays one unit forward of the camera.
			CurrentAreaBackground.transform.position = this.transform.position + Vector3.forward;
			CurrentAreaBackground.transform.parent = this.transform;
		}

		public void SetTVEffectEnabled(bool effectEnabled)
		{
			tvEffect.enabled = effectEnabled;
		}
	}
}

/*
 * Gives a spawned weight a brief hologram entrance. On Awake it plays a sound at the scales and
 * shows the hologram material for 0.2 s. It then flickers twice in 0.05 s steps and ends on the
 * default material, about 0.4 s in all. The scales can cut this short through CancelFlicker.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class Part3Weight : ManagedBehaviour
{
	[SerializeField]
	private Material defaultMat;

	[SerializeField]
	private Material holoMat;

	private void Awake()
	{
		StartCoroutine(FlickerHologram());
	}

	public void CancelFlicker()
	{
		// Stopping the coroutine alone could leave the hologram material on, so the default
		// material is reapplied.
		StopAllCoroutines();
		GetComponent<Renderer>().material = defaultMat;
	}

	private IEnumerator FlickerHologram()
	{
		Renderer weightRenderer = GetComponent<Renderer>();
		AudioController.Instance.PlaySound3D("hologram_on", MixerGroup.TableObjectsSFX, Singleton<LifeManager>.Instance.Scales.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
		weightRenderer.material = holoMat;
		yield return new WaitForSeconds(0.2f);
		int flickerCount = 0;
		while (flickerCount < 2)
		{
			weightRenderer.material = holoMat;
			yield return new WaitForSeconds(0.05f);
			weightRenderer.material = defaultMat;
			yield return new WaitForSeconds(0.05f);
			int nextFlickerCount = flickerCount + 1;
			flickerCount = nextFlickerCount;
		}
	}
}

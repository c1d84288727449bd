/*
 * Runs a candle puzzle whose progress is a saved counter that completes at 5. On Start every flame
 * is hidden. At an even progress value the flame at index progress/2 is lit and made clickable. At
 * 5 or more the lamp is shown already unlocked with the smoke off. Clicking the lit candle, once
 * its prerequisites are met, blows it out and increments progress. Reaching 5 starts a sequence
 * that locks the player, unlocks the lamp, stops the smoke and reveals a card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace DiskCardGame;

public class WallCandlesPuzzle : ManagedBehaviour
{
	[SerializeField]
	private List<GameObject> candleFlames;

	[SerializeField]
	private ParticleSystem mainSmoke;

	[SerializeField]
	private ParticleSystem fumingSmoke;

	[SerializeField]
	private List<GameObject> candleParticles;

	[SerializeField]
	private Animator lampAnim;

	[SerializeField]
	private AudioKeyframeEvents audioKeyframeEvents;

	[SerializeField]
	private DiscoverableCardInteractable card;

	private const int COMPLETION_PROGRESS = 5;

	private void Start()
	{
		candleFlames.ForEach(delegate(GameObject x)
		{
			x.SetActive(value: false);
		});
		if (SaveManager.SaveFile.wallCandlesProgress >= 5)
		{
			audioKeyframeEvents.Muted = true;
			lampAnim.Play("unlock", 0, 1f);
			mainSmoke.gameObject.SetActive(value: false);
			fumingSmoke.gameObject.SetActive(value: false);
		}
		else if (SaveManager.SaveFile.wallCandlesProgress % 2 == 0)
		{
			// Progress 0, 2 and 4 light candles 0, 1 and 2; on odd progress no flame is lit in
			// this scene.
			int litCandleIndex = SaveManager.SaveFile.wallCandlesProgress / 2;
			if (litCandleIndex < candleFlames.Count)
			{
				candleFlames[litCandleIndex].SetActive(value: true);
				candleFlames[litCandleIndex].GetComponent<MainInputInteractable>().CursorSelectEnded += OnCandleClicked;
			}
		}
		UpdateSmokeLevel();
	}

	private void OnCandleClicked(MainInputInteractable interactable)
	{
		if ((interactable as CabinInteractable).PrerequisitesMet)
		{
			// candleParticles is indexed in parallel with candleFlames.
			int index = candleFlames.IndexOf(interactable.gameObject);
			candleParticles[index].SetActive(value: true);
			interactable.GetComponent<Animator>().Play("candle_blowout");
			interactable.SetEnabled(enabled: false);
			SaveManager.SaveFile.wallCandlesProgress++;
			CustomCoroutine.WaitThenExecute(2f, UpdateSmokeLevel);
			if (SaveManager.SaveFile.wallCandlesProgress >= 5)
			{
				StartCoroutine(UnlockCardSequence());
			}
		}
	}

	private void UpdateSmokeLevel()
	{
		// The smoke level is (progress + 1) / 2 rounded down, so progress 0 gives 0, 1 and 2 give
		// 1, 3 and 4 give 2, and 5 gives 3; each level adds 5 particles per second to both
		// systems.
		int smokeLevel = Mathf.FloorToInt((float)(SaveManager.SaveFile.wallCandlesProgress + 1) / 2f);
		ParticleSystem.EmissionModule mainEmission = mainSmoke.emission;
		ParticleSystem.EmissionModule fumingEmission = fumingSmoke.emission;
		mainEmission.rateOverTime = (fumingEmission.rateOverTime = smokeLevel * 5);
	}

	private IEnumerator UnlockCardSequence()
	{
		// Movement, look and the cursor stay locked until the card's discovery finishes.
		Singleton<FirstPersonController>.Instance.MoveLocked = true;
		Singleton<FirstPersonController>.Instance.LookLocked = true;
		Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
		yield return new WaitForSeconds(2f);
		lampAnim.Play("unlock");
		yield return new WaitForSeconds(0.25f);
		ParticleSystem.EmissionModule mainEmission = mainSmoke.emission;
		ParticleSystem.EmissionModule fumingEmission = fumingSmoke.emission;
		mainEmission.rateOverTime = (fumingEmission.rateOverTime = 0f);
		yield return new WaitForSeconds(1.5f);
		card.Discover();
		yield return new WaitWhile(() => card.Discovering);
		Singleton<FirstPersonController>.Instance.MoveLocked = false;
		Singleton<FirstPersonController>.Instance.LookLocked = false;
		Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
	}
}

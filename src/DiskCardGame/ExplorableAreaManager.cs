/*
 * Singleton base manager that switches an area between board mode and exploration mode. Each
 * CabinObjectTransition entry holds per-mode active state, local position and, for lights,
 * intensity and range. The manager applies every entry in one direction over a given duration, and
 * Start applies them instantly using StartInExplorationMode. The hanging light and hanging cards
 * light use one fixed table color in exploration and go back to the subclass-provided zone colors
 * on the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame;

public class ExplorableAreaManager : Singleton<ExplorableAreaManager>
{
	[Serializable]
	public class CabinObjectTransition
	{
		public GameObject obj;

		[FoldoutGroup("Active Params", 0)]
		public bool activeDuringBoard;

		[FoldoutGroup("Active Params", 0)]
		public bool activeDuringExploration;

		[FoldoutGroup("Move Params", 0)]
		public bool isStatic;

		[FoldoutGroup("Move Params", 0)]
		[HideIf("isStatic", true)]
		public Vector3 boardPosition;

		[FoldoutGroup("Move Params", 0)]
		[HideIf("isStatic", true)]
		public Vector3 explorationPosition;

		[FoldoutGroup("Light Params", 0)]
		public bool isLight;

		[FoldoutGroup("Light Params", 0)]
		[ShowIf("isLight", true)]
		public float boardRange;

		[FoldoutGroup("Light Params", 0)]
		[ShowIf("isLight", true)]
		public float explorationRange;

		[FoldoutGroup("Light Params", 0)]
		[ShowIf("isLight", true)]
		public float boardIntensity;

		[FoldoutGroup("Light Params", 0)]
		[ShowIf("isLight", true)]
		public float explorationIntensity;

		public void PerformTransition(bool toExploration, float duration)
		{
			// Entries with no object are skipped.
			if (!(obj != null))
			{
				return;
			}
			if (toExploration)
			{
				obj.SetActive(activeDuringExploration);
			}
			else
			{
				obj.SetActive(activeDuringBoard);
			}
			if (!isStatic)
			{
				// The positions are local, so they are relative to the object's parent.
				Tween.LocalPosition(obj.transform, toExploration ? explorationPosition : boardPosition, duration, 0f, Tween.EaseInOut);
			}
			if (isLight)
			{
				// An entry with isLight set expects obj to carry a Light component.
				Light light = obj.GetComponent<Light>();
				float intensity = (toExploration ? explorationIntensity : boardIntensity);
				float lightRange = (toExploration ? explorationRange : boardRange);
				Tween.LightIntensity(light, intensity, duration, 0f, Tween.EaseInOut);
				Tween.LightRange(light, lightRange, duration, 0f, Tween.EaseInOut);
			}
		}
	}

	[Title("Lights", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private Light handLight;

	[SerializeField]
	private Light hangingLight;

	[SerializeField]
	private Light hangingCardsLight;

	[SerializeField]
	private Color explorationTableLightColor;

	[Title("Object Transitions", null, TitleAlignments.Left, true, true)]
	public List<CabinObjectTransition> objectTransitions = new List<CabinObjectTransition>();

	public Light HandLight => handLight;

	public Light HangingLight => hangingLight;

	/// <summary>
	/// When not overridden, these return the default all-zero Color.
	/// </summary>
	public virtual Color MapZoneMainLightColor { get; }

	public virtual Color MapZoneCardLightColor { get; }

	protected virtual bool StartInExplorationMode => false;

	private void Start()
	{
		foreach (CabinObjectTransition objectTransition in objectTransitions)
		{
			objectTransition.PerformTransition(StartInExplorationMode, 0f);
		}
		ResetHangingLightsToZoneColors(0f);
	}

	public void TryReturnToBoard()
	{
		// The call is ignored while a transition is already running, so repeated calls do not
		// stack transitions.
		if (!Singleton<GameFlowManager>.Instance.Transitioning)
		{
			SpecialGameFlowSequencer specialSequencer = Singleton<GameFlowManager>.Instance.SpecialSequencer;
			// If a special sequencer exists, it decides the state and node to return to; without
			// one, the game goes back to the map.
			if (specialSequencer != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(specialSequencer.ReturnToTableGameState, specialSequencer.ReturnToTableNodeData);
			}
			else
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map);
			}
		}
	}

	public void TransitionToExploration(float duration)
	{
		foreach (CabinObjectTransition objectTransition in objectTransitions)
		{
			objectTransition.PerformTransition(toExploration: true, duration);
		}
		// Both hanging lights take the same exploration color.
		TweenHangingLightColors(explorationTableLightColor, explorationTableLightColor, duration);
	}

	public void TransitionToBoard(float duration)
	{
		foreach (CabinObjectTransition objectTransition in objectTransitions)
		{
			objectTransition.PerformTransition(toExploration: false, duration);
		}
		ResetHangingLightsToZoneColors(duration);
	}

	public void DisableAllTransitionLights()
	{
		foreach (CabinObjectTransition objectTransition in objectTransitions)
		{
			if (objectTransition.isLight)
			{
				// Only entries flagged as lights are turned off; their tween settings stay
				// untouched.
				objectTransition.obj.SetActive(false);
			}
		}
	}

	public void SetHangingLightCookie(Texture cookie)
	{
		hangingLight.cookie = (hangingCardsLight.cookie = cookie);
	}

	public void ClearHangingLightCookie()
	{
		hangingLight.cookie = (hangingCardsLight.cookie = null);
	}

	public void SetHangingLightIntensity(float mainLightIntensity)
	{
		hangingLight.intensity = mainLightIntensity;
		// The same value is also written into the hanging light's FlickerLight component as its
		// BaseIntensity.
		hangingLight.GetComponent<FlickerLight>().BaseIntensity = mainLightIntensity;
	}

	public void ResetHangingLightIntensity()
	{
		// Finds the light entry whose object is the hanging light and restores that entry's board
		// intensity, so such an entry must exist in objectTransitions.
		CabinObjectTransition cabinObjectTransition = objectTransitions.Find((CabinObjectTransition x) => x.isLight && x.obj == hangingLight.gameObject);
		hangingLight.intensity = cabinObjectTransition.boardIntensity;
		hangingLight.GetComponent<FlickerLight>().BaseIntensity = cabinObjectTransition.boardIntensity;
	}

	public void TweenHangingLightColors(Color mainLightColor, Color cardLightColor, float transitionDuration)
	{
		Tween.Color(hangingLight, mainLightColor, transitionDuration, 0f, Tween.EaseInOut);
		Tween.Color(hangingCardsLight, cardLightColor, transitionDuration, 0f, Tween.EaseInOut);
	}

	public void SetHangingLightColors(Color mainLightColor, Color cardLightColor)
	{
		hangingLight.color = mainLightColor;
		hangingCardsLight.color = cardLightColor;
	}

	public void ResetHangingLightsToZoneColors(float duration = 0f)
	{
		// A zero or negative duration applies the zone colors at once instead of tweening, which
		// is how Start uses it.
		if (duration <= 0f)
		{
			hangingLight.color = MapZoneMainLightColor;
			hangingCardsLight.color = MapZoneCardLightColor;
		}
		else
		{
			TweenHangingLightColors(MapZoneMainLightColor, MapZoneCardLightColor, duration);
		}
	}

	public void SetHangingLightShadowStrength(float intensity, float duration)
	{
		StartCoroutine(TweenShadowStrength(hangingLight, intensity, duration));
	}

	public void ResetHandLightRange(float duration)
	{
		// The hand light reset uses the first entry's boardRange and the hanging light reset uses
		// the second, so these two rely on the order of objectTransitions.
		SetHandLightRange(objectTransitions[0].boardRange, duration);
	}

	public void ResetHangingLightRange(float duration)
	{
		SetHangingLightRange(objectTransitions[1].boardRange, duration);
	}

	public void SetHandLightRange(float range, float duration)
	{
		Tween.LightRange(handLight, range, duration, 0f, Tween.EaseInOut);
	}

	public void SetHangingLightRange(float range, float duration)
	{
		Tween.LightRange(hangingLight, range, duration, 0f, Tween.EaseInOut);
	}

	private IEnumerator TweenShadowStrength(Light light, float shadowStrength, float duration)
	{
		float initialIntensity = light.shadowStrength;
		float timer = 0f;
		// Lerps from the starting strength by the elapsed fraction each frame; for example, going
		// from 0 to 1 over 2 seconds gives 0.5 at 1 second. The final assignment lands exactly on
		// the target, and a zero duration skips the loop entirely.
		while (timer < duration)
		{
			light.shadowStrength = Mathf.Lerp(initialIntensity, shadowStrength, timer / duration);
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		light.shadowStrength = shadowStrength;
	}
}

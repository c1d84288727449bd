/*
 * Manages the 3D wizard portrait that stands in for the card in one board slot, along with that
 * slot's effects. When a card resolves in the slot, it switches the camera and runs a timed
 * coroutine. The coroutine spawns the portrait prefab named after the card, plays glow tweens, and
 * shows a stats panel for opponent slots. ManagedUpdate keeps the attack and health number meshes
 * in step with the card each frame. Death, projectile impacts and the glitched state replace or
 * animate the same portrait. The portrait is also handed to the card's
 * WizardCardAnimationController, so attack and hit animations play on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;
using Object = UnityEngine.Object;

namespace DiskCardGame
{
	public class WizardBattlePortraitSlot : NonCardTriggerReceiver
	{
		public override bool TriggerBeforeCards => true;

		public WizardBattle3DPortrait WizardPortrait { get; private set; }

		public CardSlot CardSlot => cardSlot;

		[SerializeField]
		private CardSlot cardSlot;

		[Header("Queue Card Frame")]
		[SerializeField]
		private Transform queueCardParent;

		[SerializeField]
		private Card queueCard;

		[SerializeField]
		private Animator queueCardAnim;

		[SerializeField]
		private List<Renderer> frameGlowRenderers;

		[SerializeField]
		private Renderer frameGlowQuad;

		[Header("Stats")]
		[SerializeField]
		private Transform statsPanelParent;

		[SerializeField]
		private GenericAltInputInteractable abilityIconInteractable;

		[SerializeField]
		private MeshFilter abilityMeshFilter;

		[SerializeField]
		private MeshFilter attackMeshFilter;

		[SerializeField]
		private MeshFilter healthMeshFilter;

		[SerializeField]
		private List<Renderer> statPanelShadows;

		[SerializeField]
		private List<Mesh> numberMeshes;

		[Header("Visual Effects")]
		[SerializeField]
		private Renderer glowQuadRenderer;

		[SerializeField]
		private List<Renderer> glowEdgeRenderers;

		[SerializeField]
		private Transform glowSlotParent;

		[SerializeField]
		private ParticleSystem glowSlotParticles;

		[SerializeField]
		private GameObject projectileImpactEffects;

		[SerializeField]
		private ParticleSystem projectileSmoke;

		[SerializeField]
		private ParticleSystem projectileDust;

		/// <summary>
		/// Matches the -2 literal used by ShowStatsPanel and HideStatsPanel as the panel's lowered,
		/// hidden height.
		/// </summary>
		private const float HIDDEN_STATS_PANEL_Y = -2f;

		private const string WIZARDPORTRAIT_PREFAB_PATH = "Prefabs/FinaleMagnificus/Wizard3DPortrait_";

		/// <summary>
		/// Last values drawn, compared each frame so the number mesh shakes only when a stat
		/// changes.
		/// </summary>
		private int prevAttackValue;

		private int prevHealthValue;

		/// <summary>
		/// Once set it is never cleared, and from then on every summon uses the glitched portrait
		/// prefab.
		/// </summary>
		private bool glitched;

		private void Start()
		{
			statsPanelParent.gameObject.SetActive(false);
			queueCardParent.gameObject.SetActive(false);
		}

		public override void ManagedUpdate()
		{
			// Runs only while a card occupies the slot, so stats stay on their last values after
			// the card leaves.
			if (CardSlot != null && CardSlot.Card != null)
			{
				UpdateStatMesh(attackMeshFilter, CardSlot.Card.Attack, prevAttackValue);
				UpdateStatMesh(healthMeshFilter, CardSlot.Card.Health, prevHealthValue);
				prevAttackValue = CardSlot.Card.Attack;
				prevHealthValue = CardSlot.Card.Health;
			}
		}

		public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
		{
			return otherCard.Slot == cardSlot;
		}

		public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
		{
			// A dead card gets no portrait; the queue frame is hidden and a glitch sound and
			// screen glitch play instead.
			if (otherCard.Dead)
			{
				queueCardAnim.Play("hidden", 0, 0f);
				AudioController.Instance.PlaySound2D("glitch", MixerGroup.None, 0.6f, 0f, null, null, null, null, false);
				Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.1f);
				yield break;
			}
			View oldView = View.Default;
			// For player slots the current view is remembered so the camera can return to it after
			// the summon is shown.
			if (cardSlot.IsPlayerSlot)
			{
				Singleton<MagnificusDuelDisk>.Instance.OnCardPlayed();
				oldView = Singleton<ViewManager>.Instance.CurrentView;
				yield return new WaitForSeconds(0.25f);
			}
			Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleUnits, false, cardSlot.IsPlayerSlot);
			// Starts the summon coroutine without waiting for it. The one-second wait below
			// therefore overlaps the animation, which itself lasts about 1.4 s.
			SummonPortraitForCard(otherCard);
			yield return new WaitForSeconds(1f);
			if (cardSlot.IsPlayerSlot)
			{
				Singleton<ViewManager>.Instance.SwitchToView(oldView, false, false);
				// Unlocks the camera after restoring the view; this happens only for player slots.
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			}
		}

		public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			// Also requires a portrait, because OnOtherCardDie plays the death animation on it.
			return card.Slot == cardSlot && WizardPortrait != null;
		}

		public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			FlashGlowQuad(0.3f);
			WizardPortrait.PlayDeathAnimation(0.3f);
			// Only opponent slots ever show the stats panel (see SummonAnimation), so only they
			// need to hide it.
			if (card.OpponentCard)
			{
				HideStatsPanel(0.3f);
			}
			yield return new WaitForSeconds(0.5f);
		}

		public void ShowQueueCardFrame(PlayableCard card)
		{
			frameGlowQuad.gameObject.SetActive(false);
			queueCardParent.gameObject.SetActive(true);
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			frameGlowRenderers[0].GetPropertyBlock(materialPropertyBlock);
			// Sets the frame glow emission to near black; OnQueueCardShrinkKeyframe later
			// brightens the same renderers.
			materialPropertyBlock.SetColor("_EmissionColor", new Color(0f, 0f, 0.001f));
			frameGlowRenderers.ForEach(delegate(Renderer x)
			{
				x.SetPropertyBlock(materialPropertyBlock);
			});
			queueCardAnim.Play("idle", 0, 0f);
			queueCard.SetInfo(card.Info);
			// Saves the resting position, then lifts the frame 30 units up and tweens it back over
			// 1.5 s, so it drops into place.
			Vector3 localPosition = queueCardParent.position;
			queueCardParent.position += Vector3.up * 30f;
			Tween.Position(queueCardParent, localPosition, 1.5f, 0f, Tween.EaseOutStrong, Tween.LoopType.None, null, null, true);
		}

		public void PlayProjectileImpact(Vector3 position, GemType attackerGemType)
		{
			AudioController.Instance.PlaySound3D("wizard_projectileimpact", MixerGroup.TableObjectsSFX, position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, null, null, false);
			Color smokeColor;
			Color dustColor;
			// Orange and Blue attackers get gold and blue particles; every other gem type gets
			// green.
			switch (attackerGemType)
			{
			case GemType.Orange:
				smokeColor = GameColors.Instance.gold;
				dustColor = GameColors.Instance.brightGold;
				break;
			case GemType.Blue:
				smokeColor = GameColors.Instance.blue;
				dustColor = GameColors.Instance.brightBlue;
				break;
			default:
				smokeColor = GameColors.Instance.darkLimeGreen;
				dustColor = GameColors.Instance.limeGreen;
				break;
			}
			ParticleSystem.MainModule smokeMain = projectileSmoke.main;
			smokeMain.startColor = smokeColor;
			ParticleSystem.MainModule dustMain = projectileDust.main;
			dustMain.startColor = dustColor;
			// Each impact spawns its own copy of the effects under this slot and destroys it after
			// 10 s.
			GameObject impactEffects = Object.Instantiate<GameObject>(projectileImpactEffects, base.transform);
			impactEffects.transform.position = position;
			impactEffects.SetActive(true);
			Object.Destroy(impactEffects, 10f);
			Singleton<CameraEffects>.Instance.Shake(0.08f, 0.25f);
		}

		public void SetGlitched()
		{
			// Runs only once; later calls do nothing.
			if (!glitched)
			{
				Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.05f);
				GlitchOutAssetEffect.SwitchModelToGlitchMaterial(attackMeshFilter.transform, true);
				GlitchOutAssetEffect.SwitchModelToGlitchMaterial(healthMeshFilter.transform, true);
				GlitchOutAssetEffect.SwitchModelToGlitchMaterial(abilityMeshFilter.transform, true);
				// An existing portrait is destroyed and rebuilt from the glitched prefab. The new
				// one plays its glitched spawn animation in place of the summon sequence.
				if (WizardPortrait != null && CardSlot.Card != null)
				{
					Object.Destroy(WizardPortrait.gameObject);
					GameObject original = ResourceBank.Get<GameObject>("Prefabs/FinaleMagnificus/Wizard3DPortrait_Glitched");
					InstantiateWizardPortrait(CardSlot.Card, original);
					WizardPortrait.PlaySpawnAnimation(true);
				}
				glitched = true;
			}
		}

		public void SummonPortraitForCard(PlayableCard card)
		{
			StartCoroutine(SummonAnimation(card));
		}

		private IEnumerator SummonAnimation(PlayableCard card)
		{
			// The prefab path is the card's name appended to the portrait prefix. If no prefab is
			// found under that path, and the slot is not glitched, the coroutine does nothing.
			GameObject prefab = ResourceBank.Get<GameObject>("Prefabs/FinaleMagnificus/Wizard3DPortrait_" + card.Info.name);
			if (glitched)
			{
				prefab = ResourceBank.Get<GameObject>("Prefabs/FinaleMagnificus/Wizard3DPortrait_Glitched");
			}
			if (prefab != null)
			{
				// An opponent card that came from the queue first plays the frame's summon
				// animation, which adds 0.6 s before the portrait appears. The sound then gets no
				// extra delay; otherwise it is delayed 0.2 s.
				bool queuedCardSummon = card.OpponentCard && card.OriginatedFromQueue;
				if (queuedCardSummon)
				{
					queueCardAnim.Play("summon", 0, 0f);
					yield return new WaitForSeconds(0.6f);
				}
				AudioController.Instance.PlaySound3D("wizard_opponent_summon", MixerGroup.TableObjectsSFX, base.transform.position, 1f, queuedCardSummon ? 0f : 0.2f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Medium), null, null, null, false);
				InstantiateWizardPortrait(card, prefab);
				glowSlotParent.gameObject.SetActive(true);
				ParticleSystem.EmissionModule particleEmission = glowSlotParticles.emission;
				particleEmission.rateOverTime = 50f;
				Color glowColor = glowEdgeRenderers[0].material.color;
				// The glow alpha is reset to zero first, so the fade-in below always starts from
				// invisible.
				glowQuadRenderer.material.color = new Color(glowColor.r, glowColor.g, glowColor.b, 0f);
				glowEdgeRenderers.ForEach(delegate(Renderer x)
				{
					x.material.color = new Color(glowColor.r, glowColor.g, glowColor.b, 0f);
				});
				// Timeline from here: quad fades in at 0 s, edges at 0.05 s, portrait spawns at
				// 0.15 s, stats and edge fade-out at 0.4 s, quad fade-out and particle stop at
				// 0.65 s, and the glow object is hidden at 1.4 s.
				Tween.ShaderColor(glowQuadRenderer.material, "_Color", new Color(glowColor.r, glowColor.g, glowColor.b, 1f), 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				yield return new WaitForSeconds(0.05f);
				foreach (Renderer renderer in glowEdgeRenderers)
				{
					Tween.ShaderColor(renderer.material, "_Color", new Color(glowColor.r, glowColor.g, glowColor.b, 1f), 0.15f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				}
				yield return new WaitForSeconds(0.1f);
				WizardPortrait.PlaySpawnAnimation(false);
				yield return new WaitForSeconds(0.25f);
				if (!CardSlot.IsPlayerSlot)
				{
					ShowStatsPanel();
				}
				foreach (Renderer renderer in glowEdgeRenderers)
				{
					Tween.ShaderColor(renderer.material, "_Color", new Color(glowColor.r, glowColor.g, glowColor.b, 0f), 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				}
				yield return new WaitForSeconds(0.25f);
				Tween.ShaderColor(glowQuadRenderer.material, "_Color", new Color(glowColor.r, glowColor.g, glowColor.b, 0f), 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				particleEmission.rateOverTime = 0f;
				yield return new WaitForSeconds(0.75f);
				glowSlotParent.gameObject.SetActive(false);
			}
			yield break;
		}

		/// <summary>
		/// Parents the portrait under this slot. It assigns the portrait to the card's animation
		/// controller, which must be a WizardCardAnimationController, so that attack and hit
		/// animations play on the portrait.
		/// </summary>
		private void InstantiateWizardPortrait(PlayableCard card, GameObject prefab)
		{
			WizardPortrait = Object.Instantiate<GameObject>(prefab, base.transform).GetComponent<WizardBattle3DPortrait>();
			(card.Anim as WizardCardAnimationController).WizardPortrait = WizardPortrait;
		}

		private void ShowStatsPanel()
		{
			statsPanelParent.gameObject.SetActive(true);
			statsPanelParent.transform.localScale = Vector3.one;
			// Places the panel at the hidden height of -2, then tweens it up to 1.75 over 0.5 s.
			// The shadows start growing from zero once that rise ends.
			statsPanelParent.localPosition = new Vector3(statsPanelParent.localPosition.x, -2f, statsPanelParent.localPosition.z);
			Vector3 toLocalPos = statsPanelParent.localPosition;
			toLocalPos.y = 1.75f;
			Tween.LocalPosition(statsPanelParent, toLocalPos, 0.5f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			foreach (Renderer renderer in statPanelShadows)
			{
				renderer.transform.localScale = Vector3.zero;
				Tween.LocalScale(renderer.transform, Vector3.one, 0.25f, 0.5f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			}
			// Seeds the previous values so the first ManagedUpdate after showing does not shake
			// the numbers.
			prevAttackValue = CardSlot.Card.Attack;
			prevHealthValue = CardSlot.Card.Health;
			List<Ability> cardAbilities = CardSlot.Card.Info.Abilities;
			// Abilities whose name contains GainGem are removed from the list before picking an
			// icon, so they never become the displayed ability.
			cardAbilities.RemoveAll((Ability x) => x.ToString().Contains("GainGem"));
			// Earlier handlers are cleared so a reused slot does not open the rule book page of a
			// previous card.
			abilityIconInteractable.ClearDelegates();
			// Only the first remaining ability gets an icon and a rule book link; with none left,
			// the icon is hidden.
			if (cardAbilities.Count > 0)
			{
				abilityMeshFilter.mesh = AbilitiesUtil.GetInfo(cardAbilities[0]).mesh3D;
				abilityIconInteractable.gameObject.SetActive(true);
				abilityIconInteractable.AlternateSelectStarted += delegate(AlternateInputInteractable i)
				{
					Singleton<RuleBookController>.Instance.OpenToAbilityPage(cardAbilities[0].ToString(), null, false);
				};
				return;
			}
			abilityIconInteractable.gameObject.SetActive(false);
		}

		private void HideStatsPanel(float delay)
		{
			foreach (Renderer renderer in statPanelShadows)
			{
				Tween.LocalScale(renderer.transform, Vector3.zero, 0.2f, delay, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			}
			// Returns the panel to the hidden height of -2 that ShowStatsPanel starts from.
			Tween.LocalPosition(statsPanelParent, new Vector3(statsPanelParent.localPosition.x, -2f, statsPanelParent.localPosition.z), 0.4f, delay, Tween.EaseIn, Tween.LoopType.None, null, null, true);
		}

		private void FlashGlowQuad(float delay)
		{
			glowSlotParent.gameObject.SetActive(true);
			Color color = glowQuadRenderer.material.color;
			// The quad fades in over 0.3 s after the delay and fades out starting 0.3 s later.
			// With a delay of 0.3, it peaks at 0.6 s and is gone at 0.9 s.
			Tween.ShaderColor(glowQuadRenderer.material, "_Color", new Color(color.r, color.g, color.b, 1f), 0.3f, delay, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			Tween.ShaderColor(glowQuadRenderer.material, "_Color", new Color(color.r, color.g, color.b, 0f), 0.3f, 0.3f + delay, Tween.EaseIn, Tween.LoopType.None, null, null, true);
		}

		private void UpdateStatMesh(MeshFilter statMeshFilter, int value, int prevValue)
		{
			// Stats above the last mesh index show the largest available number; with 10 meshes,
			// an attack of 12 uses index 9.
			value = Mathf.Min(value, numberMeshes.Count - 1);
			statMeshFilter.mesh = numberMeshes[value];
			if (value != prevValue)
			{
				Tween.Shake(statMeshFilter.transform.parent, statMeshFilter.transform.parent.localPosition, Vector3.one * 0.2f, 0.25f, 0f, Tween.LoopType.None, null, null, true);
			}
		}

		private void OnQueueCardShrinkKeyframe()
		{
			// Counterpart to ShowQueueCardFrame: brings the frame emission up to near white over
			// 0.25 s and fades the frame quad in from transparent.
			Tween.ShaderColorPropertyBlock(frameGlowRenderers, new MaterialPropertyBlock(), "_EmissionColor", GameColors.Instance.nearWhite, 0.25f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, false);
			frameGlowQuad.gameObject.SetActive(true);
			Color color = frameGlowQuad.material.color;
			frameGlowQuad.material.color = new Color(color.r, color.g, color.b, 0f);
			Tween.ShaderColor(frameGlowQuad.material, "_Color", new Color(color.r, color.g, color.b, 1f), 0.25f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
		}
	}
}

/*
 * Drives one 3D opponent portrait in a wizard battle. It appears with a scale and glow tween,
 * plays attack, hit and ability animations, fires a coloured projectile from its keyframe handler,
 * and dies with a glow and shrink before destroying itself. PlayAttackAnimation stores the
 * callback, target slot and destination, and OnFireProjectileKeyframe reads them later, so an
 * attack must be started before that handler runs. Materials tweened at spawn are collected so the
 * death animation can tween them again and cleanup can destroy them.
 */
using System;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class WizardBattle3DPortrait : ManagedBehaviour
	{
		public bool HasAbilityTriggerAnim
		{
			get { return hasAbilityTriggerAnim; }
		}

		public Vector3 ProjectileImpactPoint
		{
			get { return projectileImpactPoint.position; }
		}

		private void Awake()
		{
			// Kept hidden until PlaySpawnAnimation turns both back on.
			anim.gameObject.SetActive(false);
			dustParticles.gameObject.SetActive(false);
		}

		public void PlaySpawnAnimation(bool immediate = false)
		{
			dustParticles.gameObject.SetActive(true);
			anim.gameObject.SetActive(true);
			if (!immediate)
			{
				// Saves the authored scale, collapses the portrait to zero and tweens it back, so
				// it grows in over 0.4 seconds.
				Vector3 localScale = transform.localScale;
				transform.localScale = Vector3.zero;
				Tween.LocalScale(transform, localScale, 0.4f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				foreach (Renderer renderer in anim.GetComponentsInChildren<Renderer>())
				{
					// Renderer.materials returns per-renderer instances, which is why the ones
					// tweened here are stored and later destroyed in CleanUpAndDestroy.
					foreach (Material material in renderer.materials)
					{
						if (material.HasProperty(GLOW_SHADER_PROPERTY))
						{
							float startValue = material.GetFloat(GLOW_SHADER_PROPERTY);
							// The glow jumps to 2 and is tweened back toward the value read just
							// before the jump.
							material.SetFloat(GLOW_SHADER_PROPERTY, 2f);
							Tween.ShaderFloat(material, GLOW_SHADER_PROPERTY, startValue, 1f, 0.25f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
							// Materials are kept only if they have the glow property, and only
							// when the spawn is not immediate. An immediate spawn therefore leaves
							// nothing for the death animation to tween or for cleanup to destroy.
							materialInstances.Add(material);
						}
					}
				}
			}
		}

		public void PlayAttackAnimation(Action impactCallback, bool attackPlayer, CardSlot target)
		{
			projectileImpactCallback = impactCallback;
			// The portrait slot for the targeted card slot is looked up and kept for the impact
			// effect when the projectile lands.
			projectileTargetSlot = Singleton<WizardPortraitSlotManager>.Instance.GetPortraitSlotForCardSlot(target);
			// When attacking the player, the projectile aims 5 units above the slot. Otherwise it
			// aims at the opposing portrait's impact point, which requires that slot to hold a
			// portrait.
			if (attackPlayer)
			{
				projectileDestination = projectileTargetSlot.transform.position + Vector3.up * 5f;
				anim.SetTrigger("attack");
				return;
			}
			projectileDestination = projectileTargetSlot.WizardPortrait.ProjectileImpactPoint;
			anim.SetTrigger("attack");
		}

		public void PlayHitAnimation()
		{
			anim.SetTrigger("hit");
		}

		public void PlayAbilityTriggerAnimation()
		{
			anim.SetTrigger("ability");
			AudioController.Instance.PlaySound3D("wizard_opponent_summon", MixerGroup.TableObjectsSFX, transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Medium), null, null, null, false).spatialBlend = 0.5f;
		}

		/// <summary>
		/// Models with a SkinnedMeshRenderer play the die trigger, tween their stored materials'
		/// glow and shrink to zero over 0.3 seconds after shrinkDelay. Other models use the glitch
		/// effect instead. Cleanup runs one second later in every case, even when anim is null.
		/// </summary>
		public void PlayDeathAnimation(float shrinkDelay)
		{
			if (anim != null)
			{
				if (anim.GetComponentInChildren<SkinnedMeshRenderer>())
				{
					anim.SetTrigger("die");
					using (List<Material>.Enumerator enumerator = materialInstances.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							Material material = enumerator.Current;
							Tween.ShaderFloat(material, GLOW_SHADER_PROPERTY, 2f, 0.2f, shrinkDelay, Tween.EaseIn, Tween.LoopType.None, null, null, true);
						}
					}
					Tween.LocalScale(transform, Vector3.zero, 0.3f, shrinkDelay, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				}
				else
				{
					GlitchOutAssetEffect.GlitchModel(anim.transform, false, true);
				}
			}
			CustomCoroutine.WaitThenExecute(1f, new Action(CleanUpAndDestroy), false);
		}

		private void OnFireProjectileKeyframe()
		{
			AudioController.Instance.PlaySound3D("wizard_cast", MixerGroup.TableObjectsSFX, transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Medium), null, null, null, false).spatialBlend = 0.5f;
			GameObject projectile = UnityEngine.Object.Instantiate<GameObject>(projectilePrefab);
			projectile.transform.position = projectileSpawnPoint.position;
			Color color;
			// Orange and Blue get their own colours; every other gem type falls back to lime
			// green.
			switch (gemType)
			{
			case GemType.Orange:
				color = GameColors.Instance.gold;
				break;
			case GemType.Blue:
				color = GameColors.Instance.brightBlue;
				break;
			default:
				color = GameColors.Instance.limeGreen;
				break;
			}
			projectile.GetComponent<Renderer>().material.color = color;
			// The projectile flies for 0.075 seconds. On arrival the stored callback runs before
			// the impact effect, then the projectile shrinks and is destroyed 0.2 seconds later.
			Tween.Position(projectile.transform, projectileDestination, 0.075f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, delegate()
			{
				// The callback, slot and destination are read when the projectile lands, so a new
				// PlayAttackAnimation call while it is in flight replaces what it uses.
				Action action = projectileImpactCallback;
				if (action != null)
				{
					action();
				}
				projectileTargetSlot.PlayProjectileImpact(projectileDestination, gemType);
				Tween.LocalScale(projectile.transform, Vector3.zero, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				UnityEngine.Object.Destroy(projectile.gameObject, 0.2f);
			}, true);
		}

		private void CleanUpAndDestroy()
		{
			// Destroys the material instances gathered at spawn, then the portrait's GameObject.
			materialInstances.ForEach(delegate(Material x)
			{
				if (x != null)
				{
					UnityEngine.Object.Destroy(x);
				}
			});
			if (base.gameObject != null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}

		[SerializeField]
		private GemType gemType;

		[SerializeField]
		private bool hasAbilityTriggerAnim;

		[Header("References")]
		[SerializeField]
		private Animator anim;

		[SerializeField]
		private GameObject projectilePrefab;

		[SerializeField]
		private ParticleSystem dustParticles;

		[SerializeField]
		private Transform projectileSpawnPoint;

		[SerializeField]
		private Transform projectileImpactPoint;

		private Action projectileImpactCallback;

		private WizardBattlePortraitSlot projectileTargetSlot;

		private Vector3 projectileDestination;

		private List<Material> materialInstances = new List<Material>();

		/// <summary>
		/// Shader property used as the glow amount in both the spawn and the death tweens.
		/// </summary>
		private const string GLOW_SHADER_PROPERTY = "_DiffuseScatteringExponent";
	}
}

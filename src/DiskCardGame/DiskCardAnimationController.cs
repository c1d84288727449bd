/*
 * Drives the visuals and sounds of a disk-style card. A main Animator plays the expand, hit, death
 * and exit clips. A separate weapon Animator is turned toward the target with a look-at tween
 * before each attack. Optional overlays (shield, lightning, fuse, latch module, glass cracks,
 * hologram materials) are switched on and off by the base class's state setters. Screen effects
 * all go through ShowScreenOnKeyframe and ShowScreenOffKeyframe, which toggle the stats layer's
 * screen elements together with the holo portrait parent. SetHologramShown caches each renderer's
 * original materials on its first call and restores them from that cache when hiding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class DiskCardAnimationController : CardAnimationController3D
	{
		public Transform WeaponParent
		{
			get
			{
				return this.weaponAnim.transform;
			}
		}

		protected override Animator Anim
		{
			get
			{
				return this.anim;
			}
		}

        /// <summary>
        /// Instantiates the prefab under holoPortraitParent with zeroed local position and
        /// rotation, then flickers the parent's active state through the two callbacks. Every
        /// portrait spawned under that parent flickers with it.
        /// </summary>
        public void SpawnHoloPortrait(GameObject prefab)
        {
            GameObject portrait = GameObject.Instantiate(prefab, holoPortraitParent);
            portrait.transform.localPosition = Vector3.zero;
            portrait.transform.localEulerAngles = Vector3.zero;
            portrait.SetActive(true);
            CustomCoroutine.FlickerSequence(delegate
            {
                holoPortraitParent.gameObject.SetActive(true);
            }, delegate
            {
                holoPortraitParent.gameObject.SetActive(false);
            }, false, true, 0.1f, 3, null);
        }
        /// <summary>
        /// The weapon's integer value indexes five parallel lists (meshes, offsets, rotations,
        /// scales, materials), so each list needs an entry at every index a DiskCardWeapon can
        /// take. Nothing changes when no mesh filter is assigned.
        /// </summary>
        public void SetWeaponMesh(DiskCardWeapon weapon)
        {
            if (weaponMeshFilter != null)
            {
                weaponMeshFilter.mesh = weaponMeshes[(int)weapon];
                weaponMeshFilter.transform.localPosition = weaponMeshOffsets[(int)weapon];
                weaponMeshFilter.transform.localEulerAngles = weaponRotations[(int)weapon];
                weaponMeshFilter.transform.localScale = weaponScales[(int)weapon];
                weaponRenderer.sharedMaterial = weaponMaterials[(int)weapon];
            }
        }
		public void ShowWeaponAnim()
		{
			this.weaponAnim.Play("show", 0, 0f);
		}

		public void HideWeaponAnim()
		{
			this.weaponAnim.Play("hide", 0, 0f);
		}
        /// <summary>
        /// Turns the weapon transform to face the target over 0.075 seconds, with world up as the
        /// up axis.
        /// </summary>
        public void AimWeaponAnim(Vector3 target)
        {
            Pixelplacement.Tween.LookAt(weaponAnim.transform, target, Vector3.up, 0.075f, 0f, Pixelplacement.Tween.EaseInOut, Pixelplacement.Tween.LoopType.None, null, null, true);
        }
        /// <summary>
        /// With immediate, the clip starts at normalized time 1, which is its end, so the screen
        /// elements are also shown directly here.
        /// </summary>
        public void Expand(bool immediate = false)
		{
			this.anim.Play("expand", 0, immediate ? 1f : 0f);
			if (immediate)
			{
				this.ShowScreenOnKeyframe();
			}
		}

		public void Contract()
		{
			this.anim.Play("contract", 0, 0f);
		}

		public override void PlayRiffleSound()
		{
			AudioController.Instance.PlaySound3D("disk_card_tap", MixerGroup.CardPaperSFX, base.transform.position, 0.1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, new AudioParams.Randomization(true), null, false);
		}

		public override void PlayQuickRiffleSound()
		{
			this.PlayRiffleSound();
		}

		public override void PlayTransformAnimation()
		{
			AudioController.Instance.PlaySound3D("disk_card_transform", MixerGroup.CardPaperSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			this.anim.Play("transform");
		}

		/// <summary>
		/// Thumps the table, plays take_hit from its start, flickers the screen at 0.075-second
		/// intervals and activates one more glass crack.
		/// </summary>
		public override void PlayHitAnimation()
		{
			AudioController.Instance.PlaySound3D("disk_card_hit", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, null, null, false);
			TableVisualEffectsManager.Instance.ThumpTable(0.075f);
			this.Anim.Play("take_hit", 0, 0f);
			base.StartCoroutine(this.FlickerScreen(0.075f));
			this.NewGlassCrack();
		}

		/// <summary>
		/// PlayHitAnimation starts a FlickerScreen coroutine. StopAllCoroutines cancels it before
		/// it can turn the screen back on, so the screen-off call that follows is the final state.
		/// The die clip replaces the take_hit clip that PlayHitAnimation just started.
		/// </summary>
		public override void PlayDeathAnimation(bool playSound = true)
		{
			if (playSound)
			{
				AudioController.Instance.PlaySound3D("disk_card_death", MixerGroup.CardPaperSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			}
			this.PlayHitAnimation();
			this.Anim.Play("die", 0, 0f);
			base.StopAllCoroutines();
			this.ShowScreenOffKeyframe();
		}

		/// <summary>
		/// Like PlayDeathAnimation, this stops the flicker coroutine started by PlayHitAnimation.
		/// It does not call the screen-off method itself, so the screen stays in whatever state the
		/// flicker had reached.
		/// </summary>
		public override void PlayPermaDeathAnimation(bool playSound = true)
		{
			if (playSound)
			{
				AudioController.Instance.PlaySound3D("disk_card_overload", MixerGroup.CardPaperSFX, base.transform.position, 1f, 0.15f, null, null, null, null, false);
			}
			this.PlayHitAnimation();
			this.Anim.Play("permadie", 0, 0f);
			base.StopAllCoroutines();
		}

		public override void SetHovering(bool hovering)
		{
			this.Anim.SetBool("hovering", hovering);
		}

		/// <summary>
		/// Both parameters are ignored. The exit is driven entirely by the exit clip, after the
		/// latch has been cleared.
		/// </summary>
		public override void ExitBoard(float tweenLength, Vector3 destinationOffset)
		{
			base.StartCoroutine(this.ClearEffectsThenExit());
		}

		public override void SetCardRendererFlipped(bool flipped)
		{
			// The renderer's Z rotation is -90 degrees when flipped and 90 degrees otherwise. X
			// and Y stay fixed at 0 and -180.
			this.cardRenderer.transform.localRotation = Quaternion.Euler(0f, -180f, flipped ? -90f : 90f);
		}

		/// <summary>
		/// After 0.95 seconds, calls the base class's LightNegationEffect instead of playing a flip
		/// clip.
		/// </summary>
		public override System.Collections.IEnumerator FlipInAir()
		{
			yield return new WaitForSeconds(0.95f);
			this.LightNegationEffect();
			yield break;
		}

		/// <summary>
		/// Sounds play only on a real change, compared against the shield renderer's active state
		/// before it is updated. Setting the same value again is silent.
		/// </summary>
		public override void SetShielded(bool shielded)
		{
			if (this.shieldRenderer.gameObject.activeSelf && !shielded)
			{
				AudioController.Instance.PlaySound3D("disk_card_lose_shield", MixerGroup.CardPaperSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			}
			if (!this.shieldRenderer.gameObject.activeSelf && shielded)
			{
				AudioController.Instance.PlaySound3D("disk_card_shield_gained", MixerGroup.CardPaperSFX, base.transform.position, 1f, 0f, null, new AudioParams.Repetition(0.05f, ""), null, null, false);
			}
			this.shieldRenderer.gameObject.SetActive(shielded);
		}

		public override void SetOverclocked(bool overclocked)
		{
			this.lightningParent.SetActive(overclocked);
		}

		/// <summary>
		/// Turning the fuse on springs its scale from zero to one over 0.25 seconds. Turning it off
		/// shrinks it to zero, then deactivates it. Any running tween keyed to the transform is
		/// cancelled first, so an earlier grow or shrink cannot finish after a later call.
		/// Repeating the current state does nothing.
		/// </summary>
		public override void SetExplosive(bool explosive)
		{
			bool activeSelf = this.fuseParent.activeSelf;
			if (!activeSelf && explosive)
			{
				this.fuseParent.SetActive(explosive);
				this.fuseParent.transform.localScale = Vector3.zero;
				Pixelplacement.Tween.Cancel(this.fuseParent.transform.GetInstanceID());
				Pixelplacement.Tween.LocalScale(this.fuseParent.transform, Vector3.one, 0.25f, 0f, Pixelplacement.Tween.EaseSpring, Pixelplacement.Tween.LoopType.None, null, null, true);
				return;
			}
			if (activeSelf && !explosive)
			{
				Pixelplacement.Tween.Cancel(this.fuseParent.transform.GetInstanceID());
				Pixelplacement.Tween.LocalScale(this.fuseParent.transform, Vector3.zero, 0.25f, 0f, Pixelplacement.Tween.EaseIn, Pixelplacement.Tween.LoopType.None, null, delegate
				{
					// Guards against the fuse object being destroyed before the 0.25-second shrink
					// completes.
					if (this.fuseParent != null)
					{
						this.fuseParent.SetActive(false);
					}
				}, true);
			}
		}

		public override void ShowLatchAbility()
		{
			if (this.latchModule != null)
			{
				this.latchModule.gameObject.SetActive(true);
				this.latchModule.Play("attach", 0, 0f);
			}
		}

		/// <summary>
		/// Waits 0.2 seconds for the detach clip only when the latch module is active in the
		/// hierarchy. Otherwise it finishes at once.
		/// </summary>
		public override System.Collections.IEnumerator ClearLatchAbility()
		{
			if (this.latchModule != null && this.latchModule.gameObject.activeInHierarchy)
			{
				this.latchModule.Play("detach", 0, 0f);
				yield return new WaitForSeconds(0.2f);
			}
			yield break;
		}

		/// <summary>
		/// Shown replaces every material slot on each listed renderer with the given material,
		/// defaulting to the blue hologram. Hidden restores the materials cached by
		/// InitializeDefaultHologramRendererMaterials, matched by list index. The renderer list
		/// must therefore keep its order and size after the first call. Renderers in
		/// disableForHologram are hidden while the hologram shows.
		/// </summary>
		public void SetHologramShown(bool shown, Material hologramMaterial = null)
		{
			this.InitializeDefaultHologramRendererMaterials();
			if (hologramMaterial == null)
			{
				hologramMaterial = this.blueHologramMaterial;
			}
			for (int i = 0; i < this.renderersToHologram.Count; i++)
			{
				if (shown)
				{
					// The materials array is modified and assigned back as a whole, because
					// changing elements of the returned array alone does not update the renderer.
					Material[] materials = this.renderersToHologram[i].materials;
					for (int j = 0; j < materials.Length; j++)
					{
						materials[j] = hologramMaterial;
					}
					this.renderersToHologram[i].materials = materials;
				}
				else
				{
					this.renderersToHologram[i].materials = this.toHologramRenderersDefaultMats[i].ToArray();
				}
			}
            this.disableForHologram.ForEach(delegate (Renderer x)
            {
                x.enabled = !shown;
            });
		}


		protected override void NegationEffect(bool strong)
		{
			AudioController.Instance.PlaySound3D("disk_card_flicker", MixerGroup.CardPaperSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			this.Anim.Play("shake", 0, 0f);
			base.StartCoroutine(this.FlickerScreen(0.05f));
		}

		/// <summary>
		/// The weapon is aimed at the slot's position even when attacking the player. Only the clip
		/// name tells the two cases apart.
		/// </summary>
		protected override void PlayAttackAnimation(bool attackPlayer, CardSlot targetSlot)
		{
			this.AimWeaponAnim(targetSlot.transform.position);
			this.weaponAnim.Play(attackPlayer ? "attack_player" : "attack_creature", 0, 0f);
		}

		/// <summary>
		/// The inactive cracks are collected again on every hit. One is picked at random, enabled
		/// and spun to a random Z angle from 0 to 360 degrees. Once all cracks are active, further
		/// hits add none.
		/// </summary>
		private void NewGlassCrack()
		{
			this.unusedCracks = this.cracks.FindAll((GameObject x) => !x.activeSelf);
			if (this.unusedCracks.Count > 0)
			{
				GameObject crack = this.unusedCracks[UnityEngine.Random.Range(0, this.unusedCracks.Count)];
				crack.SetActive(true);
				crack.transform.localEulerAngles = new Vector3(crack.transform.localEulerAngles.x, crack.transform.localEulerAngles.y, UnityEngine.Random.value * 360f);
				return;
			}
		}

		/// <summary>
		/// The latch detach finishes before the screen goes off and the exit clip starts.
		/// </summary>
		private System.Collections.IEnumerator ClearEffectsThenExit()
		{
			yield return this.ClearLatchAbility();
			this.ShowScreenOffKeyframe();
			this.Anim.Play("exit", 0, 0f);
			yield break;
		}

		/// <summary>
		/// Goes off, on, off, on, waiting one interval after each, so the screen ends on. With the
		/// default 0.075 seconds, this takes 0.3 seconds in total.
		/// </summary>
		private System.Collections.IEnumerator FlickerScreen(float interval = 0.075f)
		{
			this.ShowScreenOffKeyframe();
			yield return new WaitForSeconds(interval);
			this.ShowScreenOnKeyframe();
			yield return new WaitForSeconds(interval);
			this.ShowScreenOffKeyframe();
			yield return new WaitForSeconds(interval);
			this.ShowScreenOnKeyframe();
			yield return new WaitForSeconds(interval);
			yield break;
		}

		/// <summary>
		/// Runs its body only while the cache is null, so it snapshots each renderer's materials
		/// the first time a hologram is toggled and never again.
		/// </summary>
		private void InitializeDefaultHologramRendererMaterials()
		{
			if (this.toHologramRenderersDefaultMats == null)
			{
				this.toHologramRenderersDefaultMats = new List<List<Material>>();
				this.renderersToHologram.ForEach(delegate(Renderer x)
				{
					this.toHologramRenderersDefaultMats.Add(new List<Material>(x.materials));
				});
				return;
			}
		}

		private void HologramOnRedKeyframe()
		{
			this.SetHologramShown(true, this.redHologramMaterial);
		}

		private void HologramOnBlueKeyframe()
		{
			this.SetHologramShown(true, this.blueHologramMaterial);
		}

		private void HologramOffKeyframe()
		{
			this.SetHologramShown(false, null);
		}

		private void ShowScreenOnKeyframe()
		{
			this.statsLayer.SetScreenElementsShown(true);
			holoPortraitParent.gameObject.SetActive(true);
		}

		private void ShowScreenOffKeyframe()
		{
			this.statsLayer.SetScreenElementsShown(false);
			holoPortraitParent.gameObject.SetActive(false);
		}

		[SerializeField]
		private Animator anim;

		[SerializeField]
		private DiskRenderStatsLayer statsLayer;

		[SerializeField]
		private List<GameObject> cracks;

		[Header("Holo Weapon")]
		[SerializeField]
		private Animator weaponAnim;
		[SerializeField]
		private Renderer weaponRenderer;
		[SerializeField]
		private MeshFilter weaponMeshFilter;
		[SerializeField]
		private List<Mesh> weaponMeshes;
		[SerializeField]
		private List<Vector3> weaponMeshOffsets;
		[SerializeField]
		private List<Vector3> weaponScales;
		[SerializeField]
		private List<Vector3> weaponRotations;
		[SerializeField]
		private List<Material> weaponMaterials;

		[Header("Hologram Animation")]
		[SerializeField]
		private Material redHologramMaterial;
		[SerializeField]
		private Material blueHologramMaterial;
		[SerializeField]
		private List<Renderer> renderersToHologram;
        [SerializeField]
        private List<Renderer> disableForHologram;

        [Header("Terrain Hologram")]
        [SerializeField]
        private Transform holoPortraitParent;

        [Header("Shield Effect")]
        [SerializeField]
        private Renderer shieldRenderer;

        [Header("Latch Effect")]
        [SerializeField]
        private Animator latchModule;

        [Header("Overclocked Effect")]
        [SerializeField]
        private GameObject lightningParent;

        [Header("Fuse Effect")]
        [SerializeField]
        private GameObject fuseParent;

		/// <summary>
		/// Reassigned by NewGlassCrack on each hit. It holds the cracks that were inactive at that
		/// moment.
		/// </summary>
		private List<GameObject> unusedCracks = new List<GameObject>();

		/// <summary>
		/// One material list per entry in renderersToHologram, in the same order. It stays null
		/// until the first SetHologramShown call.
		/// </summary>
		private List<List<Material>> toHologramRenderersDefaultMats;
	}
}

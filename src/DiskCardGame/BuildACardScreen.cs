/*
 * Drives a staged card-building screen. Initialize creates a fresh BuildACardInfo, resets every
 * control and opens the Cost stage. The arrows then step through Stats, Abilities, Portrait, Name
 * and Confirm. Each control's ValueChanged handler writes straight into the info and refreshes the
 * preview card, the stat-point counter or the name texts. The Abilities stage blocks moving on
 * while stat points are negative. Confirm passes the finished info to the callback and flickers
 * the screen off.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
	public class BuildACardScreen : ManagedBehaviour
	{
		public bool PastAbilitiesStage
		{
			get
			{
				// Relies on enum order, so this is true from Portrait onward.
				return stage > BuildACardScreen.Stage.Abilities;
			}
		}

		private int CostStatPoints
		{
			get
			{
				// Energy cost plus two, so a cost of 1 is worth 3 points and a cost of 0 is worth
				// 2.
				return info.mod.energyCostAdjustment + 2;
			}
		}

		private int StatPoints
		{
			get
			{
				// Example: base 4, energy 1 (3 points), power level 6 gives 4 + 3 - 6 = 1 SP; a
				// negative result blocks leaving Abilities.
				return baseStatPoints + CostStatPoints - info.mod.GetPowerLevel();
			}
		}

		private void Start()
		{
			baseCardInfo = CardLoader.GetCardByName("!BUILDACARD_BASE");
			// Handlers subscribe once here, so later Initialize calls don't add duplicates.
			leftArrow.CursorSelectEnded += delegate(MainInputInteractable i)
			{
				OnLeftArrowPressed();
			};
			rightArrow.CursorSelectEnded += delegate(MainInputInteractable i)
			{
				OnRightArrowPressed();
			};
			energyButtons.ValueChanged += new Action<int>(OnEnergyValueChanged);
			attackButtons.ValueChanged += new Action<int>(OnAttackValueChanged);
			healthButtons.ValueChanged += new Action<int>(OnHealthValueChanged);
			abilityButtons.ForEach(delegate(AbilityScreenButton x)
			{
				x.ValueChanged += new Action<Ability>(OnAbilityValueChanged);
			});
			// Each lambda captures its own button, so the handler can find which part changed by
			// its index in the list.
			portraitButtons.ForEach(delegate(UpDownScreenButtons x)
			{
				x.ValueChanged += delegate(int v)
				{
					OnPortraitButtonChanged(x);
				};
			});
			nameButtons.ForEach(delegate(UpDownScreenButtons x)
			{
				x.ValueChanged += delegate(int v)
				{
					OnNameButtonChanged(x);
				};
			});
			confirmButton.CursorEntered += delegate(MainInputInteractable i)
			{
				AudioController.Instance.PlaySound3D("holomap_node_mouseover", MixerGroup.TableObjectsSFX, confirmButton.transform.parent.position, 0.2f, 0f, null, null, null, null, false);
				SetConfirmButtonColor(confirmHighlightColor);
			};
			confirmButton.CursorExited += delegate(MainInputInteractable i)
			{
				SetConfirmButtonColor(statPointsPositiveColor);
			};
			confirmButton.CursorSelectEnded += delegate(MainInputInteractable i)
			{
				Confirm();
			};
		}

		public void Enter()
		{
			// Opens on Empty without sound; the preview card and SP counter stay hidden until
			// Initialize moves to Cost.
			ShowStage(BuildACardScreen.Stage.Empty, false);
			base.gameObject.SetActive(true);
			AudioController.Instance.PlaySound3D("slot_platform_lower", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
		}

		public void Exit()
		{
			anim.Play("exit", 0, 0f);
			AudioController.Instance.PlaySound3D("slot_platform_lower", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0.25f, null, null, null, null, false);
			// Deactivation waits 0.5 s so the exit animation can play first.
			CustomCoroutine.WaitThenExecute(0.5f, delegate
			{
				base.gameObject.SetActive(false);
			}, false);
		}

		public void Initialize(int baseStatPoints, Action<BuildACardInfo> onCompleteCallback)
		{
			this.baseStatPoints = baseStatPoints;
			// A new info replaces any previous one, and each ability button is bound to the new
			// mod's abilities list.
			info = new BuildACardInfo();
			info.Initialize();
			abilityButtons.ForEach(delegate(AbilityScreenButton x)
			{
				x.Initialize(BuildACardInfo.GetValidAbilities(), info.mod.abilities);
			});
			ResetControlsValues();
			ShowStage(BuildACardScreen.Stage.Cost, true);
			this.onCompleteCallback = onCompleteCallback;
		}

		public void Shake()
		{
			anim.Play("shake", 0, 0f);
		}

		private void Confirm()
		{
			// The callback runs first. The arrows and confirm button are then hidden, so this
			// screen can't change or re-confirm the choice.
			Action<BuildACardInfo> action = onCompleteCallback;
			if (action != null)
			{
				action(info);
			}
			AudioController.Instance.PlaySound3D("holomap_node_pickup_alt", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			// The enum value indexes stageSpriteParents, so both stage lists need one entry per
			// stage, in enum order.
			GameObject sprites = stageSpriteParents[(int)stage];
			Action on = delegate()
			{
				sprites.SetActive(true);
				cardDisplayer.gameObject.SetActive(true);
			};
			Action off = delegate()
			{
				sprites.SetActive(false);
				cardDisplayer.gameObject.SetActive(false);
			};
			CustomCoroutine.FlickerSequence(on, off, true, false, 0.03f, 3, null);
			leftArrow.gameObject.SetActive(false);
			rightArrow.gameObject.SetActive(false);
			confirmButton.gameObject.SetActive(false);
		}

		private void ShowStage(BuildACardScreen.Stage stage, bool playSound = true)
		{
			this.stage = stage;
			if (playSound)
			{
				AudioController.Instance.PlaySound3D("p03_change_face", MixerGroup.TableObjectsSFX, base.transform.position, 0.4f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), new AudioParams.Repetition(0.1f, ""), null, null, false);
			}
			// Every stage's controls and sprites are hidden, then only the current stage's
			// controls are enabled and its sprites flickered in.
			stageInteractableParents.ForEach(delegate(GameObject x)
			{
				x.SetActive(false);
			});
			stageInteractableParents[(int)stage].SetActive(true);
			stageSpriteParents.ForEach(delegate(GameObject x)
			{
				x.SetActive(false);
			});
			GameObject sprites = stageSpriteParents[(int)stage];
			Action on = delegate()
			{
				sprites.SetActive(true);
			};
			Action off = delegate()
			{
				sprites.SetActive(false);
			};
			// The preview card shows on Cost through Abilities and on Confirm; the SP counter
			// shows on Cost through Abilities only.
			cardDisplayer.gameObject.SetActive((stage > BuildACardScreen.Stage.Empty && stage <= BuildACardScreen.Stage.Abilities) || stage == BuildACardScreen.Stage.Confirm);
			statPointsText.gameObject.SetActive(stage > BuildACardScreen.Stage.Empty && stage <= BuildACardScreen.Stage.Abilities);
			leftArrow.gameObject.SetActive(false);
			rightArrow.gameObject.SetActive(false);
			confirmButton.gameObject.SetActive(false);
			// Navigation appears only after the flicker: left arrow from Stats on, right arrow
			// from Cost through Name, confirm only on Confirm.
			CustomCoroutine.FlickerSequence(on, off, false, true, 0.03f, 2, delegate()
			{
				leftArrow.gameObject.SetActive(stage > BuildACardScreen.Stage.Empty && stage > BuildACardScreen.Stage.Cost);
				rightArrow.gameObject.SetActive(stage > BuildACardScreen.Stage.Empty && stage < BuildACardScreen.Stage.Confirm);
				confirmButton.gameObject.SetActive(stage == BuildACardScreen.Stage.Confirm);
				if (stage == BuildACardScreen.Stage.Abilities)
				{
					// On Abilities the right arrow also needs non-negative stat points, so the
					// player can't move on over budget.
					rightArrow.gameObject.SetActive(StatPointsValid());
				}
			});
		}

		private void UpdateStatPointsText()
		{
			statPointsText.SetText(string.Format(Localization.Translate("{0} SP"), StatPoints), true);
			statPointsText.color = ((StatPoints >= 0) ? statPointsPositiveColor : statPointsNegativeColor);
			// Re-checked on each change, so the arrow appears or hides as the total crosses zero.
			if (stage == BuildACardScreen.Stage.Abilities)
			{
				rightArrow.gameObject.SetActive(StatPointsValid());
			}
		}

		private bool StatPointsValid()
		{
			return StatPoints >= 0;
		}

		private void UpdateCard()
		{
			cardDisplayer.DisplayCard(baseCardInfo, info.mod, false);
		}

		private void ResetControlsValues()
		{
			energyButtons.SetValue(1);
			attackButtons.SetValue(0);
			healthButtons.SetValue(1);
			abilityButtons.ForEach(delegate(AbilityScreenButton x)
			{
				x.ResetButton();
			});
			portraitButtons.ForEach(delegate(UpDownScreenButtons x)
			{
				x.SetValue(0);
			});
			nameButtons.ForEach(delegate(UpDownScreenButtons x)
			{
				x.SetValue(0);
			});
		}

		private void OnLeftArrowPressed()
		{
			// The bound keeps stage inside the enum, though the left arrow is only shown from
			// Stats on.
			if (stage > BuildACardScreen.Stage.Empty)
			{
				stage--;
			}
			ShowStage(stage, true);
			Shake();
		}

		private void OnRightArrowPressed()
		{
			// Stepping stops at Confirm, so NUM_STAGES is never reached.
			if (stage < BuildACardScreen.Stage.Confirm)
			{
				stage++;
			}
			ShowStage(stage, true);
			Shake();
		}

		private void OnEnergyValueChanged(int value)
		{
			// Lights the first value pips; value 2 with four renderers gives on, on, off, off.
			for (int i = 0; i < energyRenderers.Count; i++)
			{
				energyRenderers[i].color = ((value > i) ? energyOnColor : energyOffColor);
			}
			// The raw button value is stored as the energy cost adjustment, which CostStatPoints
			// converts into points.
			info.mod.energyCostAdjustment = value;
			UpdateStatPointsText();
			UpdateCard();
		}

		private void OnAttackValueChanged(int value)
		{
			attackText.SetText(value.ToString(), true);
			info.mod.attackAdjustment = value;
			UpdateStatPointsText();
			UpdateCard();
		}

		private void OnHealthValueChanged(int value)
		{
			healthText.SetText(value.ToString(), true);
			info.mod.healthAdjustment = value;
			UpdateStatPointsText();
			UpdateCard();
		}

		private void OnAbilityValueChanged(Ability ability)
		{
			// The list is rebuilt from every button, skipping empty slots, so its order follows
			// the buttons rather than the order of picks.
			info.mod.abilities.Clear();
			using (List<AbilityScreenButton>.Enumerator enumerator = abilityButtons.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					AbilityScreenButton abilityScreenButton = enumerator.Current;
					if (abilityScreenButton.Ability != Ability.None)
					{
						info.mod.abilities.Add(abilityScreenButton.Ability);
					}
				}
			}
			UpdateStatPointsText();
			UpdateCard();
		}

		private void OnPortraitButtonChanged(UpDownScreenButtons buttonPair)
		{
			int value = buttonPair.Value;
			// The button's position in portraitButtons picks which sprite index it sets; both
			// portraits redraw from the same info. Stat points don't change here.
			int index = portraitButtons.IndexOf(buttonPair);
			info.mod.buildACardPortraitInfo.spriteIndices[index] = value;
			portraitLarge.ApplyPortraitInfo(info.mod.buildACardPortraitInfo);
			portraitInCard.ApplyPortraitInfo(info.mod.buildACardPortraitInfo);
		}

		private void OnNameButtonChanged(UpDownScreenButtons buttonPair)
		{
			int value = buttonPair.Value;
			// The position in nameButtons selects the name part. The confirm title is rebuilt from
			// all three parts, as in "BIG SMART X" with quotes.
			int index = nameButtons.IndexOf(buttonPair);
			info.nameIndices[index] = value;
			nameTexts[index].SetText(Localization.Translate(BuildACardInfo.NAME_OPTIONS[index][value]), true);
			confirmScreenTitle.SetText(string.Format("\"{0}\"", info.GetName()), true);
		}

		private void SetConfirmButtonColor(Color c)
		{
			confirmFrame.color = c;
			confirmText.color = c;
		}

		[SerializeField]
		private Animator anim;

		[SerializeField]
		private HighlightedInteractable leftArrow;

		[SerializeField]
		private HighlightedInteractable rightArrow;

		[SerializeField]
		private P03FaceCardDisplayer cardDisplayer;

		[SerializeField]
		private TextMeshPro statPointsText;

		[SerializeField]
		private List<GameObject> stageInteractableParents;

		[SerializeField]
		private List<GameObject> stageSpriteParents;

		[SerializeField]
		private Color statPointsPositiveColor;

		[SerializeField]
		private Color statPointsNegativeColor;

		[Header("Cost")]
		[SerializeField]
		private UpDownScreenButtons energyButtons;

		[SerializeField]
		private List<SpriteRenderer> energyRenderers;

		[SerializeField]
		private Color energyOffColor;

		[SerializeField]
		private Color energyOnColor;

		[Header("Stats")]
		[SerializeField]
		private UpDownScreenButtons attackButtons;

		[SerializeField]
		private UpDownScreenButtons healthButtons;

		[SerializeField]
		private TextMeshPro attackText;

		[SerializeField]
		private TextMeshPro healthText;

		[Header("Abilities")]
		[SerializeField]
		private List<AbilityScreenButton> abilityButtons;

		[Header("Portrait")]
		[SerializeField]
		private BuildACardPortrait portraitLarge;

		[SerializeField]
		private BuildACardPortrait portraitInCard;

		[SerializeField]
		private List<UpDownScreenButtons> portraitButtons;

		[Header("Name")]
		[SerializeField]
		private List<UpDownScreenButtons> nameButtons;

		[SerializeField]
		private List<TextMeshPro> nameTexts;

		[Header("Confirm")]
		[SerializeField]
		private Color confirmHighlightColor;

		[SerializeField]
		private GenericMainInputInteractable confirmButton;

		[SerializeField]
		private TextMeshPro confirmText;

		[SerializeField]
		private SpriteRenderer confirmFrame;

		[SerializeField]
		private TextMeshPro confirmScreenTitle;

		private Action<BuildACardInfo> onCompleteCallback;

		private int baseStatPoints;

		/// <summary>
		/// Indexes both stage lists and gates the arrows and confirm button.
		/// </summary>
		private BuildACardScreen.Stage stage;

		private BuildACardInfo info;

		private CardInfo baseCardInfo;

		private enum Stage
		{
			Empty,
			Cost,
			Stats,
			Abilities,
			Portrait,
			Name,
			Confirm,
			/// <summary>
			/// A count, not a stage the player can reach.
			/// </summary>
			NUM_STAGES
		}
	}
}
